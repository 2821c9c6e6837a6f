using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// A bonus test is the base class for using the appropriate toast / machine stash / idle flow.
/// </summary>

public class BonusTest : MonoBehaviour
{
	/// <summary>
	/// Describes one ordered show check; Identifier and DetailedInfo only label it, and
	/// BooleanFunction decides.
	/// </summary>
	public struct ShowConditionalInfo
	{
		public string Identifier;
		public string DetailedInfo;

		// Should return null if it hasn't computed a conclusive result.
		public System.Func<bool?> BooleanFunction;


		public ShowConditionalInfo(string identifier, string detailed_conditional_info, System.Func<bool?> boolean_function)
		{
			Identifier = identifier;
			DetailedInfo = detailed_conditional_info;
			BooleanFunction = boolean_function;
		}
	}


	public const int PRIORITY_UNASSIGNED = 0;

	const string BASE_SAVE_KEY = "BonusTest.";

	[SerializeField]
	protected string m_identifier = "Unknown"; // Must be unique! Used for saving tiers.
	[SerializeField]
	protected int m_default_weight = 20; // This the default weight of the tier. Higher weight tiers will show more frequently.

	[SerializeField]
	private int m_priority; // 0 is unassigned so it uses legacy settings like tier and weights.
	[SerializeField]
	private int m_display_cooldown;
	[SerializeField]
	private float m_bonus_duration = 8.0f;
	private PremiumItem m_premium_item;
	[SerializeField]
	private bool m_allow_override = true;
	[SerializeField]
	private bool m_can_be_repeated = true;
	[SerializeField]
	private bool m_wait_for_purchased = true;
	public int LastDisplayCountValue { get; set; }

	protected List<ShowConditionalInfo> m_show_conditionals = new List<ShowConditionalInfo>();

	
	// Legacy
	// The "weight" paradigm is still saved for legacy backup.
	int m_legacy_priority = int.MinValue;
	
	// Conditions
	// CAN this be repeated? For something like DLC-specific things like coinshowers that ties to a specific asset bundle.
	public bool CanBeRepeated { get { return m_can_be_repeated; } }

	// Cooldown
	public int CooldownDisplaysRemaining { get { return Mathf.Max(0, DisplayCooldown - (BonusTestTimer.ToastCounter - LastDisplayCountValue)); } }
	// Is the current count in cooldown or can we show it again?
	public bool IsCooldownExpired { get { return BonusTestTimer.ToastCounter - LastDisplayCountValue >= DisplayCooldown; } }

	// Coin/ticket item
	public PremiumItem PremiumItem 
	{ 
		get 
		{ 
			// Looked up lazily by identifier on first access; a null lookup result is retried on
			// every later access.
			if (m_premium_item == null)
			{
				m_premium_item = BonusItemsManager.Instance.get_item(m_identifier);
			}

			return m_premium_item;
		} 
	}

	// String ID of the bonus test
	public string Identifier { get { return m_identifier; } }

	// Name to use in metrics (defaults to the Identifier, and then over-rides occur in derived classes as appropriate)
	public virtual string MetricsIdentifier { get { return Identifier; } }
	public virtual string MetricsModifier { get { return string.Empty; } }

	// Exposes the setter for legacy priority, so managers can re-write the values from ab tests
	public virtual int LegacyPriority
	{
		get
		{
			return m_legacy_priority;
		}

		set
		{
			m_legacy_priority = value;
		}
	}

	// Integer value for priority to be used. Is assigned 0 by default, which allows the system to use the legacy stuff so everything stays backwards compat.
	public virtual int Priority { get { return m_priority; } set { m_priority = value; } }
	public virtual int DisplayCooldown { get { return m_display_cooldown; } set { m_display_cooldown = value; } }
	// How long the toast should be active for
	public float Duration { get { return m_bonus_duration; } protected set { m_bonus_duration = value; } }
	// Whether this bonus can be overridden by another one
	public bool AllowsOverride { get { return m_allow_override; } } 
	// Whether the bonus requires a purchase to be considered as shown
	public bool WaitForPurchased { get { return m_wait_for_purchased; } } 
	
