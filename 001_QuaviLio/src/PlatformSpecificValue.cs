/*
 * Holds one value per platform slot and picks the most specific slot that has been set for the
 * running platform, falling back to a shared default. Unset slots hold the subclass's
 * InvalidValue. The constructor writes that value into every slot before Unity applies any
 * serialized data.
 */
using System;

[Serializable]
public abstract class PlatformSpecificValue<T> where T : IEquatable<T>
{
	[UnityEngine.SerializeField]
	private T m_default;

	[UnityEngine.SerializeField]
	private T m_ios;

	[UnityEngine.SerializeField]
	private T m_iphone;

	[UnityEngine.SerializeField]
	private T m_ipad;

	[UnityEngine.SerializeField]
	private T m_android;

	[UnityEngine.SerializeField]
	private T m_google;

	[UnityEngine.SerializeField]
	private T m_amazon;

	public abstract T InvalidValue { get; }

	public PlatformSpecificValue()
	{
		m_default = InvalidValue;
		m_ios = InvalidValue;
		m_iphone = InvalidValue;
		m_ipad = InvalidValue;
		m_android = InvalidValue;
		m_google = InvalidValue;
		m_amazon = InvalidValue;
	}

	public T Value
	{
		get
		{
			// Fallback order on Platform.ios is m_iphone, then m_ios, then the default. On
			// Platform.ipad it is m_ipad, then m_ios, then the default. On android it is the store
			// slot, then m_android, then the default. Any other platform gets the default.
			// Example: on ipad with m_ipad unset and m_ios set to 3, the result is 3.
			T result = m_default;
			switch (Platforms.platform)
			{
			case Platform.ios:
				if (!m_iphone.Equals(InvalidValue))
				{
					result = m_iphone;
				}
				else if (!m_ios.Equals(InvalidValue))
				{
					result = m_ios;
				}
				break;
			case Platform.ipad:
				if (!m_ipad.Equals(InvalidValue))
				{
					result = m_ipad;
				}
				else if (!m_ios.Equals(InvalidValue))
				{
					result = m_ios;
				}
				break;
			case Platform.android:
				// When Platforms.IsAmazon is true but m_amazon is unset, the next test is false as
				// well, so m_google is skipped and m_android is tried.
				if (Platforms.IsAmazon && !m_amazon.Equals(InvalidValue))
				{
					result = m_amazon;
				}
				else if (!Platforms.IsAmazon && !m_google.Equals(InvalidValue))
				{
					result = m_google;
				}
				else if (!m_android.Equals(InvalidValue))
				{
					result = m_android;
				}
				break;
			}
			return result;
		}
	}

	/// <summary>
	/// Only the default slot is checked, so a value set for just one platform still reports
	/// invalid, and ToString prints Invalid for it.
	/// </summary>
	public bool IsValid
	{
		get
		{
			return !m_default.Equals(InvalidValue);
		}
	}

	public override string ToString()
	{
		return IsValid ? Value.ToString() : "Invalid";
	}
}
