/*
 * Adapts the generic AdSystem to this game. It picks an ad profile from the platform and purchase
 * state, adds a placement postfix chosen by A/B variables to every interstitial request, and shows
 * or hides banners. AdSystem display, dismiss and failure events drive a pause pair:
 * on_before_pause freezes the current machine, shake input, banner and idle placement, and
 * on_after_pause restores them once AdSystem reports no active interstitial. init must run once
 * before the rest, because it subscribes the listeners, initialises AdSystem and sets the first
 * profile. Coroutines handle the delayed out-of-coins interstitial and wait for GCMoPub to
 * initialise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Unity adds an AdSystem component to the same GameObject if one is missing.
/// </summary>
[RequireComponent(typeof(AdSystem))]
public class AdSystemCoinDozer : MonoBehaviourSingleton<AdSystemCoinDozer>
{
	#region BANNER_PLACEMENTS
	public const string DEFAULT_BANNER = "default";
	#endregion

	#region INTERSTITIAL_PLACEMENTS
	/// <summary>
	/// These are logical placement names looked up through InterstitialInfo; ids sent to AdSystem
	/// get CurrentPlacementPostfix appended.
	/// </summary>
	public const string PLACEMENT_GAME_LAUNCH = "LaunchInterstitial";
	public const string PLACEMENT_GAME_EXIT = "ExitInterstitial";
	public const string PLACEMENT_SHOP_EXIT = "ShopExitInterstitial";
	public const string PLACEMENT_PRIZE_TIER = "PrizeTierCompleteInterstitial";
	public const string PLACEMENT_PUZZLE_PIECE = "PuzzlePieceCollectedInterstitial";
	public const string PLACEMENT_IDLE = "IdleInterstitial";
	public const string PLACEMENT_OUT_OF_COINS = "OutofCoinsInterstitial";
	
	// MoPub-exclusive placements
	private const string PLACEMENT_MORE_GAMES = "more_games";
	
	// Waterfall Exclusion Postfixes
	private const string EXTERNAL_PLACEMENT_POSTFIX = "_external";
	private const string INTERNAL_PLACEMENT_POSTFIX = "_internal";
	#endregion

	/// <summary>
	/// Seconds after which IsWaitingForMoreGamesContent clears itself when it is read.
	/// </summary>
	private const float MORE_GAMES_CONTENT_REQUEST_TIMEOUT = 5.0f;
	/// <summary>
	/// Delay before out_of_coins_interstitial_coroutine checks its conditions again and may show
	/// the interstitial.
	/// </summary>
	private const float OUT_OF_COINS_INTERSTITIAL_WAIT_PERIOD_IN_SECONDS = 10.0f;
	private const string OUT_OF_COINS_INTERSTITIAL_DATETIME_KEY = "ooc_last_interstitial_time";

	private static bool s_ads_disabled = false;
	/// <summary>
	/// Set from always_show on each show request; a forced display does not update the
	/// optional-interstitial timestamp.
	/// </summary>
	private static bool s_force_show_interstitial = false;
	/// <summary>
	/// Makes sure the startup video-load stopwatch is stopped only on the first incentivized load.
	/// </summary>
	private static bool s_video_load_time_logged = false;
	private static bool s_is_waiting_for_more_games_content = false;
	private static float s_more_games_content_request_timestamp = -MORE_GAMES_CONTENT_REQUEST_TIMEOUT;
	/// <summary>
	/// These stay null until first read, then hold the cached A/B value, which the debug toggles
	/// can overwrite.
	/// </summary>
	private static bool? s_internal_interstitials_enabled = null;
	private static bool? s_external_interstitials_enabled = null;
	/// <summary>
	/// Limits internal waterfall registration to a single pass.
	/// </summary>
	private static bool s_has_loaded_internal_interstitial_placements = false;
	/// <summary>
	/// Stays empty until update_placement_postfix runs, so requests made before the first profile
	/// refresh carry no postfix.
	/// </summary>
	private static string s_current_placement_postfix = string.Empty;

	/// <summary>
	/// Counts out-of-coins coroutines that are waiting; each coroutine that passes the early checks
	/// increments it and decrements it on every later exit path.
	/// </summary>
	private int m_no_coins_coroutine_population;
	/// <summary>
	/// True between on_before_pause and on_after_pause; it guards both against repeat calls.
	/// </summary>
	private bool m_is_during_pause;
	/// <summary>
	/// A single cached one-second wait, reused on every poll in mopub_init_waiter.
	/// </summary>
	private readonly YieldInstruction MOPUB_INIT_YIELD_INSTRUCTION = new WaitForSeconds(1.0f);

	public static bool IsInterstitialActive
	{
		get; private set;
	}

	public static bool AreBannersTempDisabled
	{
		get; private set;
	}

	/// <summary>
	/// Number of disable_banner calls not yet matched by enable_banner; enable_banner never leaves
	/// it below zero.
	/// </summary>
	public static int BannerDisabledCounter
	{
		get; private set;
	}

	public static bool IsWaitingForMoreGamesContent
	{
		get
		{
			// The flag expires lazily when read. A request at Time.time 100 still reads as pending
			// at 104, but at 105.5 the 5.5 second gap exceeds the 5 second timeout and the flag is
			// cleared.
			if (s_is_waiting_for_more_games_content && Time.time - s_more_games_content_request_timestamp > MORE_GAMES_CONTENT_REQUEST_TIMEOUT)
			{
				s_is_waiting_for_more_games_content = false;
			}

			return s_is_waiting_for_more_games_content;
		}
		private set
		{
			s_is_waiting_for_more_games_content = value;
		}
	}

	public static string Status
	{
		get; private set;
	}

	public static bool InternalInterstitialsEnabled
	{
		get
		{
			// The A/B value is read once and cached, so later reads return the cached value.
			if (!s_internal_interstitials_enabled.HasValue)
			{
				s_internal_interstitials_enabled = ABVariables.INTERSTITIAL_INTERNAL_ENABLED.Value;
			}

			return s_internal_interstitials_enabled.Value;
		}
	}

	public static bool ExternalInterstitialsEnabled
	{
		get
		{
			if (!s_external_interstitials_enabled.HasValue)
			{
				s_external_interstitials_enabled = ABVariables.INTERSTITIAL_EXTERNAL_ENABLED.Value;
			}

			return s_external_interstitials_enabled.Value;
		}
	}

	public static bool AdsEnabled
	{
		get
		{
			// Ads count as enabled only when set_ads_disabled has not disabled them, the player
			// has never made any purchase, and remove-ads was not bought.
			return !s_ads_disabled && !IAPManager.Instance.MadePurchaseEver && !IAPOfferActionRemoveAds.HasPurchased;
		}
	}

	public static string CurrentPlacementPostfix
	{
		get
		{
			return AdSystemCoinDozer.s_current_placement_postfix;
		}
	}

	void Awake()
	{
		Instance = this;
	}

	// --------------------------------------------

	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
	private static void set_status( string s )
	{
		// Assigns only when the text changes. Because of the Conditional attributes, calls are
		// kept only in editor or DEBUG builds.
		if( Status != null && Status.Equals( s ) )
		{
			return;
		}
		Status = s;
	}

	public void refresh_ad_profile()
	{
		// Builds the profile name from platform and ad state. For example, an Android build where
		// IsAmazon and IsAmazonUnlocked are true and ads are off yields
		// CoinDozer.AmazonUnlocked.NoAds; unlisted platforms keep just CoinDozer.
		string profile = "CoinDozer";

		if (Platforms.platform == Platform.ANDROID)
		{
			if (Platforms.IsAmazon)
			{
				profile += ".Amazon";

				if (Platforms.IsAmazonUnlocked)
				{
					profile += "Unlocked";
				}
			}
			else
			{
				profile += ".GooglePlay";
			}
		}
		else if (Platforms.platform == Platform.IOS_IPHONE)
		{
			profile += ".iPhone";
		}
		else if (Platforms.platform == Platform.IOS_IPAD)
		{
			profile += ".iPad";
		}

		if (!AdsEnabled)
		{
			profile += ".NoAds";
		}

		AdSystem.request_profile(profile);
		// The postfix is recomputed on every refresh because it depends on AdsEnabled, which
		// purchases and set_ads_disabled change.
		update_placement_postfix();
	}

	private static void update_placement_postfix()
	{
		// The internal part comes first. With both flags on and ads enabled the postfix is
		// _internal_external, with only internal on it is _internal, and the external part is
		// dropped whenever AdsEnabled is false.
		s_current_placement_postfix = string.Format("{0}{1}",
													InternalInterstitialsEnabled ? INTERNAL_PLACEMENT_POSTFIX : string.Empty,
													(ExternalInterstitialsEnabled && AdsEnabled) ? EXTERNAL_PLACEMENT_POSTFIX : string.Empty);
		// The quit placement follows the same rule, for example game_quit_internal.
		AdSystem.quit_interstitial_placement = string.Format("{0}{1}", "game_quit", CurrentPlacementPostfix);
	}

	private void on_connection_changed_listener(bool connected)
	{
		refresh_ad_profile();
	}

	private void cache_all_interstitials()
	{
		// Only the prize-tier and game-exit interstitials are precached, under the aliases
		// InterstitialInfo maps them to, so InterstitialInfo must already be initialised.
		AdSystem.cache_interstitial(
			InterstitialInfo.Instance.get_placement_alias(PLACEMENT_PRIZE_TIER));
		AdSystem.cache_interstitial(
			InterstitialInfo.Instance.get_placement_alias(PLACEMENT_GAME_EXIT));
	}

	// ------------------------
	public void init()
	{
		// Every handler is added with +=, so a second init call would subscribe each one again and
		// run it twice per event.
		StopwatchHelper.Start();

		// The info singletons are initialised before anything reads placements or aliases from
		// them.
		InterstitialInfo.Instance.init();
		IncentivizedInfo.Instance.init();

		// incentivized
		AdSystem.OnIncentivizedLoadedEvent += on_incentivized_loaded_event;
		AdSystem.OnIncentivizedDismissedEvent += on_incentivized_dismissed_listener; // need to call AFTER device comes back from application on user action
		AdSystem.OnIncentivizedFailedEvent += on_ad_failed_listener;
		AdSystem.OnIncentivizedDisplayedEvent += on_incentivized_displayed_listener; // will need to know if an incentivized is displayed already so to not display an interstitial

		// interstitials
		AdSystem.OnInterstitialDismissedEvent += on_interstitial_dismissed_listener;
		AdSystem.OnInterstitialFailedEvent += on_ad_failed_listener;
		AdSystem.OnInterstitialDisplayedEvent += on_interstitial_displayed_listener;

		AdSystem.OnBannerClickedEvent += on_banner_clicked_listener;

		AdSystem.OnInterstitialQuitCancelledEvent += on_interstitial_canceled_listener;

		IAPOfferActionRemoveAds.on_purchased_event += on_purchase_remove_ads_listener;

		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;

		NetworkStateManager.OnConnectedEvent += on_connection_changed_listener;
		InternalBanner.OnTouchedBannerEvent += on_internal_banner_touched_listener;

		Singleton<GCSoomla>.Instance.initialize(DeviceUtilities.AdvertiserID, Debug.isDebugBuild);

		// This stopwatch is stopped in on_incentivized_loaded_event when the first incentivized ad
		// loads, which times the span from AdSystem initialisation.
		StopwatchHelper.Start("Video load time at startup");
		AdSystem.initialize();

		// Add metric keys
		AdSystem.generic_metric_parameter_keys += new string[]
		{
			"ProgressionSnapshot"
		};

		// The profile and default banner are set up after AdSystem.initialize and before the first
		// show_banner and caching calls.
		refresh_ad_profile();
		AdSystem.enable_banner(DEFAULT_BANNER, null);

		// If GCMoPub is not ready yet, mopub_init_waiter resets the banner priority cycle once it
		// is.
		if (!GCMoPub.IsInitialized)
		{
			StartCoroutine(mopub_init_waiter());
		}

		show_banner();
		cache_all_interstitials();
		// Internal waterfalls are registered only while the internal A/B flag is on; the debug
		// toggle can register them later.
		if (InternalInterstitialsEnabled)
		{
			initialize_internal_interstitial_placements();
		}

		StopwatchHelper.Stop();
	}

	private static void initialize_internal_interstitial_placements()
	{
		// Runs at most once; turning internal interstitials off later does not remove what was
		// registered.
		if (s_has_loaded_internal_interstitial_placements)
		{
			return;
		}

		s_has_loaded_internal_interstitial_placements = true;

		Dictionary<string, Interstitial> all_placements = InterstitialInfo.Instance.get_all_placements();
		foreach (KeyValuePair<string, Interstitial> keyvalue in all_placements)
		{
			Interstitial placement = keyvalue.Value;
			// Reads an A/B string array for each placement under a key built from its VariableID,
			// so VariableID X gives InterstitialValues.X.InternalWaterfall. Placements with no
			// list are skipped and the rest are registered under their PlacementID.
			string[] list = ABVariables.get_string_array(string.Format("InterstitialValues.{0}.{1}",
																		placement.VariableID,
																		"InternalWaterfall"));
			if (list.is_null_or_empty())
			{
				continue;
			}
			InternalInterstitialAdapter.add_placement(placement.PlacementID, list);
		}
	}

	private void on_purchase_remove_ads_listener()
	{
		// Unsubscribes itself first, so a repeated purchase event does not run it again.
		// set_ads_disabled then refreshes the profile, which gains .NoAds and loses the _external
		// postfix.
		IAPOfferActionRemoveAds.on_purchased_event -= on_purchase_remove_ads_listener;
		Instance.set_ads_disabled(true);
	}

	private void on_ad_failed_listener(string provider, string placement)
	{
		// A failed ad ends the pause the same way a dismissal does; on_after_pause ignores it if
		// no pause began.
		on_after_pause();
	}

	// --------------------
	// banner ad callers
	public void set_ads_disabled(bool status)
	{
		// Also toggles the remove-ads banner opposite to the flag, then refreshes the profile and
		// postfix so later requests see the change.
		s_ads_disabled = status;
		RemoveAdsBanner.Enabled = !status;
		refresh_ad_profile();
	}

	public void hide_banner()
	{
		AdSystem.hide_banner();
	}

	public void show_banner()
	{
		if (should_show_banner_ads())
		{
			AdSystem.show_banner();
		}
	}

	public void next_banner()
	{
		AdSystem.next_banner();
	}

	public void disable_banner()
	{
		// Calls nest: with the counter at 2, one enable_banner brings it to 1 and banners stay
		// hidden, and a second brings it to 0 and shows them.
		BannerDisabledCounter++;
		AreBannersTempDisabled = true;
		hide_banner();
	}

	public void enable_banner(bool force_enable = false)
	{
		BannerDisabledCounter--;
		// force_enable ignores the count and resets it to zero; extra enable calls that push the
		// counter negative are also reset to zero.
		if (BannerDisabledCounter <= 0 || force_enable)
		{
			BannerDisabledCounter = 0;
			AreBannersTempDisabled = false;
			show_banner();
		}
	}

	private static bool should_show_banner_ads()
	{
		// Banners show only if none of these three checks blocks them; purchases other than
		// remove-ads are not checked here.
		if ( IAPOfferActionRemoveAds.HasPurchased )
		{
			 return false;
		}
		if( AreBannersTempDisabled )
		{
			return false;
		}
		if( SweepstakesManager.Instance.SystemEnabled )
		{
			return false;
		}
		return true;
	}

	private static void set_more_games_content_request_status( bool content_request_pending )
	{
		// Setting the flag true stamps Time.time so the IsWaitingForMoreGamesContent getter can
		// expire it; setting it false leaves the old stamp.
		IsWaitingForMoreGamesContent = content_request_pending;
		if( content_request_pending )
		{
			s_more_games_content_request_timestamp = Time.time;
		}
	}

	// --------------------------
	// interstitial callers


	// if you include the listener in the ad system
	public void show_interstitial(Interstitial placement, bool allow_cross_promo = true, bool always_show = false)
	{
		// The placement is recorded as shown only when the id-based overload accepted the request.
		if( show_interstitial( placement.PlacementID, allow_cross_promo, always_show ) )
		{
			InterstitialInfo.Instance.interstitial_shown(placement.Name);
		}
	}

	public bool show_interstitial(string placement_id, bool allow_cross_promo = true, bool always_show = false)
	{
		// Returns false without requesting anything while an interstitial is up, for an empty id,
		// or for a forced show while offline. True means the request reached AdSystem, not that an
		// ad appeared.
		if (AdSystem.is_interstitial_active())
		{
			return false;
		}

		if (string.IsNullOrEmpty(placement_id))
		{
			return false;
		}

		// Recorded before the offline check and read later by on_interstitial_displayed_listener.
		s_force_show_interstitial = always_show;
		if (always_show && !NetworkStateManager.isConnected)
		{
			StatusMessage.show_message("Internet Connection Required", 3.0f, false, false);
			return false;
		}
		// Every accepted request marks content as pending, not only more-games requests;
		// on_after_pause or the timeout clears it.
		set_more_games_content_request_status(true);

		// The logical id gets the current postfix, so LaunchInterstitial with postfix _internal
		// becomes LaunchInterstitial_internal.
		placement_id = string.Format("{0}{1}", placement_id, CurrentPlacementPostfix);

		AdSystem.show_interstitial(placement_id, null);
		return true;
	}

	public void on_before_pause()
	{
		// Both incentivized and interstitial display events land here; the flag turns a second
		// call before on_after_pause into a no-op.
		if (m_is_during_pause)
		{
			return;
		}
		m_is_during_pause = true;


		if (MachineProxy.HasCurrentMachine)
		{
			MachineProxy.CurrentMachine.pause(true, false, "AdSystem");
		}

		ShakeSystem.Instance.ShakeViaAccelerometerEnabled = false;
		IsInterstitialActive = true;
		// Stops the return from the ad from counting as a new session; on_after_pause turns this
		// back on.
		SessionManager.start_new_session_on_resume = false;

		// hide the banner
		hide_banner();

		// The idle interstitial is disabled while another ad is up and re-enabled in
		// on_after_pause.
		Interstitial placement = InterstitialInfo.Instance.get_placement(PLACEMENT_IDLE);
		if (placement != null)
		{
			placement.disable();
		}
	}

	public void on_after_pause()
	{
		// While AdSystem still reports an interstitial the pause stays in place; a later dismiss,
		// failure or resume call tries again.
		if (AdSystem.is_interstitial_active())
		{
			return;
		}

		// we avoid executing this routine when it makes no sense to do it (e.g. game launch)
		if (!m_is_during_pause)
		{
			return;
		}
		m_is_during_pause = false;

		set_more_games_content_request_status(false);
		IsInterstitialActive = false;
		IsWaitingForMoreGamesContent = false;

		show_banner();

		SessionManager.start_new_session_on_resume = true;


		if (MachineProxy.HasCurrentMachine)
		{
			MachineProxy.CurrentMachine.pause(false, false, "AdSystem");
		}

		// turn shake back on
		ShakeSystem.Instance.ShakeViaAccelerometerEnabled = true;

		Interstitial placement = InterstitialInfo.Instance.get_placement(PLACEMENT_IDLE);
		if (placement != null)
		{
			placement.enable();
		}
	}

	void on_application_resume_listener(bool start_new_session)
	{
		// A new session shows the banner and the launch interstitial; otherwise a resume during an
		// ad pause tries to end that pause.
		if (start_new_session)
		{
			show_banner();
			show_new_session_interstitial();
		}
		else if (m_is_during_pause)
		{
			on_after_pause();
		}
	}

	public void quit_game()
	{
		// If the exit placement is available it is recorded and AdSystem handles the quit;
		// otherwise the game quits directly.
		if (InterstitialInfo.Instance.placement_available(PLACEMENT_GAME_EXIT))
		{
			InterstitialInfo.Instance.interstitial_shown(PLACEMENT_GAME_EXIT);
			AdSystem.quit_game();
		}
		else
		{
			Main.quit_game();
		}
	}

	// MoPub exclusive calls

	// hiding banner + always show
	public void show_more_games()
	{
		// No cross promotion and a forced show, so this needs a connection and leaves the
		// optional-interstitial timestamp unchanged.
		show_interstitial( PLACEMENT_MORE_GAMES, false, true );
	}

	public void out_of_coins_interstitial()
	{
		StartCoroutine(out_of_coins_interstitial_coroutine());
	}

	private IEnumerator out_of_coins_interstitial_coroutine()
	{
		// These early exits happen before the counter is incremented, so they need no decrement.
		if (StateScript.IsNewPlayer)
		{
			yield break;
		}

		if (!NetworkStateManager.isConnected)
		{
			yield break;
		}

		if (IAPManager.Instance.MadePurchaseEver)
		{
			yield break;
		}

		if (!InterstitialInfo.Instance.placement_available(PLACEMENT_OUT_OF_COINS))
		{
			yield break;
		}

		// Only the last of several overlapping calls can show. Calls at 0 s and 3 s raise the
		// count to 2. At 10 s the first sees 2, decrements to 1 and exits. At 13 s the second sees
		// 1 and continues.
		m_no_coins_coroutine_population++;

		yield return new WaitForSeconds(OUT_OF_COINS_INTERSTITIAL_WAIT_PERIOD_IN_SECONDS);

		if (m_no_coins_coroutine_population > 1)
		{
			m_no_coins_coroutine_population -= 1;
			yield break;
		}

		// After the wait, the player must still be on the main screen with zero primary currency.
		if (Menus.CurrentScreen != ScreenType.Main)
		{
			m_no_coins_coroutine_population -= 1;
			yield break;
		}

		if (PlayerResourceManager.Instance.get_amount(PlayerResourceType.PrimaryCurrency) > 0)
		{
			m_no_coins_coroutine_population -= 1;
			yield break;
		}

		show_interstitial(InterstitialInfo.Instance.get_placement(PLACEMENT_OUT_OF_COINS), true, false);

		m_no_coins_coroutine_population--;
	}

	public void show_new_session_interstitial()
	{
		if (!InterstitialInfo.Instance.placement_available(PLACEMENT_GAME_LAUNCH))
		{
			return;
		}

		show_interstitial(InterstitialInfo.Instance.get_placement(PLACEMENT_GAME_LAUNCH), true, false);
	}

	void on_banner_clicked_listener()
	{
		// A banner click stores the same timestamp that a non-forced interstitial display stores.
		TimeUtility.save_date_with_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.OptionalInterstitialDisplayedTime), GCDateTime.Now);
	}

	void on_interstitial_displayed_listener(string provider, string placement)
	{
		on_before_pause();
		// Forced displays from always_show, such as more games, leave the timestamp unchanged.
		if (!s_force_show_interstitial)
		{
			TimeUtility.save_date_with_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.OptionalInterstitialDisplayedTime), GCDateTime.Now);
		}
	}

	void on_interstitial_dismissed_listener(string provider, string placement)
	{
		on_after_pause();
	}

	void on_incentivized_displayed_listener(string provider, string placement)
	{
		on_before_pause();
	}

	void on_incentivized_dismissed_listener(string provider, string placement)
	{
		on_after_pause();
	}

	void on_incentivized_loaded_event(string provider, string placement)
	{
		if( !s_video_load_time_logged )
		{
			StopwatchHelper.Stop("Video load time at startup");
			s_video_load_time_logged = true;
		}
	}

	void on_interstitial_canceled_listener()
	{
	}

	void on_internal_banner_touched_listener(AppType app_type)
	{
		if (!NetworkStateManager.isConnected)
		{
			StatusMessage.show_message("Internet Connection Required", 3.0f, false, false);
			return;
		}
	}

	private IEnumerator mopub_init_waiter()
	{
		// Polls once per second, then resets the banner priority cycle once GCMoPub reports it is
		// initialised.
		while (!GCMoPub.IsInitialized)
		{
			yield return MOPUB_INIT_YIELD_INSTRUCTION;
		}
		AdSystem.reset_banner_priority_cycle();
	}

	#region DEBUG_CODE
	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
	public static void debug_toggle_internal_interstitials_enabled()
	{
		// Flips the cached value, reading the A/B value first if it is not yet cached, and
		// recomputes the postfix. Calls are kept only in editor or DEBUG builds.
		s_internal_interstitials_enabled = !InternalInterstitialsEnabled;
		update_placement_postfix();
		if (InternalInterstitialsEnabled)
		{
			initialize_internal_interstitial_placements();
		}
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
	public static void debug_toggle_external_interstitials_enabled()
	{
		// Works like the internal toggle but registers no placements.
		s_external_interstitials_enabled = !ExternalInterstitialsEnabled;
		update_placement_postfix();
	}
	#endregion
}
