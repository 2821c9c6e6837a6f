/*
 * Runs the spin-wheel feature from start to payout. At init it gathers the SpinWheelReward
 * children, restores the saved FTUE index and pending reward, publishes named values for the UI,
 * registers string-keyed UI callbacks and subscribes to game events. Opening the screen locks
 * menus, hides the HUD, banner and popups, and caches the SpinWheel component in m_spin_wheel; the
 * spin, buy and hide receivers need that field set, and on_hidden_listener reverses everything and
 * clears it. A spin costs one SpinWheelSpins resource and picks a reward that stays in
 * m_pending_reward until on_give_reward_listener clears it. Because of that, a spin that is
 * interrupted is saved and replayed the next time the screen opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class SpinWheelManager : MonoBehaviourSingleton<SpinWheelManager>
{
	/// EVENTS
	public static event System.Action on_spin_wheel_video_status_changed_event;
	public static event System.Action on_spin_wheel_screen_shown_event;
	public static event System.Action on_spin_wheel_screen_dismiss_event;

	/// PROPERTIES
	public SpinWheelReward[] SpinRewards { get; private set; }
	public Dictionary<SpinWheelReward, int> SimulatedSpins { get; private set; }
	/// <summary>
	/// Compares the current level with an A/B unlock level. For example, with an unlock level of 5,
	/// level 4 gives false and level 5 gives true.
	/// </summary>
	public bool IsUnlocked { get { return Progression.Instance.CurrentLevel >= ABVariables.SPIN_WHEEL_UNLOCK_LEVEL.Value; } }
	public bool CanWatchVideoForSpins
	{
		// The backing named value is assigned in init, so this property only has meaning after
		// init has run.
		get { return m_can_watch_video_for_spins.get_value(); }
		private set { m_can_watch_video_for_spins.set_value(value); }
	}
	public bool VideoLimitExceeded { get { return IncentivizedInfo.Instance.placement_available(IncentVideoPlacement.SpinWheel); } }

	/// FIELDS
	[SerializeField]
	private string m_spins_iap_offer_name = null;

	[SerializeField]
	private ResourceID m_spin_wheel_screen_resource_id = new ResourceID();

	[SerializeField]
	private SpinWheelReward[] m_ftue_rewards = null;

	[SerializeField]
	private ResourceID m_video_failed_dialog = new ResourceID();

	[SerializeField]
	private float m_prize_reward_interval = 1.0f;

	[SerializeField]
	private TutorialPrompt m_spin_wheel_tutorial_prompt;

	[SerializeField]
	private TutorialPrompt m_spin_wheel_screen_button_tutorial_prompt;

	[SerializeField]
	private TutorialPrompt m_spin_wheel_watch_video_tutorial_prompt;

	private SpinWheel m_spin_wheel = null;

	private bool m_reward_prizes_coroutine_active = false;

	private NamedValueBool m_spin_wheel_screen_button_visible;
	private NamedValueBool m_can_watch_video_for_spins;
	private NamedValueString m_spin_iap_price;

	/// <summary>
	/// Index into m_ftue_rewards of the next scripted reward. It is persisted, and it advances only
	/// when a reward is given while the index is still valid, so it stops at the array length and
	/// random rewards follow.
	/// </summary>
	private int m_ftue_reward_index;
	/// <summary>
	/// Reward chosen for the current spin, kept from the moment it is chosen until it is given. It
	/// is saved by LeanplumID so it survives a restart.
	/// </summary>
	private SpinWheelReward m_pending_reward;

	private const string FTUE_REWARD_INDEX_SAVE_KEY = "SpinWheelManager::FTUERewardIndex";
	private const string PENDING_REWARD_SAVE_KEY = "SpinWheelManager::PendingReward";
	private const string TOAST_ID = "SpinWheel";
	private const float SHOW_TUTORIAL_COROUTINE_INTERVAL = 1.0f;

	/// <summary>
	/// The Conditional attributes drop calls to this method unless DEBUG or UNITY_EDITOR is
	/// defined. It forces a chosen reward, but only while the screen is open, and it sets the
	/// pending reward so the normal give flow clears it.
	/// </summary>
	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public void debug_spin(SpinWheelReward reward)
	{
		if (m_spin_wheel != null)
		{
			m_pending_reward = reward;
			m_spin_wheel.spin(reward);
		}
	}

	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public void debug_simulate_spins()
	{
		if (SimulatedSpins == null)
			SimulatedSpins = new Dictionary<SpinWheelReward, int>();
		
		SimulatedSpins.Clear();

		// Every reward is seeded with 0 so that the += below never hits a missing key. For
		// example, over the 10000 draws, weights 1 and 3 give counts near 2500 and 7500.
		Array.ForEach(SpinRewards, x => SimulatedSpins[x] = 0);
		for (int i = 0; i < 10000; i++)
		{
			SpinWheelReward sim_spin = SpinRewards.get_random_weighted_entry();
			SimulatedSpins[sim_spin] += 1;
		}
	}
	public void init()
	{
		StopwatchHelper.Start();
		// Must run before load(), which looks up the saved pending reward in this array.
		SpinRewards = GetComponentsInChildren<SpinWheelReward>();

		load();

		// load() has already run, so its weighted fallback pick used the inspector weights, not
		// the A/B weights that each init sets.
		for (int i = 0; i < SpinRewards.Length; i++)
		{
			SpinRewards[i].init();
		}

		// Assigned before update_video_status and on_level_change_listener run below, because both
		// read CanWatchVideoForSpins.
		m_can_watch_video_for_spins = NamedValueRegistry.Root.set_bool("SpinWheel.CanWatchVideoForSpins", false);
		m_spin_iap_price = NamedValueRegistry.Root.set_string("SpinWheel.SpinPrice", "Buy");
		NamedValueRegistry.Root.set_int("SpinWheel.UnlockLevel", ABVariables.SPIN_WHEEL_UNLOCK_LEVEL.Value);

		// UI buttons reach these receivers through these string keys rather than direct
		// references.
		DefaultCallbackRegistry.Instance.register_callback("SpinWheel.spin", on_spin_receiver);
		DefaultCallbackRegistry.Instance.register_callback("SpinWheel.on_show_spin_wheel_screen_receiver", on_show_spin_wheel_screen_receiver);
		DefaultCallbackRegistry.Instance.register_callback("SpinWheel.on_hide_screen_receiver", on_hide_screen_receiver);
		DefaultCallbackRegistry.Instance.register_callback("SpinWheel.on_watch_video_receiver", on_watch_video_receiver);
		DefaultCallbackRegistry.Instance.register_callback("SpinWheel.on_buy_spins_receiver", on_buy_spins_receiver);

		IncentiveRewardSpinWheel.on_video_complete_event += on_video_complete_listener;
		IncentiveRewardSpinWheel.on_video_failed_event += on_video_failed_listener;
		PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
		SpinWheel.on_spin_finished_event += on_spin_finished_listener;
		SpinWheelReward.on_give_reward_event += on_give_reward_listener;
		Main.on_before_save_event += on_before_save_listener;

		// Sets the price now if IAP is ready; otherwise waits for its initialized event.
		if (IAPManager.Instance.Initialized) update_price();
		else IAPManager.on_initialized_event += on_initialized_listener;

		bool has_been_shown_spin_wheel_tutorial_prompt = TutorialManager.Instance.get_has_been_shown(m_spin_wheel_tutorial_prompt);
		// The entry button is visible straight away only once the intro prompt has been shown;
		// otherwise on_level_change_listener turns it on at unlock.
		m_spin_wheel_screen_button_visible = NamedValueRegistry.Root.set_bool("SpinWheel.SpinWheelScreenButtonVisible", has_been_shown_spin_wheel_tutorial_prompt);
		if (!has_been_shown_spin_wheel_tutorial_prompt)
		{
			// On IsHaunted platforms, the tutorials can also start when the "SpinWheel" bonus
			// button slides in.
			if (Platforms.IsHaunted)
				BonusItemSlideInButtonsManager.on_bonus_button_shown_event += on_bonus_button_shown_listener;

			Progression.on_level_change_event += on_level_change_listener;
			// Runs the unlock check immediately for a player who is already past the unlock level;
			// the listener ignores its arguments.
			on_level_change_listener(0, 0);
		}

		update_video_status();

		StopwatchHelper.Stop();
	}

	/// <summary>
	/// Opens the wheel screen unless the feature is locked, another screen holds the lock, or (on
	/// Jackpot platforms) the slot machine is in view or animating.
	/// </summary>
	public void on_show_spin_wheel_screen_receiver(int index = 0, GameObject button = null)
	{
		if (!IsUnlocked || Menus.IsScreenLocked)
			return;

		if (Platforms.IsJackpot)
		{
			if (JackpotCameraAnimation.Instance.IsViewingSlotMachine || JackpotCameraAnimation.Instance.IsAnimating || JackpotPlaque.Instance.IsPlaying)
			{
				return;
			}
		}

		// Marking the intro prompt as shown makes later inits show the entry button directly.
		TutorialManager.Instance.set_has_been_shown(m_spin_wheel_tutorial_prompt);

		// Each of these five changes is undone in on_hidden_listener when the dialog hides.
		Menus.IsScreenLocked = true;
		HUDManager.Instance.hide_hud();
		ShakeSystem.Instance.ShakeEnabled = false;
		AdSystemCoinDozer.Instance.disable_banner();
		PopupManager.Instance.disable_popups();
		update_video_status();

		GameObject spin_wheel_screen_go = DialogManager.Instance.open_from_id(m_spin_wheel_screen_resource_id);
		m_spin_wheel = spin_wheel_screen_go.GetComponent<SpinWheel>();
		// The start angle comes from an unweighted random slice, so it does not hint at the next
		// result.
		m_spin_wheel.set_starting_rotation(SpinRewards.get_random_entry().RotationAdjustmentTarget);
		DialogBase dialog = spin_wheel_screen_go.GetComponent<DialogBase>();
		// Removed again in on_hidden_listener, because each opening subscribes anew.
		dialog.on_hidden_event += on_hidden_listener;

		bool has_been_shown_button_tutorial = TutorialManager.Instance.get_has_been_shown(m_spin_wheel_screen_button_tutorial_prompt);
		if (!has_been_shown_button_tutorial)
		{
			TutorialManager.Instance.show_tutorial(m_spin_wheel_screen_button_tutorial_prompt);
		}

		if (on_spin_wheel_screen_shown_event != null)
			on_spin_wheel_screen_shown_event();

		// Replays an interrupted spin with the same reward without charging another spin.
		if (m_pending_reward != null)
		{
			m_spin_wheel.spin(m_pending_reward);
		}
	}

	/// <summary>
	/// A busy wheel blocks closing, so a running spin cannot be cut off.
	/// </summary>
	public void on_hide_screen_receiver(int index = 0, GameObject button = null)
	{
		if (m_spin_wheel == null)
			return;

		if(m_spin_wheel.IsBusy)
			return;

		DialogManager.Instance.close(m_spin_wheel.gameObject);
	}

	public void on_hidden_listener(DialogBase dialog)
	{
		dialog.on_hidden_event -= on_hidden_listener;

		Menus.IsScreenLocked = false;
		HUDManager.Instance.show_hud();
		ShakeSystem.Instance.ShakeEnabled = true;
		AdSystemCoinDozer.Instance.enable_banner();
		PopupManager.Instance.enable_popups();

		m_spin_wheel = null;

		if (on_spin_wheel_screen_dismiss_event != null)
			on_spin_wheel_screen_dismiss_event();
	}

	/// <summary>
	/// The index is cast straight to IncentVideoPlacement. The spin reward is granted later, in
	/// on_video_complete_listener, not here.
	/// </summary>
	public void on_watch_video_receiver(int index = -1, GameObject button = null)
	{
		if(m_spin_wheel != null && m_spin_wheel.IsBusy)
			return;

		if (!NetworkStateManager.isConnected)
		{
			StatusMessage.show_message("Internet Connection Required", 3.0f);
			return;
		}

		IncentiveManager.Instance.show_incentivized((IncentVideoPlacement)index, IncentiveRewardType.SpinWheel);
	}

	public void on_buy_spins_receiver(int index = 0, GameObject button = null)
	{
		if(m_spin_wheel == null || m_spin_wheel.IsBusy)
			return;

		ShopManager.Instance.attempt_purchase_by_name(m_spins_iap_offer_name, IAPPurchaseSource.SpinWheel.ToString());
	}

	/// <summary>
	/// Charges one spin first; when remove_amount fails, the wheel shows its not-enough feedback
	/// instead. For example, with two FTUE rewards, index 0 and index 1 give those rewards in
	/// order, and index 2 or higher uses a weighted random pick.
	/// </summary>
	public void on_spin_receiver(int index = 0, GameObject button = null)
	{
		if(m_spin_wheel == null || m_spin_wheel.IsBusy)
			return;
		
		if (PlayerResourceManager.Instance.remove_amount(PlayerResourceType.SpinWheelSpins, 1, PlayerResourceChangeType.SpinWheel))
		{
			if (m_ftue_rewards.is_index_valid(m_ftue_reward_index))
			{
				m_pending_reward = m_ftue_rewards[m_ftue_reward_index];
			}
			else
			{
				m_pending_reward = SpinRewards.get_random_weighted_entry();
			}

			m_spin_wheel.spin(m_pending_reward);
		}
		else
		{
			m_spin_wheel.not_enough_spins();
		}
	}

	/// <summary>
	/// If the screen is closed when the video finishes, it is opened first so the granted spin can
	/// be used right away. Marking the video tutorial as shown makes update_video_status start
	/// requiring the ad placement.
	/// </summary>
	private void on_video_complete_listener()
	{
		if (m_spin_wheel == null)
		{
			on_show_spin_wheel_screen_receiver();
		}

		Sound.Instance.play_sfx(Sound.SoundFX.Sell);

		PlayerResourceManager.Instance.add_amount(PlayerResourceType.SpinWheelSpins, 1, PlayerResourceChangeType.IncentiveAd);
		
		TutorialManager.Instance.set_has_been_shown(m_spin_wheel_watch_video_tutorial_prompt);
		update_video_status();
	}

	private void on_video_failed_listener()
	{
		if (DialogWelcomeBack.IsDisplayed)
			return;

		if (m_video_failed_dialog != null)
			DialogManager.Instance.open_from_id(m_video_failed_dialog);
		else
			Zenmetor.DebugHelper.LogError("Can't open FloatySpinWheelVideoFailed, is null, assign it in prefab");
	}

	/// <summary>
	/// Any change that leaves a positive prize count starts the coroutine; the flag inside makes
	/// any extra starts exit at once.
	/// </summary>
	private void on_player_resource_changed_listener(PlayerResourceType resource_type, int amount, int delta, PlayerResourceChangeType change_type, string metrics_source = null, string metrics_id = null)
	{
		if (resource_type == PlayerResourceType.SpinWheelPrizes && amount > 0)
			StartCoroutine(reward_prizes_coroutine());
	}

	/// <summary>
	/// Pays out one prize per interval, but only while the main screen is showing, unlocked and
	/// free of dialogs; otherwise it keeps waiting. For example, 3 prizes with a 1.0 interval take
	/// at least about 3 seconds.
	/// </summary>
	private IEnumerator reward_prizes_coroutine()
	{
		if(m_reward_prizes_coroutine_active)
			yield break;

		m_reward_prizes_coroutine_active = true;

		while(PlayerResourceManager.Instance.get_amount(PlayerResourceType.SpinWheelPrizes) > 0)
		{
			if(Menus.CurrentScreen == ScreenType.Main && !Menus.IsScreenLocked && DialogManager.Instance.NumDialogs == 0)
			{
				if(PlayerResourceManager.Instance.remove_amount(PlayerResourceType.SpinWheelPrizes, 1, PlayerResourceChangeType.SpinWheel))
				{
					CollectionsManager.Instance.spawn_random_prize(MachineProxy.CurrentMachineIdentifier, CollectionsManager.PrizeSpawnType.SpinWheel, PrizeLineType.Treasure | PrizeLineType.Prize);
				}
			}

			yield return new WaitForSeconds(m_prize_reward_interval);
		}

		m_reward_prizes_coroutine_active = false;
	}

	/// <summary>
	/// Chains the tutorials: dismissing the intro prompt opens the screen, and dismissing the
	/// button prompt performs a spin.
	/// </summary>
	private void add_tutorials_and_show_first()
	{
		TutorialManager.Instance.add_tutorial(m_spin_wheel_tutorial_prompt, on_spin_wheel_tutorial_prompt_dismissed);
		TutorialManager.Instance.add_tutorial(m_spin_wheel_screen_button_tutorial_prompt, on_spin_wheel_spin_button_tutorial_dismissed);
		TutorialManager.Instance.add_tutorial(m_spin_wheel_watch_video_tutorial_prompt);
		TutorialManager.Instance.show_tutorial(m_spin_wheel_tutorial_prompt);
	}

	/// <summary>
	/// Runs on every level change until the feature unlocks, then unsubscribes itself.
	/// </summary>
	private void on_level_change_listener(int current_level, int previous_level)
	{
		update_video_status();
		
		if (IsUnlocked)
		{
			m_spin_wheel_screen_button_visible.set_value(true);
			add_tutorials_and_show_first();

			// Futureproofing, only need to add this one time when coming into the feature for the first time
			Progression.on_level_change_event -= on_level_change_listener;
		}
	}

	private void on_spin_wheel_tutorial_prompt_dismissed()
	{
		// Hide the toast that was already in the bonus button manager
		BonusItemSlideInButtonsManager.Instance.hide_bonus_button_immediate(TOAST_ID);

		on_show_spin_wheel_screen_receiver();
	}

	private void on_spin_wheel_spin_button_tutorial_dismissed()
	{
		on_spin_receiver();
	}

	private void on_application_resume_listener(bool start_new_session)
	{
		update_video_status();
	}

	private void update_video_status()
	{
		// Kept so that the event below fires only when the value actually flips.
		bool previous_status = CanWatchVideoForSpins;

		bool has_been_shown_video_tutorial = TutorialManager.Instance.get_has_been_shown(m_spin_wheel_watch_video_tutorial_prompt);
		// Disable the video ability until the user has completed the tutorial
		if (has_been_shown_video_tutorial)
			CanWatchVideoForSpins = IsUnlocked && IncentivizedInfo.Instance.placement_available(IncentVideoPlacement.SpinWheel);
		else
			CanWatchVideoForSpins = IsUnlocked;

		// If the ability to watch video changed, call the callback
		if (on_spin_wheel_video_status_changed_event != null && previous_status != CanWatchVideoForSpins)
			on_spin_wheel_video_status_changed_event();
	}

	/// <summary>
	/// Clears the pending reward so it is neither saved nor replayed once it has been paid.
	/// </summary>
	private void on_give_reward_listener(SpinWheelReward spin_wheel_reward)
	{
		if (m_ftue_rewards.is_index_valid(m_ftue_reward_index))
		{
			m_ftue_reward_index++;
		}

		m_pending_reward = null;
	}

	/// <summary>
	/// After the first finished spin, this introduces the watch-video option.
	/// </summary>
	private void on_spin_finished_listener()
	{
		bool has_been_shown_video_tutorial = TutorialManager.Instance.get_has_been_shown(m_spin_wheel_watch_video_tutorial_prompt);
		if (!has_been_shown_video_tutorial)
		{
			TutorialManager.Instance.show_tutorial(m_spin_wheel_watch_video_tutorial_prompt);
		}
	}

	/// <summary>
	/// Ignores other bonus buttons and unsubscribes after the first "SpinWheel" match.
	/// </summary>
	public void on_bonus_button_shown_listener(string button_identifier)
	{
		if(button_identifier != TOAST_ID)
			return;

		add_tutorials_and_show_first();
		BonusItemSlideInButtonsManager.on_bonus_button_shown_event -= on_bonus_button_shown_listener;
	}

	private void on_initialized_listener()
	{
		update_price();
	}

	private void update_price()
	{
		IAPOffer spin_offer = IAPManager.Instance.get_offer_by_name(m_spins_iap_offer_name);

		// In the editor, or when the offer is missing, the price shows "$0.00".
		m_spin_iap_price.set_value(UnityEngine.Application.isEditor || spin_offer == null ? "$0.00" : spin_offer.Price);

		if (spin_offer == null)
			Zenmetor.DebugHelper.LogError("Couldn't find SpinWheel IAPOffer in IAPManager");
	}


	private void on_before_save_listener()
	{
		save();
	}

	private void save()
	{
		SaveSystemHelper.set_int(FTUE_REWARD_INDEX_SAVE_KEY, m_ftue_reward_index);
		// An empty string stands for "no pending reward", which load() relies on.
		SaveSystemHelper.set_string(PENDING_REWARD_SAVE_KEY, m_pending_reward == null ? string.Empty : m_pending_reward.LeanplumID);
	}

	private void load()
	{
		m_ftue_reward_index = SaveSystemHelper.get_int(FTUE_REWARD_INDEX_SAVE_KEY);
		string reward_leanplum_id = SaveSystemHelper.get_string(PENDING_REWARD_SAVE_KEY, string.Empty);
		if (!string.IsNullOrEmpty(reward_leanplum_id))
		{
			// If the saved id matches no reward, a weighted random reward replaces it so the
			// interrupted spin still pays out.
			m_pending_reward = Array.Find(SpinRewards, x => x.LeanplumID == reward_leanplum_id);
			if (m_pending_reward == null)
				m_pending_reward = SpinRewards.get_random_weighted_entry();
		}
		else
		{
			m_pending_reward = null;
		}
	}
 
	private void Awake()
	{
		// Sets the singleton instance on Awake, before any init call.
		Instance = this;
	}
}
