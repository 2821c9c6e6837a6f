/*
 * Runs the rewarded-video flow. show_incentivized stores the pending reward type and reward
 * string, which are saved so they survive a reload. It then puts up a loading screen that pauses
 * the current machine, and either shows the cached video or polls until one is cached. AdSystem's
 * grant, grant-failure and display-failure events find the child IncentiveReward whose Identifier
 * matches, call it, and clear the stored state. The loading screen comes down on dismissal,
 * display failure or timeout. Awake must run before the reward lookups, since it collects the
 * component list they search.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class IncentiveManager : MonoBehaviourSingleton<IncentiveManager>
{
	private const string PLACEMENT_CACHED_INCENTIVIZED = "MysteryBox";

	private const string REWARD_TYPE_SAVE_KEY = "Incentive.Type";
	private const string REWARD_SAVE_KEY = "Incentive.Reward";

	private const string GIANT_COIN_VIDEO_TOAST_ID = "GiantCoinVideo";

	public System.DateTime GlobalVideoLimitStartDate
	{
		get;
		private set;
	}

	public bool IsVideoOnboardingEnabled
	{
		get;
		set;
	}

	[SerializeField]
	private ResourceID m_loading_video_blocker_resource_id;
	[SerializeField]
	private float m_loading_video_screen_timeout_seconds = 15f;

	[SerializeField]
	private TutorialPrompt m_giant_coin_video_offer_tutorial;

	// the list of all incentive rewards available
	IncentiveReward[] m_list_rewards;

	// course data for backend call (and success/failure callbacks)
	IncentiveRewardType m_reward_type;
	string m_reward;

	/// <summary>
	/// Non-null exactly while the loading screen exists; IsVideoLoadingScreenDisplayed reads and
	/// manages it.
	/// </summary>
	private GameObject m_loading_screen;
	private bool m_giant_coin_video_offer_tutorials_added;

	public bool IsCachedVideoAvailable
	{
		get
		{
			// Always true in the editor, where show_incentivized simulates the video instead.
			return UnityEngine.Application.isEditor || AdSystem.has_cached_incentivized(PLACEMENT_CACHED_INCENTIVIZED);
		}
	}

	public bool IsVideoLoadingScreenDisplayed
	{
		get
		{
			return m_loading_screen != null;
		}
		set
		{
			// Repeating a true or false assignment does nothing, because each branch checks the
			// current screen state.
			if (value && m_loading_screen == null)
			{
				MachineProxy.CurrentMachine.pause(true, false, "VideoLoading");
				MonoBehaviourSingleton<Menus>.Instance.DisableHUDSparkles = true;
				m_loading_screen = ResourceManager.Instance.create(m_loading_video_blocker_resource_id, UICamera.mainCamera.transform);
				StartCoroutine(check_video_loading_screen_timeout());
			}
			if (!value && m_loading_screen != null)
			{
				Destroy(m_loading_screen);
				MachineProxy.CurrentMachine.pause(false, false, "VideoLoading");
				MonoBehaviourSingleton<Menus>.Instance.DisableHUDSparkles = false;
				// StopAllCoroutines also stops check_until_video_cached and the timeout coroutine.
				// Hiding the screen, even from the timeout, therefore ends any pending wait for a
				// cached video.
				StopAllCoroutines();
			}
		}
	}

	// Events

	// notification that a video was requested
	public static event System.Action on_video_requested_event;

	// notification of successful video completion
	public static event System.Action<IncentVideoPlacement, IncentiveRewardType> on_video_complete_event;

	public static event System.Action on_video_available_updated_event;

	// ------------------------

	public void init()
	{
		StopwatchHelper.Start();

		AdSystem.OnIncentivizedFailedEvent += on_incentivized_failed_listener;
		AdSystem.OnIncentivizedLoadedEvent += on_incentivized_loaded_listener;

		// when the incentivized ad is dismissed then the app may resume so we need to
		// know exactly then when the virtual good might be supplied so we treat it with
		// pause related functionality (which allows user to exit game unscathed)
		AdSystem.OnIncentivizedDismissedEvent += on_incentivized_dismissed_listener;

		AdSystem.OnRewardGrantedEvent += on_video_success;
		AdSystem.OnRewardFailedToGrantEvent += on_reward_failure;
		// This shares the failure event with on_incentivized_failed_listener, so a failed display
		// both removes the loading screen and notifies the pending reward.
		AdSystem.OnIncentivizedFailedEvent += on_display_failure;

		Main.on_before_save_event += on_before_save_listener;

		ToastBase.on_show_tweens_finished_event += on_show_tweens_finished_listener;

		IsVideoOnboardingEnabled = ABVariables.INCENT_VIDEO_ONBOARDING_ENABLED.Value;

		load();

		StopwatchHelper.Stop();
	}

	private void on_incentivized_dismissed_listener(string provider, string placement)
	{
		IsVideoLoadingScreenDisplayed = false;
	}

	private void on_incentivized_loaded_listener(string provider, string placement)
	{
		if (on_video_available_updated_event != null)
		{
			on_video_available_updated_event();
		}
	}

	private void on_incentivized_failed_listener(string provider, string placement)
	{
		IsVideoLoadingScreenDisplayed = false;
	}

	public IEnumerator check_video_loading_screen_timeout()
	{
		yield return new WaitForSeconds(m_loading_video_screen_timeout_seconds);
		IsVideoLoadingScreenDisplayed = false;
	}

	public void set_current_incentive(IncentiveRewardType incentive_reward_type, string incentive_reward = null)
	{
		m_reward_type = incentive_reward_type;
		m_reward = incentive_reward;
		// An empty reward string falls back to the matching reward's DefaultReward, which the base
		// class leaves null; the pair is saved at once.
		if (string.IsNullOrEmpty(m_reward))
		{
			IncentiveReward reward = get_reward();
			if (reward != null)
			{
				m_reward = reward.DefaultReward;
			}
		}
		save();
	}

	public void show_incentivized(IncentVideoPlacement placement, IncentiveRewardType incentive_reward_type)
	{
		// The loading screen is up and the pending incentive saved before any ad callback can
		// arrive.
		IsVideoLoadingScreenDisplayed = true;
		set_current_incentive(incentive_reward_type);
		MonoBehaviourSingleton<IncentivizedInfo>.Instance.incentivized_shown(placement);

		if (UnityEngine.Application.isEditor)
		{
			// Editor runs simulate the ad after 2 seconds: a dismissal followed by a success with
			// amount 1, or a failure when AdSystem.DebugFailIncentivized is set.
			if (!AdSystem.DebugFailIncentivized)
			{
				GameHelper.wait_to_call(this, () =>
				{
					on_incentivized_dismissed_listener(null, null);
					RewardInfo info = new RewardInfo(string.Empty, placement.ToString(), string.Empty, false, 1, string.Empty, string.Empty);
					on_video_success(ref info);
				}, 2f);
			}
			else
			{
				GameHelper.wait_to_call(this, () =>
				{
					on_incentivized_dismissed_listener(null, null);
					on_display_failure("DebugForceFail", placement.ToString());
				}, 2f);
			}
		}
		else
		{
			if (on_video_requested_event != null)
			{
				on_video_requested_event();
			}

			var progression_snapshot = CoinDozerMetricsHandler.build_progression_snapshot();
			// Without a cached video, check_until_video_cached retries every 0.5 seconds until the
			// video is cached or the loading-screen timeout stops it.
			if (IsCachedVideoAvailable)
			{
				AdSystem.show_incentivized(placement.ToString(), progression_snapshot);
			}
			else
			{
				StartCoroutine(check_until_video_cached(placement.ToString(), progression_snapshot));
			}
		}
	}

	private IEnumerator check_until_video_cached(string placement, Dictionary<string, string> progression_snapshot)
	{
		YieldInstruction wait = new WaitForSeconds(0.5f);
		while (!IsCachedVideoAvailable)
		{
			yield return wait;
		}
		AdSystem.show_incentivized(placement, progression_snapshot);
	}

	// server authorized successful reward - give it to them!
	public void on_video_success(ref RewardInfo info)
	{
		// Offerwall rewards are ignored here and leave the pending state untouched.
		if (info.m_is_offerwall)
		{
			return;
		}
		// A zero or negative amount is turned into a failure with a reason text, so the reward's
		// on_failure runs instead.
		if (info.m_reward_amount <= 0)
		{
			RewardInfo revised_info = new RewardInfo( info.m_provider_name, info.m_placement_alias, info.m_placement_id, false, 0, "Amount non-rewardable.", string.Empty );
			on_reward_failure(ref revised_info);
			return;
		}
		IncentiveReward reward = get_reward();
		if (reward != null)
		{
			reward.on_success(m_reward);
		}
		if (on_video_complete_event != null)
		{
			IncentVideoPlacement placement = IncentVideoPlacement.Invalid;
			try
			{
				// An alias that is not an IncentVideoPlacement name makes Enum.Parse throw, which
				// leaves Invalid; the event still fires with the stored reward type.
				placement = (IncentVideoPlacement)System.Enum.Parse(typeof(IncentVideoPlacement), info.m_placement_alias);
			}
			catch
			{
			}
			on_video_complete_event(placement, m_reward_type);
		}
		clear_values();
	}

	// something went awry - clean up!
	public void on_reward_failure(ref RewardInfo info)
	{
		IncentiveReward reward = get_reward();
		if (reward != null)
		{
			reward.on_failure();
		}
		clear_values();
	}

	// something went awry - clean up!
	public void on_display_failure(string provider, string placement)
	{
		IncentiveReward reward = get_reward();
		if (reward != null)
		{
			reward.on_failure();
		}
		clear_values();
	}

	// reward lookup by types
	private IncentiveReward get_reward()
	{
		// Linear search that returns the first child whose Identifier matches, or null when none
		// does.
		foreach (IncentiveReward reward in m_list_rewards)
		{
			if (reward.Identifier == m_reward_type)
			{
				return reward;
			}
		}
		return null;
	}

	// free for usage in next transaction
	private void clear_values()
	{
		// Saving right away means a restart after completion does not reload a finished reward.
		m_reward_type = IncentiveRewardType.Invalid;
		m_reward = string.Empty;
		save();
	}

	//------------------------
	// persistence
	private void load()
	{
		// legacy_load runs first, so a type stored as a name string is rewritten in enum form
		// before get_enum reads it.
		legacy_load();
		m_reward_type = SaveSystemHelper.get_enum(REWARD_TYPE_SAVE_KEY, IncentiveRewardType.Invalid);
		m_reward = SaveSystemHelper.get_string(REWARD_SAVE_KEY, string.Empty);
	}

	private void save()
	{
		SaveSystemHelper.set_enum(REWARD_TYPE_SAVE_KEY, m_reward_type);
		SaveSystemHelper.set_string(REWARD_SAVE_KEY, m_reward);
	}

	// to avoid multiple calls - the listener handles the saving call stack
	private void on_before_save_listener()
	{
		save();
	}

	//-------------------------
	// internals
	void Awake()
	{
		Instance = this;
		m_list_rewards = GetComponentsInChildren<IncentiveReward>();
	}

	void on_show_tweens_finished_listener(ToastBase toast)
	{
		if (!IsVideoOnboardingEnabled)
			return;

		if (toast.Identifier == GIANT_COIN_VIDEO_TOAST_ID)
			add_and_show_giant_coin_video_offer_tutorials();
	}

	void add_and_show_giant_coin_video_offer_tutorials()
	{
		// The flag lives only in memory, so the tutorial is added and shown at most once per
		// lifetime of this component.
		if (!m_giant_coin_video_offer_tutorials_added)
		{
			TutorialManager.Instance.add_tutorial(m_giant_coin_video_offer_tutorial);
			TutorialManager.Instance.show_tutorial(m_giant_coin_video_offer_tutorial);
			m_giant_coin_video_offer_tutorials_added = true;
		}
	}

	private void legacy_load()
	{
		// When the key exists, its value is read as a string, deleted, and written back as the
		// enum whose name matches; a string that matches no name stores
		// default(IncentiveRewardType).
		if (SaveSystemHelper.has_key(REWARD_TYPE_SAVE_KEY))
		{
			string string_value = SaveSystemHelper.get_string(REWARD_TYPE_SAVE_KEY, string.Empty);

			SaveSystemHelper.delete_key(REWARD_TYPE_SAVE_KEY);
			SaveSystemHelper.set_enum(REWARD_TYPE_SAVE_KEY, ((IncentiveRewardType[])System.Enum.GetValues(typeof(IncentiveRewardType))).FirstOrDefault(x => x.ToString() == string_value));
		}
	}
}
