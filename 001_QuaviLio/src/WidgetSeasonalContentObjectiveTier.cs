/*
 * Shows one tier of a seasonal objectives mode through named values that UI bindings and tweens
 * can read. Awake registers a claim callback and creates a set of named values for the tier and
 * for each objective slot. populate stores the tier data and calls refresh, which copies the tier
 * and objective state into those values. A claim press claims the tier or an objective, refreshes,
 * shows a reward message and raises a static event. Slot 0 holds the tier, and slot i+1 holds
 * objective i.
 */
using UnityEngine;

/// <summary>
/// Widget for each tier of the Objectives Lite game mode.
/// Manages named values to allow for animation in tween system
/// </summary>
public class WidgetSeasonalContentObjectiveTier : WidgetScrollable, ICallbackProvider, INamedValueProvider
{
	private const int TIER_OBJECTIVE_INDEX = 0; // the objective index in the named values array 
	/// <summary>
	/// Because the event is static, a single subscriber hears claims from every tier widget.
	/// </summary>
	public static event System.Action on_claim_pressed_event;

	private NamedValueBool m_tier_is_revealed;
	private ObjectiveNamedValues[] m_named_values;

	private SeasonalContentObjectiveTier m_tier_data = null;
	public override ISortable Data { get { return m_tier_data; } }

	/// <summary>
	/// Counts named value slots including the tier slot, so the default of 5 leaves room for four
	/// objectives; any objectives beyond that are not shown.
	/// </summary>
	[SerializeField]
	protected int m_num_objectives = 5;

    public void register_callbacks(bool for_validation = false)
    {
        // For an identifier "A" the receiver is registered under the key
        // "SeasonalContentObjective.A.on_claim_pressed_receiver".
        DefaultCallbackRegistry.Instance.register_callback(string.Format("SeasonalContentObjective.{0}.on_claim_pressed_receiver", m_widget_identifier), on_claim_pressed_receiver);
    }

    public void register_named_values()
	{
		m_tier_is_revealed = NamedValueRegistry.Root.set_bool("SeasonalContentObjective." + m_widget_identifier + ".IsRevealed", false);

		// create the named values for the reward and objectives
		m_named_values = new ObjectiveNamedValues[m_num_objectives];
		for (int i = 0; i < m_num_objectives; i++)
		{
			// For identifier "A" and i of 2 the prefix is
			// "SeasonalContentObjective.A.Objective02.", and each field name is appended to it;
			// the {1:00} format pads the index to two digits.
			m_named_values[i] = new ObjectiveNamedValues(string.Format("SeasonalContentObjective.{0}.Objective{1:00}.", m_widget_identifier, i));
		}
	}

	/// <summary>
	/// Populate the tier widget and child objective widgets with their associated named values
	/// </summary>
	public override void populate(object data)
	{
		// Stops any running coroutines before new data is shown.
		StopAllCoroutines();

		m_tier_data = data as SeasonalContentObjectiveTier;

		// if no seasonal content is loaded, blank widget
		if (m_tier_data == null )
		{
			NGUITools.SetActive(this.gameObject, false);
			return;
		}

		NGUITools.SetActive(this.gameObject, true);

		refresh();
	}

