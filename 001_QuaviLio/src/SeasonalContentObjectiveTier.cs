/*
 * Groups the objectives on child GameObjects into one tier that has its own reward. init gathers
 * the children and initialises each with the tier's event id, and it records their highest point
 * requirement as the sort weight. It also loads the tier's own saved flag. A tier becomes
 * claimable once the player's seasonal points reach its reveal threshold and every objective is
 * rewarded or pending claim. Claiming follows the same two steps as objectives: claim flags it and
 * raises the event, and spawn_reward grants the reward. save writes the tier's flag and then each
 * objective's.
 */
using UnityEngine;

public class SeasonalContentObjectiveTier : MonoBehaviour, ISortable
{
	[SerializeField] private string m_save_key;
	[SerializeField] private string m_title;
	[SerializeField] private int m_tier_reveal_points_reqs;
	[SerializeField] private string m_help_text;
	[SerializeField] private string m_sprite_name;
	[SerializeField] private bool m_special_fx_enabled;
	
	private int m_highest_point_requirement = 0;
	private string m_event_identifier = string.Empty;


	public static event System.Action on_objective_tier_claimed_event;


	public bool ClaimPending		{ get; private set; }
	public RewardBase TierReward	{ get; private set; }
	public SeasonalContentObjective[] Objectives { get; private set; }
	public string UniqueID			{ get; private set; }
	public string DisplayName		{ get; private set; }
	public bool HasBeenRewarded		{ get; private set; }
	/// <summary>
	/// This is the largest RequiredPoints among the objectives, set in init, and it stays 0 until
	/// then.
	/// </summary>
	public int SortWeight			{ get { return m_highest_point_requirement; } }
	public int RevealPointRequirement { get { return m_tier_reveal_points_reqs; } }
	public bool IsRevealed			{ get { return SeasonalContentManager.Instance.SeasonalPoints >= m_tier_reveal_points_reqs; } }
	public string Title				{ get { return m_title; } }
	public string HelpText			{ get { return m_help_text; } }
	public string SpriteName		{ get { return m_sprite_name; } }
	public bool SpecialFxEnabled	{ get { return m_special_fx_enabled; } }
	/// <summary>
	/// An objective counts once it is rewarded or pending claim: 2 rewarded plus 1 pending out of 4
	/// shows "3 / 4".
	/// </summary>
	public string TierProgress		{ get { int total = 0; for (int i = 0; i < Objectives.Length; ++i) { total += Objectives[i].HasBeenRewarded || Objectives[i].ClaimPending ? 1 : 0; } return string.Format("{0} / {1}", total, Objectives.Length); } }
	public float TierCompletionRatio { get { float total = 0; for (int i = 0; i < Objectives.Length; ++i) { total += Objectives[i].HasBeenRewarded || Objectives[i].ClaimPending ? 1 : 0; } return total / Objectives.Length; } }
	/// <summary>
	/// Approximately absorbs float error in the ratio, so 3 out of 3 still counts as complete.
	/// </summary>
	public bool IsClaimable			{ get { return !HasBeenRewarded && IsRevealed && (TierCompletionRatio > 1.0f || Mathf.Approximately(TierCompletionRatio, 1.0f)); } }
	public bool IsComplete			{ get { return HasBeenRewarded || IsClaimable; } }

	
	public void init(string event_identifier)
	{
		// Tiered Objectives
		Objectives = gameObject.GetComponentsInChildren<SeasonalContentObjective>();
		
		// Rewards
		TierReward = gameObject.GetComponent<RewardBase>();

		// Save
		for (int i = 0; i < Objectives.Length; ++i)
		{
			// The same event id goes to each objective, so their save keys are grouped under this
			// event.
			Objectives[i].init(event_identifier);
			// This keeps a running maximum, so requirements of 10, 40 and 25 leave 40.
			m_highest_point_requirement = (m_highest_point_requirement < Objectives[i].RequiredPoints) ? Objectives[i].RequiredPoints : m_highest_point_requirement;
		}

		// Save
		m_event_identifier = event_identifier;
		// A missing entry loads false, so the tier starts unrewarded.
		this.HasBeenRewarded = SaveSystemHelper.load_bool(string.Format("{0}.{1}.HasBeenRewarded", m_event_identifier, m_save_key), false);
	}


	public void save()
	{
		SaveSystemHelper.save_bool(string.Format("{0}.{1}.HasBeenRewarded", m_event_identifier, m_save_key), this.HasBeenRewarded);

		// Objectives is only set by init, so save must not run before it.
		for (int i = 0; i < Objectives.Length; ++i)
		{
			Objectives[i].save();
		}
	}


	public void claim()
	{
		// Nothing is granted here, only when spawn_reward runs later.
		ClaimPending = true;

		if (on_objective_tier_claimed_event != null)
		{
			on_objective_tier_claimed_event.Invoke();
		}
	}


	public void spawn_reward()
	{
		// Without a prior claim this does nothing, and clearing the flag afterwards allows only
		// one grant per claim.
		if (!ClaimPending)
		{
			return;
		}

		this.HasBeenRewarded = true;
		TierReward.give_reward();
		
		ClaimPending = false;
	}

	/// <summary>
	/// This resets only the tier itself, not its objectives, and calls compile away unless DEBUG or
	/// UNITY_EDITOR is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_clear_claims()
	{
		this.HasBeenRewarded = false;
		ClaimPending = false;
	}
}
