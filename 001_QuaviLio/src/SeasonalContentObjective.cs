/*
 * Tracks one seasonal objective: whether the player has enough seasonal points to claim it, and
 * whether its reward was already given. init must run first, because it fetches the reward
 * component from the same GameObject and loads the saved rewarded flag. Granting takes two steps:
 * claim only marks the objective pending and raises the static event, and spawn_reward later gives
 * the reward. save writes the flag back under the same key.
 */
using UnityEngine;

public class SeasonalContentObjective : MonoBehaviour 
{
	[SerializeField] private string m_save_key;
	[SerializeField] private string m_display_name;
	[SerializeField] private int m_points_req;
	[SerializeField] private string m_help_text;
	[SerializeField] private string m_sprite_name;
	[SerializeField] private bool m_special_fx_enabled;

	private RewardBase m_reward = null;
	private string m_event_identifier = string.Empty;


	public static event System.Action on_objective_claimed_event;


	public bool ClaimPending { get; private set; }
	public bool HasBeenRewarded { get; private set; }
	public string Title { get { return m_display_name; } }
	public string HelpText { get { return m_help_text; } }
	public string SpriteName { get { return m_sprite_name; } }
	public bool SpecialFxEnabled { get { return m_special_fx_enabled; } }
	public int RequiredPoints { get { return m_points_req; } }
	/// <summary>
	/// Reads the player's seasonal points from the resource manager, while CompletionRatio and
	/// Progress read SeasonalContentManager.
	/// </summary>
	public bool IsClaimable { get { return !HasBeenRewarded && MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.SeasonalPoints) >= m_points_req; } }
	public bool IsComplete { get { return HasBeenRewarded || IsClaimable; } }
	/// <summary>
	/// Clamped to 1: 60 points against 40 required gives 1.5, which is returned as 1.0.
	/// </summary>
	public float CompletionRatio { get { float ratio = (float)SeasonalContentManager.Instance.SeasonalPoints / (float)m_points_req; return (ratio > 1.0f) ? 1.0f : ratio; } }
	public string Progress { get { return string.Format("{0} / {1}", SeasonalContentManager.Instance.SeasonalPoints, m_points_req); } }
	public RewardBase Reward { get { return m_reward; } }	


	public void init(string event_identifier)
	{
		// Rewards
		m_reward = gameObject.GetComponent<RewardBase>();

		// Save
		m_event_identifier = event_identifier;
		// The key joins the event id and save key, so the same objective in another event is saved
		// separately; a missing entry loads false.
		this.HasBeenRewarded = SaveSystemHelper.load_bool(string.Format("{0}.{1}.HasBeenRewarded", m_event_identifier, m_save_key), false);
	}


	public void save()
	{
		SaveSystemHelper.save_bool(string.Format("{0}.{1}.HasBeenRewarded", m_event_identifier, m_save_key), this.HasBeenRewarded);
	}


	public void claim()
	{
		// HasBeenRewarded is left unchanged here, so IsClaimable stays true until spawn_reward
		// runs.
		ClaimPending = true;

		if (on_objective_claimed_event != null)
		{
			on_objective_claimed_event.Invoke();
		}
	}


	public void spawn_reward()
	{
		// Without a prior claim nothing is granted, and clearing the flag below stops a second
		// call from granting again.
		if (!ClaimPending)
		{
			return;
		}

		// The flag stays in memory only until save is called.
		this.HasBeenRewarded = true;
		Reward.give_reward();
		
		ClaimPending = false;
	}

	/// <summary>
	/// Because of the Conditional attributes, calls compile away unless DEBUG or UNITY_EDITOR is
	/// defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_clear_claim()
	{
		this.HasBeenRewarded = false;
		ClaimPending = false;
	}
}