	/// <summary>
	/// Updates the named values for the tier reward and objectives
	/// </summary>
	public override void refresh()
	{
		// refresh dereferences m_tier_data and the named values, so it needs Awake to have run and
		// populate to have supplied non-null data.
		int reward_amount = m_tier_data.TierReward.get_reward_amount(TIER_OBJECTIVE_INDEX);

		// tier named values
		m_tier_is_revealed.set_value(m_tier_data.IsRevealed);
		m_named_values[TIER_OBJECTIVE_INDEX].RewardName.set_value(m_tier_data.Title);
		// An amount of 3 shows "x3"; an amount of 1 or less shows the title instead.
		m_named_values[TIER_OBJECTIVE_INDEX].RewardDescription.set_value(reward_amount > 1 ? string.Format("x{0}", reward_amount) : m_tier_data.Title);
		m_named_values[TIER_OBJECTIVE_INDEX].RewardSpriteName.set_value(m_tier_data.SpriteName);
		m_named_values[TIER_OBJECTIVE_INDEX].SpecialFxEnabled.set_value(m_tier_data.SpecialFxEnabled);
		m_named_values[TIER_OBJECTIVE_INDEX].HelpText.set_value(m_tier_data.HelpText);
		m_named_values[TIER_OBJECTIVE_INDEX].HasHelpText.set_value(!string.IsNullOrEmpty(m_tier_data.HelpText));
		m_named_values[TIER_OBJECTIVE_INDEX].CurrentProgress.set_value(m_tier_data.TierProgress);
		m_named_values[TIER_OBJECTIVE_INDEX].CurrentProgressPercent.set_value(m_tier_data.TierCompletionRatio);
		m_named_values[TIER_OBJECTIVE_INDEX].RequiredPoints.set_value(m_tier_data.RevealPointRequirement);
		m_named_values[TIER_OBJECTIVE_INDEX].IsClaimable.set_value(m_tier_data.IsClaimable);
		m_named_values[TIER_OBJECTIVE_INDEX].IsClaimPending.set_value(m_tier_data.ClaimPending);
		// A pending claim already counts as claimed here, alongside a reward that has been
		// granted.
		m_named_values[TIER_OBJECTIVE_INDEX].HasClaimed.set_value(m_tier_data.HasBeenRewarded || m_tier_data.ClaimPending);
		m_named_values[TIER_OBJECTIVE_INDEX].IsComplete.set_value(m_tier_data.IsComplete);

		//objective named values
		for (int i = 0; i < m_tier_data.Objectives.Length; i++)
		{
			// Objective i goes in slot i+1 because slot 0 holds the tier; once the slot index
			// passes the end of the array, the remaining objectives are skipped.
			int index = i+1;
			if (!m_named_values.is_index_valid(index))
			{
				break;
			}

			// break if they don't align
			if (!m_named_values.is_index_valid(index))
			{
				break;
			}

			SeasonalContentObjective objective = m_tier_data.Objectives[i];

			reward_amount = objective.Reward.get_reward_amount(TIER_OBJECTIVE_INDEX);
			m_named_values[index].RewardName.set_value(objective.Title);
			m_named_values[index].RewardDescription.set_value(reward_amount > 1 ? string.Format("x{0}", reward_amount) : objective.Title);

			m_named_values[index].RewardSpriteName.set_value(objective.SpriteName);
			m_named_values[index].SpecialFxEnabled.set_value(objective.SpecialFxEnabled);
			m_named_values[index].HelpText.set_value(objective.HelpText);
			m_named_values[index].HasHelpText.set_value(!string.IsNullOrEmpty(objective.HelpText));
			m_named_values[index].RequiredPoints.set_value(objective.RequiredPoints);
			m_named_values[index].CurrentProgress.set_value(objective.Progress);
			m_named_values[index].CurrentProgressPercent.set_value(objective.CompletionRatio);
			m_named_values[index].IsClaimable.set_value(objective.IsClaimable);
			m_named_values[index].IsClaimPending.set_value(objective.ClaimPending);
			m_named_values[index].HasClaimed.set_value(objective.HasBeenRewarded || objective.ClaimPending);
			// Unlike the tier, an objective shows as complete only when its tier is revealed and
			// the objective is either claimable or already rewarded.
			m_named_values[index].IsComplete.set_value(m_tier_data.IsRevealed && (objective.IsClaimable || objective.HasBeenRewarded));
		}
	}

	protected virtual void Awake()
	{
		// Registration happens in Awake so the named values exist before populate or refresh
		// writes to them.
		register_callbacks();
		register_named_values();
	}

