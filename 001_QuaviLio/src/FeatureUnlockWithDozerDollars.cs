/*
 * Makes a feature guarded by a FeatureLock on the same object purchasable. It supplies the cost,
 * the unlock message, the icons and the locked-state texts for display. It also reports whether a
 * purchase is possible and clears the lock when unlock_feature is called.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine;

[RequireComponent(typeof(FeatureLock))]
public class FeatureUnlockWithDozerDollars : MonoBehaviour
{
	[SerializeField]
	private string m_cost_leanplum_id;

	[SerializeField]
	private string m_unlock_message;

	[SerializeField]
	private Texture m_game_icon;

	[SerializeField]
	private Texture m_game_icon_round;

	[SerializeField]
	private string m_is_locked_header_text;

	[SerializeField]
	private string m_is_locked_main_text;

	/// <summary>
	/// The cost is read from the ABVariables integer keyed by m_cost_leanplum_id on every access,
	/// so a changed value applies at once. The property is virtual, so subclasses can supply their
	/// own cost.
	/// </summary>
	public virtual int DozerDollarCost
	{
		get
		{
			return ABVariables.get_int(m_cost_leanplum_id);
		}
	}

	public string UnlockMessage
	{
		get
		{
			return m_unlock_message;
		}
	}

	public Texture GameIcon
	{
		get
		{
			return m_game_icon;
		}
	}

	public Texture GameIconRound
	{
		get
		{
			return m_game_icon_round;
		}
	}

	public string IsLockedHeaderText
	{
		get
		{
			return m_is_locked_header_text;
		}
	}

	public string IsLockedMainText
	{
		get
		{
			return m_is_locked_main_text;
		}
	}

	private void Awake()
	{
	}

	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_game_icon == null)
		{
			Debug.LogError(Utility.get_qualified_function_name() + " : m_game_icon is not hooked up.", this);
		}
		if (m_game_icon_round == null)
		{
			Debug.LogError(Utility.get_qualified_function_name() + " : m_game_icon_round is not hooked up.", this);
		}
		if (string.IsNullOrEmpty(m_unlock_message))
		{
			Debug.LogError(Utility.get_qualified_function_name() + " : m_unlock_message is empty.", this);
		}
		if (string.IsNullOrEmpty(m_is_locked_header_text))
		{
			Debug.LogError(Utility.get_qualified_function_name() + " : m_is_locked_header_text is empty.", this);
		}
		if (string.IsNullOrEmpty(m_is_locked_main_text))
		{
			Debug.LogError(Utility.get_qualified_function_name() + " : m_is_locked_main_text is empty.", this);
		}
	}

	public void unlock_feature()
	{
		FeatureLock component = GetComponent<FeatureLock>();
		// IsLocked is written only when a lock exists and is still locked, so an already unlocked
		// feature sees no second assignment.
		if (!(component == null) && component.IsLocked)
		{
			component.IsLocked = false;
		}
	}

	public bool can_purchase_feature_unlock()
	{
		FeatureLock component = GetComponent<FeatureLock>();
		if (component == null)
		{
			return false;
		}
		// A purchase is possible only while the lock exists and is locked.
		return component.IsLocked;
	}
}