	public List<ShowConditionalInfo> ShowConditionals { get { return m_show_conditionals; } }

	
	/// <summary>
	/// load() must run before generate_show_conditionals so overrides see the saved LegacyPriority;
	/// derived Awake overrides replace all three steps.
	/// </summary>
	protected virtual void Awake()
	{
		this.load();
		m_show_conditionals = generate_show_conditionals();
		// Subscribed here with no matching unsubscribe in this class.
		Main.on_before_save_event += on_before_save_listener;
	}

	void on_before_save_listener()
	{
		save();
	}

	public virtual bool is_force_show_active()
	{
		return false;
	}

	/// <summary>
	/// Stops at the first conclusive (non-null) result and returns it; an empty list or all-null
	/// results count as "show".
	/// </summary>
	public virtual bool conditions_are_met()
	{
		for (int i = 0; i < m_show_conditionals.Count; i++)
		{
			bool? condition_result = m_show_conditionals[i].BooleanFunction();
			if (condition_result.HasValue)
			{
				return condition_result.Value;
			}
		}
		return true;
	}

	// Gets the show conditions. The boolean's (which are nullable) function should return 
	//		true if conditions are met, false if conditions are not met, and null if they are NOT conclusive.
	// The list is iterated in order. If the function returns true or false, the iteration will stop.
	// This allows us to: A: Find the first condition to definitively flag the measure as should-show or not
	//					  B: Increases efficiency of the check, because we don't need to check the rest of the conditions
	public virtual List<ShowConditionalInfo> generate_show_conditionals()
	{
		return (new List<ShowConditionalInfo>());
	}

	// Load from save data
	void load()
	{
		// Keyed by Identifier, so two tests sharing an identifier read and overwrite the same
		// saved weight.
		this.LegacyPriority = SaveSystemHelper.get_int(BASE_SAVE_KEY + this.Identifier, m_default_weight);
	}
	
	// Save to save data
	void save()
	{
		if (this.LegacyPriority != int.MinValue)
		{
			SaveSystemHelper.set_int(BASE_SAVE_KEY + this.Identifier, this.LegacyPriority);
		}
	}

	virtual public void bonus_shown()
	{
	}

	/// <summary>
	/// Example: priorities 5 and 2, this one 5: overridden, since a higher number ranks lower. A
	/// set priority always beats an unassigned one.
	/// </summary>
	public bool is_overridden_by(BonusTest test_to_compare) // Higher priority has lower index
	{
		if (!m_allow_override || test_to_compare == null || test_to_compare == this) // If the passed in item is null or is ourselves, then we can't be overwritten by it
		{
			return false;
		}
		else // We can be overidden, so
		{
			if (test_to_compare.Priority != BonusTest.PRIORITY_UNASSIGNED && Priority != BonusTest.PRIORITY_UNASSIGNED) 
			{ 
				// If we have a valid prio on the other item, and OUR item
				return (Priority > test_to_compare.Priority);
			} 
			else if (test_to_compare.Priority == BonusTest.PRIORITY_UNASSIGNED && Priority != BonusTest.PRIORITY_UNASSIGNED)
			{
				// If no Prio for the other item, but our item has prio set, then we are not being overridden.
				return false;
			}
			else if (test_to_compare.Priority != BonusTest.PRIORITY_UNASSIGNED && Priority == BonusTest.PRIORITY_UNASSIGNED)
			{
				// If the other item has priority but ours doesn't, then we get overridden
				return true;
			}
			else 
			{
				// If neither has a priority set, then we check the legacy priority values
				return ((test_to_compare.LegacyPriority > LegacyPriority));
			}
		}
	}
}