	/// <summary>
	/// Callback for when any claim button in the tier is pressed
	/// </summary>
	private void on_claim_pressed_receiver(int index_in, GameObject object_in)
	{
		// When the current content has reached its claim limit, the press does nothing: there is
		// no claim, no refresh and no message.
		if (SeasonalContentManager.Instance.CurrentSeasonalContent != null && SeasonalContentManager.Instance.CurrentSeasonalContent.IsMaxClaimLimitReached)
		{
			return;
		}

		RewardBase reward = null;
		string reward_name = m_tier_data.Title;

		// if index is TIER_OBJECTIVE_INDEX(0), claim the tier, else claim the objective
		if (index_in == TIER_OBJECTIVE_INDEX)
		{
			m_tier_data.claim();
			reward = m_tier_data.TierReward;
		}
		else
		{
			// Button index 3 maps to Objectives[2], matching the slot offset used in refresh; an
			// index outside the array is ignored.
			index_in--;
			if (!m_tier_data.Objectives.is_index_valid(index_in))
			{
				return;
			}

			m_tier_data.Objectives[index_in].claim();
			reward = m_tier_data.Objectives[index_in].Reward;
			reward_name = m_tier_data.Objectives[index_in].Title;
		}

		// The amount is read after the claim and is used only for the status message, such as "+ 3
		// " followed by the reward name, which is shown for 3 seconds.
		int reward_amount = reward.get_reward_amount(TIER_OBJECTIVE_INDEX);

		// refresh the attached widget
		refresh();

		StatusMessage.show_message("+ " + reward_amount + " " + reward_name, 3f, false, false);

		if (on_claim_pressed_event != null)
		{
			on_claim_pressed_event();
		}
	}

	/// <summary>
	/// Holds named value references for one objective
	/// </summary>
	private struct ObjectiveNamedValues
	{
		public NamedValueString RewardName;
		public NamedValueString RewardDescription;
		public NamedValueString RewardSpriteName;
		public NamedValueBool SpecialFxEnabled;
		public NamedValueString HelpText;
		public NamedValueBool HasHelpText;
		public NamedValueInt RequiredPoints;
		public NamedValueString CurrentProgress;
		public NamedValueFloat CurrentProgressPercent;
		public NamedValueBool IsComplete;
		public NamedValueBool IsClaimable;
		public NamedValueBool IsClaimPending;
		public NamedValueBool HasClaimed;

		/// <summary>
		/// Registers every field under base_identifier with an empty or zero default, so bindings
		/// have values before the first refresh.
		/// </summary>
		public ObjectiveNamedValues(string base_identifier)
		{
			RewardName = NamedValueRegistry.Root.set_string(base_identifier + "RewardName", string.Empty);
			RewardDescription = NamedValueRegistry.Root.set_string(base_identifier + "RewardDescription", string.Empty);
			RewardSpriteName = NamedValueRegistry.Root.set_string(base_identifier + "RewardSpriteName", string.Empty);
			SpecialFxEnabled = NamedValueRegistry.Root.set_bool(base_identifier + "SpecialFxEnabled", false);
			HelpText = NamedValueRegistry.Root.set_string(base_identifier + "HelpText", string.Empty);
			HasHelpText = NamedValueRegistry.Root.set_bool(base_identifier + "HasHelpText", false);
			RequiredPoints = NamedValueRegistry.Root.set_int(base_identifier + "RequiredPoints", 0);
			CurrentProgress = NamedValueRegistry.Root.set_string(base_identifier + "CurrentProgress", string.Empty);
			CurrentProgressPercent = NamedValueRegistry.Root.set_float(base_identifier + "CurrentProgressPercent", 0f);
			IsComplete = NamedValueRegistry.Root.set_bool(base_identifier + "IsComplete", false);
			IsClaimable = NamedValueRegistry.Root.set_bool(base_identifier + "IsClaimable", false);
			IsClaimPending = NamedValueRegistry.Root.set_bool(base_identifier + "IsClaimPending", false);
			HasClaimed = NamedValueRegistry.Root.set_bool(base_identifier + "HasClaimed", false);
		}
	}
}
