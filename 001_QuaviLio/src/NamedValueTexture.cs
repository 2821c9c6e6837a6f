using UnityEngine;

/// <summary>
/// A named texture reference, as the UI reads it through a registry. A change is a different reference.
/// </summary>
public class NamedValueTexture : NamedValue
{
	/// <summary>
	/// The held texture. Writing it directly tells no one; bindings read it when they bind or are
	/// enabled. set_value or Value tell the listeners.
	/// </summary>
	public Texture value;

	/// <summary>
	/// A value of the given name holding the given texture.
	/// </summary>
	public NamedValueTexture(string name, Texture value_in)
	{
		Name = name;
		value = value_in;
	}

	/// <summary>
	/// The held texture; setting it is set_value.
	/// </summary>
	public Texture Value
	{
		get
		{
			return this.value;
		}

		set
		{
			// 'value' here is the assigned value, not the field.
			set_value(value);
		}
	}

	/// <summary>
	/// The held texture.
	/// </summary>
	public Texture get_value()
	{
		return value;
	}

	/// <summary>
	/// Holds the new texture and tells the listeners, unless it is the one already held.
	/// </summary>
	public void set_value(Texture value_in)
	{
		if (object.ReferenceEquals(value, value_in))
		{
			return;
		}
		value = value_in;
		notify_changed();
	}

	/// <summary>
	/// The name of the held texture; empty for none.
	/// </summary>
	public override string get_data_as_string()
	{
		return value == null ? string.Empty : value.name;
	}
}
