using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using EZData;

using PlayHaven;

public class AdSystem : MonoBehaviour
{
	public enum InternalAdType
	{
		Invalid       = 0,
		AdsRemoved    = 1,
		HorseFrenzy   = 2,
		FrogToss      = 3,
		PrizeClaw     = 4,
		Paplinko      = 5,
		CookieDozer   = 6,
		CoinDozerSeasons = 7,
		CoinDozerWorldTour = 8,
		CoinDozerPro = 9,
		//new apps
		Songz = 10,
		Moviez = 11,
	}
	public enum InterstitialProvider
	{
		Invalid = 0,
		Playhaven = 1,
		Chartboost = 2,
	}
	public enum MoreGamesPlacement { Main, Menu, Exit }
	
	private const string SHOULD_ASK_FOR_REVIEW_SAVE_KEY = "should_ask_for_review";
	
	///<summary>Set on the prize wheel, continue playing and puzzle launcher. Returning to main menu will prompt an interstitial immediately.</summary>
	private bool m_show_interstitial_on_back_button_press = false;
	/// <summary>
	/// New-session interstitials need at least one day since install and more than one day since
	/// the last update. Between them there must be more than 12 hours.
	/// </summary>
	private static readonly TimeSpan MIN_TIME_AFTER_INSTALL_TO_ENABLE_NEW_SESSION_INTERSTITIALS = new TimeSpan(1, 0, 0, 0);
	private static readonly TimeSpan MIN_TIME_AFTER_UPDATE_TO_ENABLE_NEW_SESSION_INTERSTITIALS = new TimeSpan(1, 0, 0, 0);
	private static readonly TimeSpan NEW_SESSION_INTERSTITIAL_COOLDOWN = new TimeSpan(0, 12, 0, 0);
	private const string CHARTBOOST_CROSS_PROMO_PLACEMENT_ID = "coin_dozer_cp";
    private const string PLAYHAVEN_CROSS_PROMO_PLACEMENT_ID_SUFFIX = "_cp";
	private const string CHARTBOOST_USER_CLICKED_AD_EVENT_RETURN_VALUE = "click";
	private const int SHOW_ADS_START_YEAR = 2012;
	private const int SHOW_ADS_START_MONTH = 3;
	private const int SHOW_ADS_START_DAY = 14;
	private const int SHOW_ADS_END_YEAR = 2012;
	private const int SHOW_ADS_END_MONTH = 4;
	private const int SHOW_ADS_END_DAY = 30;
	private const int MAX_CHARTBOOST_INTERSTITIALS_ANDROID = 2;
	private const int NEW_SESSION_CHARTBOOST_INTERSTITIAL_PERCENTAGE = 70;
	private const float IDLE_INTERSTITIAL_TIME = 90.0f;
	private const float MORE_GAMES_CONTENT_REQUEST_TIMEOUT = 5.0f;
	private const float INTERSTITIAL_FAILURE_TIMEOUT = 20.0f;
	//cool down is measured in hours
	private const double OUT_OF_COINS_INTERSTITIAL_ANDROID_COOLDOWN_IN_HOURS = 11.0;
	private const float OUT_OF_COINS_INTERSTITIAL_ANDROID_WAIT_PERIOD_IN_SECONDS = 10.0f;
	private const string OUT_OF_COINS_INTERSTITIAL_DATETIME_KEY = "ooc_last_interstitial_time";
	
	private static bool s_is_interstitial_active = false;
	private static bool s_is_waiting_for_more_games_content = false;
	/// <summary>
	/// Starts negative so that the timeout check already treats the flag as expired at startup.
	/// </summary>
	private static float s_more_games_content_request_timestamp = -MORE_GAMES_CONTENT_REQUEST_TIMEOUT;
	
	[SerializeField]
	private InterstitialProviderWeightDataPerDistribution[] m_interstitial_provider_weights_per_distribution;
	[SerializeField]
	private float m_global_interstitial_cooldown_in_seconds = 120.0f;
	[SerializeField]
	private GameObject m_banner_collider = null;
	[SerializeField]
	private GameObject m_banner = null;
	[SerializeField]
	private PlatformInt m_internal_banner_cycle_time;
	[SerializeField]
	private NguiVisibilityBinding m_ads_removed_banner_ngui_visibility_binding = null;
	[SerializeField]
	private string m_rate_us_dialog_title = string.Empty;
	[SerializeField]
	private string m_rate_us_dialog_question = string.Empty;
	
	private readonly Property<int> _privateBannerIndexProperty = new Property<int>();
	
	private bool m_android_interstitial_was_shown = false;
	private int m_no_coins_coroutine_population = 0;
	private float m_idle_interstitial_counter = 0.0f;
	private string m_playhaven_placement_id = string.Empty;
	private float m_time_of_last_interstitial = 0.0f;
	private Dictionary<int, InternalAdType> m_internal_ads = new Dictionary<int, InternalAdType>();
	private int m_internal_banner_count = 0;
	private bool m_internal_banners_initialized = false;
	private bool m_should_ask_for_review = true;
	private bool m_is_during_pause = false;
	private bool m_chartboost_failed_and_waiting = false;
	private bool m_playhaven_failed_and_waiting = false;
	private Machine m_machine = null;
	private Spawner m_spawner = null;
	
	/// <summary>
	/// Use this if, due to UI, you can't pause the game.
	/// </summary>
	private static bool s_use_interstitial_failure_fallback = true;
	private static bool s_idle_interstitial_enabled = true;
	private static readonly string[] INVALID_PLAYHAVEN_IDS = new string[]
	{
		"9774d56d682e549c"
	};

	public static event Action<string> on_internal_ad_shown_event = null;
	public static event Action<InternalAdType> on_internal_ad_tapped_event = null;
	public static event Action<InterstitialProvider> on_interstitial_clicked_event = null;

	///<summary>
	///The zero indexed banner that is currently being displayed.
	///</summary>
	public Property<int> BannerIndexProperty
	{
		get { return _privateBannerIndexProperty; }
	}

	private int BannerIndex
	{
		get { return BannerIndexProperty.GetValue(); }
		set
		{
			BannerIndexProperty.SetValue(value);
			
			if(on_internal_ad_shown_event != null)
			{
				// Listeners receive the enum name of the banner now shown, or an empty string for
				// an index with no entry.
				on_internal_ad_shown_event(get_internal_ad_name_from_index(value));
			}
		}
	}
	
	public static bool IsInterstitialActive
	{
		get { return s_is_interstitial_active; }
		private set { s_is_interstitial_active = value; }
	}
	
	public static bool IsWaitingForMoreGamesContent
	{
		get
		{ 
			//stop waiting after the request timeout
			if(s_is_waiting_for_more_games_content &&
				Time.time - s_more_games_content_request_timestamp > MORE_GAMES_CONTENT_REQUEST_TIMEOUT)
			{
				s_is_waiting_for_more_games_content = false;
			}
			return s_is_waiting_for_more_games_content; 
		}
		private set { s_is_waiting_for_more_games_content = value; }
	}
	
	[System.Diagnostics.Conditional ("UNITY_EDITOR")]
	private void validity_checks()
	{
		if(m_banner_collider == null)
		{
			DebugManager.log(LogLevel.Warning, "Banner collider not hooked up!", this);
		}
		
		if(m_banner == null)
		{
			DebugManager.log(LogLevel.Warning, "Banner parent object not hooked up!", this);
		}
		
		if(m_ads_removed_banner_ngui_visibility_binding == null)
		{
			DebugManager.log(LogLevel.Warning, "m_ads_removed_banner_ngui_visibility_binding not hooked up!", this);
		}
	}
	
	void Awake()
	{
		StateScript.s_ad_system_script = this;
		
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
		SessionManager.OnApplicationQuitEvent += on_application_quit_listener;
		Menus.on_before_screen_change_event += on_before_screen_change_listener;
		ChartBoostAndroid.init(AppIDs.ChartboostID, AppIDs.ChartboostSignature);
        ChartBoostAndroid.onStart();
		ChartBoostAndroidManager.didFinishInterstitialEvent += chartboost_did_dismiss_interstitital_listener;
		ChartBoostAndroidManager.didFailToLoadInterstitialEvent += chartboost_error_handler_listener;
		
		PlayHavenManager playhaven_manager_ref = PlayHavenManager.instance;
		if(playhaven_manager_ref && is_play_haven_supported())
		{
			playhaven_manager_ref.OnDismissContent += playhaven_dismissed_content_listener;
			playhaven_manager_ref.OnSuccessCancelRequest += playhaven_canceled_content_listener;
			playhaven_manager_ref.OnErrorContentRequest += playhaven_error_handler_listener;
			playhaven_manager_ref.OnWillDisplayContent += playhaven_will_display_content_listener;
			Menus.on_before_screen_change_event += on_before_screen_change_event_playhaven_listener;
		}
		
		NetworkStateManager.OnConnectedEvent += on_connection_changed_listener;
		//initialize state based on whether connected or not
		on_connection_changed_listener(NetworkStateManager.isConnected);
		
		InputManager.OnTouchResultEvent += on_touched_event_listener;

		EtceteraAndroidManager.askForReviewDontAskAgainEvent += clicked_rate_us_button_success_listener;
		EtceteraAndroidManager.askForReviewRemindMeLaterEvent += clicked_rate_us_button_listener;
		EtceteraAndroidManager.askForReviewWillOpenMarketEvent += clicked_rate_us_button_success_listener;
		// The default is true, so a player is asked until they choose "don't ask again" or open
		// the store.
		m_should_ask_for_review = Convert.ToBoolean(PlayerPrefs.GetInt(SHOULD_ASK_FOR_REVIEW_SAVE_KEY, Convert.ToInt32(true)));

		m_playhaven_placement_id = CoinDozerAppIDs.PlayHavenInterstitialContentID01;
		//to allow immediate playing of the first interstitial
		m_time_of_last_interstitial = -m_global_interstitial_cooldown_in_seconds;
	}

	public void init(Machine machine, Spawner spawner)
	{
		m_machine = machine;
		m_spawner = spawner;
	}
	
	/// <summary>
	/// The device ID is compared against a fixed block list, so a listed ID disables PlayHaven even
	/// on a supported platform.
	/// </summary>
	public static bool is_play_haven_supported()
	{
		//check for invalid ids
		string android_device_id = SystemInfoHelper.get_android_id();
		foreach(string device_id in INVALID_PLAYHAVEN_IDS)
		{
			if(device_id.Equals(android_device_id))
			{
				return false;
			}
		}
		
		//for now, assume playhaven is available on all supported platforms
		return !Platforms.IsAmazon && (Platforms.platform == Platform.iPhone || Platforms.platform == Platform.Android || Platforms.platform == Platform.Kindle);
	}
	
	/// <summary>
	/// Called when the remove ads package has been purchased.
	/// </summary>
	public void on_remove_ads_purchased()
	{
		//activate ad space filler
		if(m_internal_banners_initialized)
		{
			// Requires internal_banner_setup to have run first. Before that the index lookup has
			// no entries.
			BannerIndex = get_internal_ad_index_from_type(InternalAdType.AdsRemoved);
			refresh_ad_space_filler(Menus.CurrentScreen);
		}
		
		//destroy the external banner
		AdMobScript.destroy_banner();
	}
	
	public void internal_banner_setup(GameObject[] internal_banners)
	{
		init_list_of_internal_ads(internal_banners);
		
		// The dictionary is filled before this empty check, so even with no banners the
		// ads-removed entry exists at index 0.
		m_internal_banner_count = internal_banners.Length;
		if(m_internal_banner_count <= 0)
		{
			DebugManager.log(LogLevel.Warning, "No internal banners!", this);
			return;
		}
		
		//start with ads removed in case we bought it
		if(IAPOfferActionRemoveAds.HasPurchased)
		{
			BannerIndex = get_internal_ad_index_from_type(InternalAdType.AdsRemoved);
			refresh_ad_space_filler(Menus.CurrentScreen);
			return;
		}
		if(!should_show_internal_banner_ads())
		{
			set_internal_ad_active(false);
		}
		else
		{
			BannerIndex = UnityEngine.Random.Range(0, m_internal_banner_count);
			StartCoroutine(next_ad_coroutine());
		}
	}
	
	public void set_internal_ad_active(bool active)
	{
		if(m_banner != null)
		{
			m_banner.SetActive(active);
		}
		
		if(m_banner_collider != null)
		{
			m_banner_collider.SetActive(active);
		}
	}
	
	/// <summary>
	/// Goes to the next ad every so many seconds
	/// </summary>
	/// <returns>
	/// The ad coroutine.
	/// </returns>
	private IEnumerator next_ad_coroutine()
	{
		// The condition is evaluated once at start. If it fails, the coroutine ends and rotation
		// does not restart on its own.
		if(should_show_internal_banner_ads() && !IAPOfferActionRemoveAds.HasPurchased)
		{
			while(true)
			{
				yield return new WaitForSeconds(m_internal_banner_cycle_time.Value);
				//stop next ad rotations if we bought that package
				if(IAPOfferActionRemoveAds.HasPurchased)
				{
					yield break;
				}
				goto_next_internal_ad();
			}
		}
	}
	
	/// <summary>
	/// Goes to the next internal ad
	/// </summary>
	public void goto_next_internal_ad()
	{
		//check to make sure we should be showing ads
		if(should_show_internal_banner_ads() && !IAPOfferActionRemoveAds.HasPurchased)
		{
			// Rotation wraps within 0..count-1, so it never reaches the ads-removed index at
			// count.
			BannerIndex = (BannerIndex + 1) % m_internal_banner_count;
		}
	}
	
	/// <summary>
	/// Hides the ads.
	/// </summary>
	private void hide_ads()
	{
		AdMobScript.set_banner_visible(false);
		set_internal_ad_active(false);
	}

	/// <summary>
	/// Shows the ads.
	/// </summary>
	public void show_ads()
	{
		// AdMob wins only when allowed, loaded and online. Otherwise internal banners are shown,
		// and if neither is allowed, visibility is left as it was.
		if(should_show_external_banner_ads() && AdMobScript.is_banner_ad_received() && NetworkStateManager.isConnected)
		{
			set_internal_ad_active(false);
			AdMobScript.set_banner_visible(true);
		}
		else if(should_show_internal_banner_ads())
		{
			set_internal_ad_active(true);
			AdMobScript.set_banner_visible(false);
		}
	}

	/// <summary>
	/// Should we be showing "d-frag" ads?
	/// </summary>
	/// <returns></returns>
	public static bool should_show_internal_banner_ads()
	{
		return should_show_internal_banner_ads(Menus.CurrentScreen);
	}
	
	public static bool should_show_internal_banner_ads(ScreenType current_screen)
	{
		//pro version
		if(CoinDozerPlatforms.IsPro)
		{
			return false;
		}
		
		// With ads removed, the puzzle screen still shows the internal banner area.
		// refresh_ad_space_filler relies on this to show the ads-removed filler there.
		if(IAPOfferActionRemoveAds.HasPurchased && current_screen != ScreenType.Puzzle)
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Should we be showing "external" ads e.i. AdMob ads?
	/// </summary>
	/// <returns><c>true</c>, if should show external banner ads was shoulded, <c>false</c> otherwise.</returns>
	public static bool should_show_external_banner_ads()
	{
		//pro version
		if(CoinDozerPlatforms.IsPro)
		{
			return false;
		}
		
		if(StateScript.get_spending_quota_complete() || IAPOfferActionRemoveAds.HasPurchased)
		{
			return false;
		}

		return true;
	}

	private static bool should_show_interstitials()
	{
		//if the user has bought removed ads, dont show interstitial
		if(IAPOfferActionRemoveAds.HasPurchased)
		{
			return false;
		}

		if(CoinDozerPlatforms.IsPro)
		{
			if(Platforms.platform == Platform.Android)
			{
				return false;
			}
			//additional date restrictions for Apple store
			if(Platforms.platform == Platform.iPhone)
			{
				DateTime install_date = TimeUtility.get_date_from_key("install_time", DateTime.Now);
				// Install date must fall in the fixed year, a month from 3 to 4, and a day from 14
				// to 30. Each part is checked on its own, so for example March 1 fails and April
				// 20 passes.
				return MathHelper.within_inclusive(install_date.Year, SHOW_ADS_START_YEAR, SHOW_ADS_START_YEAR) && MathHelper.within_inclusive(install_date.Month, SHOW_ADS_START_MONTH, SHOW_ADS_END_MONTH) && MathHelper.within_inclusive(install_date.Day, SHOW_ADS_START_DAY, SHOW_ADS_END_DAY);
			}
		}

		return true;
	}
	
	private static void set_more_games_content_request_status(bool content_request_pending)
	{
		IsWaitingForMoreGamesContent = content_request_pending;
		
		if(content_request_pending)
		{
			s_more_games_content_request_timestamp = Time.time;
		}
	}
	
	private void playhaven_canceled_content_listener(int request_id)
	{
		// A cancel is handled as a dismissal with the default DismissType, so it also restarts the
		// global cooldown and resumes play.
		playhaven_dismissed_content_listener(request_id, default(DismissType));
	}

	private void playhaven_dismissed_content_listener(int request_id, DismissType dismiss_type)
	{
		if(Menus.IsCurrentlyQuitting)
		{
			// No return follows Quit, so cleanup still runs in the same frame.
			Application.Quit();
		}

		//update the time of our most recent interstitial
		m_time_of_last_interstitial = Time.time;
		on_after_pause_event();
	}

	private void playhaven_error_handler_listener(int request_id, PlayHaven.Error playhaven_error)
	{
		if(Menus.IsCurrentlyQuitting)
		{
			Application.Quit();
			return;
		}

		// This resumes the game first because the failed request may have paused it through
		// on_before_pause_event. on_after_pause_event does nothing if no pause is in effect.
		on_after_pause_event();

		// Fallback is one hop in each direction. Each provider's failure starts a 20-second flag.
		// The other provider is only tried while its own flag is clear, which stops Chartboost and
		// PlayHaven from retrying each other in a loop.
		if(s_use_interstitial_failure_fallback)
		{
			StartCoroutine(playhaven_interstitial_failure_waiter_coroutine());

			//if chartboost already failed, then abort
			if(!m_chartboost_failed_and_waiting)
			{
				// The fallback request goes through the full show path, including the global
				// cooldown. That path no longer sees an active interstitial, because
				// on_after_pause_event has already cleared it.
				show_chartboost_interstitial(true, true);
			}
		}

		DebugManager.log(LogLevel.Error, "playhaven_error_handler: " + playhaven_error.description + ", request_id: " + request_id, this);
	}

	private void playhaven_will_display_content_listener(int request_id)
	{
		on_before_pause_event();
	}
	
	private void chartboost_did_dismiss_interstitital_listener(string param)
	{
		if(on_interstitial_clicked_event != null && param == CHARTBOOST_USER_CLICKED_AD_EVENT_RETURN_VALUE)
		{
			on_interstitial_clicked_event(InterstitialProvider.Chartboost);
		}
		
		if(Menus.IsCurrentlyQuitting)
		{
			Application.Quit();
		}

		m_time_of_last_interstitial = Time.time;
		on_after_pause_event();
	}
	
	private void chartboost_error_handler_listener(string location)
	{
		if(Menus.IsCurrentlyQuitting)
		{
			Application.Quit();
			return;
		}
		
		on_after_pause_event();
		
		if(s_use_interstitial_failure_fallback)
		{
			StartCoroutine(chartboost_interstitial_failure_waiter_coroutine());

			//if playhaven already failed, then abort
			if(!m_playhaven_failed_and_waiting)
			{
				show_playhaven_interstitial(m_playhaven_placement_id, true, true);
			}
		}
		
		DebugManager.log(LogLevel.Error, "chartboost_error_handler(): interstitial location = " + location, this);
	}
	
	private IEnumerator chartboost_interstitial_failure_waiter_coroutine()
	{
		// A second failure inside the window does not extend it. The flag clears 20 seconds after
		// the first failure.
		if(m_chartboost_failed_and_waiting)
		{
			yield break;
		}
		
		m_chartboost_failed_and_waiting = true;
		yield return new WaitForSeconds(INTERSTITIAL_FAILURE_TIMEOUT);
		m_chartboost_failed_and_waiting = false;
	}
	
	private IEnumerator playhaven_interstitial_failure_waiter_coroutine()
	{
		if(m_playhaven_failed_and_waiting)
		{
			yield break;
		}
		
		m_playhaven_failed_and_waiting = true;
		yield return new WaitForSeconds(INTERSTITIAL_FAILURE_TIMEOUT);
		m_playhaven_failed_and_waiting = false;
	}
	
	private InterstitialProvider get_random_interstitial_provider_to_use()
	{
		for(int i = 0; i < m_interstitial_provider_weights_per_distribution.Length; i++)
		{
			if(Config.does_distribution_contain_bits(m_interstitial_provider_weights_per_distribution[i].Distribution))
			{
				InterstitialProviderWeightData[] current_interstitial_weights = m_interstitial_provider_weights_per_distribution[i].InterstitialProviderWeights;
				int total_weight = 0;
				for(int j = 0; j < current_interstitial_weights.Length; j++)
				{
					total_weight += current_interstitial_weights[j].Weight;
				}
				// Returning Invalid makes show_interstitial fall through to neither provider,
				// unless PlayHaven is unsupported, in which case Chartboost is still shown.
				if(total_weight <= 0)
				{
					//invalid values
					return InterstitialProvider.Invalid;
				}
				
				// Random.Range with int bounds excludes the upper bound, so random_weight is in
				// [0, total_weight). Example: weights 30 and 70 give 0..99. Values 0..29 pick the
				// first provider and 30..99 pick the second.
				int random_weight = UnityEngine.Random.Range(0, total_weight);
				
				//goes through the list of weights and picks randomly amongst them according to their weights
				for(int j = 0; j < current_interstitial_weights.Length; j++)
				{
					// Subtracting each weight in order and stopping below zero picks entry j with
					// probability Weight/total_weight. Zero-weight entries are never picked.
					// Negative weights skew the draw.
					random_weight -= current_interstitial_weights[j].Weight;
					if(random_weight < 0)
					{
						return current_interstitial_weights[j].Provider;
					}
				}
				
				// Only the first distribution entry that matches is used, so the array order
				// decides priority when several entries match.
				break;
			}
		}
		
		return InterstitialProvider.Invalid;
	}
	
	public void show_interstitial(string placement_id, bool use_fallback)
	{
		if(string.IsNullOrEmpty(placement_id))
		{
			DebugManager.log(LogLevel.Warning, Utility.get_qualified_function_name(0) + ": placement_id can not be null or empty!", this);
			return;
		}
		//placement to use for playhaven
		m_playhaven_placement_id = placement_id;
		
		InterstitialProvider provider_to_use = InterstitialProvider.Invalid;
		//always use playhaven when spending quota has been crossed
		if(StateScript.get_spending_quota_complete())
		{
			provider_to_use = InterstitialProvider.Playhaven;
		}
		else
		{
			provider_to_use = get_random_interstitial_provider_to_use();
		}

		// Chartboost is used whenever PlayHaven is unsupported, even if the weighted draw picked
		// PlayHaven or returned Invalid.
		if(provider_to_use == InterstitialProvider.Chartboost || !is_play_haven_supported())
		{
			show_chartboost_interstitial(use_fallback);
		}
		else if(provider_to_use == InterstitialProvider.Playhaven)
		{
			show_playhaven_interstitial(placement_id, use_fallback);
		}
	}

	private void show_chartboost_interstitial(bool use_fallback = true, bool use_global_cooldown = true)
	{
		if(Application.isEditor)
		{
			return;
		}

		if(Platforms.platform != Platform.iPhone && Platforms.platform != Platform.Android && Platforms.platform != Platform.Kindle)
		{
			return;
		}
		
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		
		if(IsInterstitialActive)
		{
			DebugManager.log(LogLevel.Info, "AdSystem: ignoring request to show chartboost interstitial because an interstitial is already showing", this);
			return;
		}
		
		if(use_global_cooldown && Time.time - m_time_of_last_interstitial < m_global_interstitial_cooldown_in_seconds)
		{
			return;
		}
		
		if(!should_show_interstitials())
		{
			return;
		}
		
		on_before_pause_event();
		
		// The fallback flag is static and set per request. The last request decides whether the
		// error handlers try the other provider.
		s_use_interstitial_failure_fallback = use_fallback;
		
		//we want to show quota based on cross promo
		show_chartboost_interstitial_internal();
	}
	
	private void show_chartboost_interstitial_internal()
	{
		string location = null;
		if(StateScript.get_spending_quota_complete())
		{
			location = CHARTBOOST_CROSS_PROMO_PLACEMENT_ID;
		}
		DebugManager.log(LogLevel.Info, "Showing Chartboost interstitial. Location = " + (location ?? "<null>"), this);
		ChartBoostAndroid.showInterstitial(location);
	}

	///<summary>Shows interstitial scaling up from spending quota passed or not.
	///@param: placement_id -> content_id of the content record created in the playhaven platform. In the format Gamename-AppPlatform-ContentName (e.g. CoinDozer-Android-GameLaunchA)</summary>
	public void show_playhaven_interstitial(string placement_id, bool use_fallback = true, bool use_global_cooldown = true)
	{
		if(!should_show_interstitials())
		{
			return;
		}
		
		if(use_global_cooldown && Time.time - m_time_of_last_interstitial < m_global_interstitial_cooldown_in_seconds)
		{
			return;
		}
		
		if(IsInterstitialActive)
		{
			DebugManager.log(LogLevel.Info, "AdSystem: ignoring request to show playhaven interstitial because an interstitial is already showing", null);
			return;
		}

		show_quota_adjusted_playhaven_content(placement_id, use_fallback);
	}
	
	///<summary>Shows cross promo and the given placement. You should use this for low priority cross promoting.</summary>
	private void show_quota_adjusted_playhaven_content(string placement_id, bool use_fallback)
	{
		s_use_interstitial_failure_fallback = use_fallback;
		
		//we want to show quota based on cross promo
		if(StateScript.get_spending_quota_complete())
		{
			// Example: a placement "X" becomes "X_cp" after the spending quota is met.
			placement_id += PLAYHAVEN_CROSS_PROMO_PLACEMENT_ID_SUFFIX;
		}
		show_playhaven_content(placement_id);
	}
	
	///<summary>Shows the content right away, no matter what.</summary>
	private static void show_playhaven_content(string placement_id)
	{
		if(Application.isEditor)
		{
			return;
		}

		if (!is_play_haven_supported())
		{
			return;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		
		show_playhaven_content_internal(placement_id);
	}
	
	private static void show_playhaven_content_internal(string placement_id)
	{
		if((PlayHavenManager.instance) != null)
		{
			// The waiting flag is also set for ordinary interstitials, so a more-games request is
			// refused while any PlayHaven content request is pending.
			set_more_games_content_request_status(true);
			PlayHavenManager.instance.ContentRequest(placement_id);
		}
	}

	/// <summary>
	/// The pause must be balanced by on_after_pause_event. m_is_during_pause makes repeated calls
	/// idempotent, so nested show requests do not pause twice. m_machine and m_spawner must have
	/// been set by init before any ad is shown.
	/// </summary>
	public void on_before_pause_event()
	{
		if(m_is_during_pause)
		{
			return;
		}
		
		m_is_during_pause = true;
		
		//pause the game
		m_machine.pause(true);

		//pause the shake system
		m_spawner.disable_shake_system();

		//set interstitial active flag
		IsInterstitialActive = true;

		//if were not resuming from a "pause state", then we dont want to start a new session
		SessionManager.start_new_session_on_resume = false;
		
		//hide
		hide_ads();
		// Set on every pause, including the rate-us dialog. It blocks out-of-coins interstitials
		// until the next new session resets it.
		m_android_interstitial_was_shown = true;
		
		set_idle_interstitial_counter_active(false);
	}

	/// <summary>
	/// This runs on dismissal, cancel, error, rate-us answers and non-new-session resumes. The
	/// early return keeps unrelated callbacks from resuming a game that was never paused here.
	/// </summary>
	public void on_after_pause_event()
	{
		if(!m_is_during_pause)
		{
			return;
		}
		
		m_is_during_pause = false;
		m_spawner.enable_shake_system();
		
		// This clears the more-games waiting flag together with the interstitial flag, so a
		// finished or failed PlayHaven request allows a new more-games request at once.
		set_more_games_content_request_status(false);
		
		//set that we are no longer in an interstitial state
		IsInterstitialActive = false;
		IsWaitingForMoreGamesContent = false;
		
		//show ads
		show_ads();
		
		SessionManager.start_new_session_on_resume = true;
		
		//quit the pause
		m_machine.pause(false);
		
		//start the idle counter again
		set_idle_interstitial_counter_active(true);
	}

	private void on_application_resume_listener(bool start_new_session)
	{
		if(start_new_session)
		{
			//show ads
			show_ads();
			
			//reset whether we returned from having shown an interstitial in this session
			m_android_interstitial_was_shown = false;
			
			//show welcome interstitial if its a new session
			show_new_session_interstitial();
			
			if(is_play_haven_supported())
			{
				//open the notification
				PlayHavenManager.instance.OpenNotification();
			}
		}
		else
		{
			//If we are in mini-pause, then simply resume the game
			if(m_is_during_pause)
			{
				on_after_pause_event();
			}

			//we want to show "our ads" no matter what
			show_ads();
		}
	}
	
	public void setup_interstitial_on_back_button_press(string placement_id)
	{
		//placement to use for playhaven
		m_playhaven_placement_id = placement_id;
		m_show_interstitial_on_back_button_press = true;
	}
	
	public static bool is_application_installed_on_device(InternalAdType app_type)
	{
		string app_external_id = URLData.get_app_external_url(app_type);
		return GCUtilityToolsAndroid.is_application_installed(app_external_id);
	}

	public static void open_internal_application_link(InternalAdType app_type)
	{
		if(is_application_installed_on_device(app_type))
		{
			string app_external_id = URLData.get_app_external_url(app_type);
			GCUtilityToolsAndroid.launch_installed_application(app_external_id);
		}
		else
		{
			return;
		}
	}
	
	public static void open_external_application_link(InternalAdType app_type)
	{
		string app_external_url = URLData.get_app_external_url(app_type);
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			StatusMessage.show_message("Internet Connection Required", 3, false, false);
			return;
		}
		if(!string.IsNullOrEmpty(app_external_url))
		{
			//dont start new session when user taps on add
			SessionManager.start_new_session_on_resume = false;
			//open either Google Play or Amazon Appstore depending on platform
			GCUtilityToolsAndroid.open_market_url(app_external_url, Platforms.IsAmazon);
		}
		else
		{
			DebugManager.log(LogLevel.Warning, "URL address was empty!", null);
		}
	}

	///<summary>Called immediately after the internal ad banner is pressed.</summary>
	public static void internal_banner_button_hit(InternalAdType app_type)
	{
		if(on_internal_ad_tapped_event != null)
		{
			on_internal_ad_tapped_event(app_type);
		}

		//if app is installed on user's device, then open the app
		if(is_application_installed_on_device(app_type))
		{
			open_internal_application_link(app_type);
		}
		else//if its not,  then lead the user to the Android Market
		{
			open_external_application_link(app_type);
		}
	}
	
	public void show_rate_us_dialog()
	{
		if(!m_should_ask_for_review)
		{
			return;
		}
		
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		
		on_before_pause_event();
		
		show_ask_for_review_dialog(m_rate_us_dialog_title, m_rate_us_dialog_question);
	}
	
	private void show_ask_for_review_dialog(string title, string dialog_text)
	{
		EtceteraAndroid.askForReviewNow(title, dialog_text, Platforms.IsAmazon);
	}
	
	/// <summary>
	/// "Remind me later" only resumes play. The prompt can be shown again, since the saved flag
	/// stays true.
	/// </summary>
	private void clicked_rate_us_button_listener()
	{
		on_after_pause_event();
	}

	private void clicked_rate_us_button_success_listener()
	{
		m_should_ask_for_review = false;
		PlayerPrefs.SetInt(SHOULD_ASK_FOR_REVIEW_SAVE_KEY, Convert.ToInt32(m_should_ask_for_review));

		clicked_rate_us_button_listener();
	}

	public void show_idle_interstitial_debug()
	{
		if(Debug.isDebugBuild)
		{
			show_interstitial(CoinDozerAppIDs.PlayHavenInterstitialContentID02, true);
		}
	}
	
	public static void show_more_games(MoreGamesPlacement placement_id)
	{
		//make sure we are connected to the internet
		// if android, if we are connected the the interet the following function will always be false
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			StatusMessage.show_message("Internet Connection Required", 3, false, false);
			return;
		}
		//dont pause the game again if we are showing an interstitial
		if(IsInterstitialActive)
		{
			DebugManager.log(LogLevel.Info, "AdSystem: ignoring request to show playhave more_games interstitial because an interstitial is already showing", null);
			return;
		}
		if(!is_play_haven_supported())
		{
			StatusMessage.show_message("This feature is not supported.", 3, false, false);
			return;
		}
		//don't make another web request if we're still waiting on one 
		if(IsWaitingForMoreGamesContent)
		{
			return;
		}

		string content_id = string.Empty;
		switch(placement_id)
		{
			case MoreGamesPlacement.Main:
				content_id = CoinDozerAppIDs.PlayHavenMoreGamesContentID01;
				// Only the Main placement gets the cross-promo suffix, and only in the pro build.
				if(CoinDozerPlatforms.IsPro)
                {
                    content_id += PLAYHAVEN_CROSS_PROMO_PLACEMENT_ID_SUFFIX;
                }
			break;
			case MoreGamesPlacement.Menu:
				content_id = CoinDozerAppIDs.PlayHavenMoreGamesContentID02;
			break;
			case MoreGamesPlacement.Exit:
				content_id = CoinDozerAppIDs.PlayHavenMoreGamesContentID03;
			break;
			default:
				DebugManager.log(LogLevel.Warning, "AdSystem: No content_id for " + placement_id.ToString(), null);
				return;
		}
		
		//cross promos should not fall back
		s_use_interstitial_failure_fallback = false;
		show_playhaven_content(content_id);
	}
	
	public void show_quit_game_interstitial()
	{
		bool did_buy_removed_ads = IAPOfferActionRemoveAds.HasPurchased;
		
		//skip the actual interstitial part if we bought the "remove ads" package
		if(did_buy_removed_ads)
		{
			Application.Quit();
			return;
		}
		
		if(is_play_haven_supported())
		{
			// Quit interstitials skip the global cooldown and do not fall back.
			show_playhaven_interstitial(CoinDozerAppIDs.PlayHavenQuitInterstitialContentID, false, false);
		}
		else
		{
			show_chartboost_interstitial(false, false);
		}
	}

	public void out_of_coins_interstitial_android()
	{
		StartCoroutine(out_of_coins_interstitial_android_coroutine());
	}

	private IEnumerator out_of_coins_interstitial_android_coroutine()
	{
		//skip if it's a new player
		if(StateScript.IsNewPlayer)
		{
			yield break;
		}
		
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			yield break;
		}
		
		if(!should_show_interstitials())
		{
			yield break;
		}

		if(m_android_interstitial_was_shown)
		{
			yield break;
		}

		//dont show interstitial if we bought premium content
		if(IAPManager.Instance.MadePurchaseEver)
		{
			yield break;
		}
		
		//here to check for cool down period
		DateTime date_of_last_popup = TimeUtility.get_date_from_key(OUT_OF_COINS_INTERSTITIAL_DATETIME_KEY, DateTime.MinValue);
		//get the time difference
		TimeSpan time_difference = DateTime.Now - date_of_last_popup;
		
		//it has not finished the cool down
		if(time_difference.TotalHours < OUT_OF_COINS_INTERSTITIAL_ANDROID_COOLDOWN_IN_HOURS)
		{
			yield break;
		}
		// Every out-of-coins call that passes the checks above bumps this count before waiting.
		// After the wait, only the last one still running sees a count of 1 and shows an ad.
		// Example: three calls within 10 seconds give counts 3, 2 and 1 after the wait, so only
		// the third proceeds.
		m_no_coins_coroutine_population++;
		yield return new WaitForSeconds(OUT_OF_COINS_INTERSTITIAL_ANDROID_WAIT_PERIOD_IN_SECONDS);
		
		// Every exit path after the increment must decrement, or the count stays high and blocks
		// all later out-of-coins interstitials.
		if(m_no_coins_coroutine_population > 1)
		{
			m_no_coins_coroutine_population--;
			yield break;
		}
		
		if(Menus.CurrentScreen == ScreenType.CoinShop || Menus.CurrentScreen == ScreenType.Prize)
		{
			m_no_coins_coroutine_population--;
			yield break;
		}
		
		if(PlayerResourceManager.Instance.get_amount(PlayerResourceType.PrimaryCurrency) > 0)
		{
			m_no_coins_coroutine_population--;
			yield break;
		}

		// The cooldown date is saved before the show request, so the 11-hour cooldown starts even
		// if no provider ends up displaying anything.
		TimeUtility.save_date_with_key(OUT_OF_COINS_INTERSTITIAL_DATETIME_KEY, DateTime.Now);
		show_interstitial(CoinDozerAppIDs.PlayHavenInterstitialContentID02, true);
		
		m_no_coins_coroutine_population--;
	}

	private void on_before_screen_change_event_playhaven_listener(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
	{
		//user entered the menu screen
		if(screen_after_change == ScreenType.Menu)
		{
			// Entering the menu uses the default use_global_cooldown of true, so this is dropped
			// within 120 seconds of the last interstitial.
			show_playhaven_interstitial(CoinDozerAppIDs.PlayHavenEntersMenu, false);
		}
		else
		{
			//if user entered the shop screen, and made no purchase, show the second interstitial
			if(screen_before_change == ScreenType.CoinShop && !IAPManager.Instance.MadePurchaseThisSession)
			{
				show_playhaven_interstitial(CoinDozerAppIDs.PlayHavenExitsShopWithoutPurchase, false);
			}
		}
	}

	private void on_before_screen_change_listener(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
	{
		refresh_ad_space_filler(screen_after_change);
		
		//show interstitial if wheel has closed
		if(screen_before_change == ScreenType.Prize || screen_before_change == ScreenType.Puzzle)
		{
			// This fires only when going from the prize or puzzle screen to Main. The flag is
			// cleared first so the request is made once.
			if(screen_after_change == ScreenType.Main && m_show_interstitial_on_back_button_press)
			{
				m_show_interstitial_on_back_button_press = false;
				show_interstitial(m_playhaven_placement_id, true);
			}
		}
	}
	
	private void refresh_ad_space_filler(ScreenType current_screen)
	{
		//activate ad space filler
		if(IAPOfferActionRemoveAds.HasPurchased && m_internal_banners_initialized)
		{
			set_internal_ad_active(should_show_internal_banner_ads(current_screen));
		}
	}

	/// <summary>
	/// Banner i maps to index i. The ads-removed filler always takes the index equal to the array
	/// length, one past the last banner. This keeps get_internal_ad_index_from_type(AdsRemoved)
	/// from returning -1, once this has run.
	/// </summary>
	private void init_list_of_internal_ads(GameObject[] internal_banners)
	{
		m_internal_ads.Clear();
		int length = internal_banners.Length;
		for(int i = 0; i < length; i++)
		{
			GameObject banner_object = internal_banners[i];
			AdBanner ad_banner = banner_object.GetComponent<AdBanner>();
			if(ad_banner == null)
			{
				DebugManager.log(LogLevel.Error, "GetComponent() failed: AdBanner", banner_object);
				// A skipped banner leaves a gap in the keys, but m_internal_banner_count still
				// counts it. Rotation can land on that index, and get_internal_ad_name_from_index
				// then returns an empty name.
				continue;
			}
			NguiVisibilityBinding ngui_binder = banner_object.GetComponent<NguiVisibilityBinding>();
			if(ngui_binder == null)
			{
				DebugManager.log(LogLevel.Error, "GetComponent() failed: NguiVisibilityBinding", banner_object);
				continue;
			}
			ngui_binder.Reference = i;
			ngui_binder.UpdateBinding();
			m_internal_ads.Add(i, ad_banner.get_internal_ad_type());
		}
		//our last hard coded type of ad is the ads removed banner
		m_ads_removed_banner_ngui_visibility_binding.Reference = length;
		m_ads_removed_banner_ngui_visibility_binding.UpdateBinding();
		m_internal_ads.Add(length, InternalAdType.AdsRemoved);
		
		m_internal_banners_initialized = true;
	}

	private string get_internal_ad_name_from_index(int index)
	{
		if(m_internal_ads.ContainsKey(index))
		{
			return m_internal_ads[index].ToString();
		}
		return string.Empty;
	}

	private int get_internal_ad_index_from_type(InternalAdType type)
	{
		foreach(int index in m_internal_ads.Keys)
		{
			if(m_internal_ads[index] == type)
			{
				return index;
			}
		}
		return -1;
	}


	/// <summary>
	/// Shows the new session interstitial. Only if conditions match.
	/// </summary>
	public void show_new_session_interstitial()
	{
		//check if a day has passed since the install time to show the interstitial
		DateTime install_date = TimeUtility.get_date_from_key("install_time", DateTime.Now);
		if(DateTime.Now.Subtract(install_date) < MIN_TIME_AFTER_INSTALL_TO_ENABLE_NEW_SESSION_INTERSTITIALS)
		{
			return;
		}

		//check if a certain amount of TimeinSeconds have passed since updateTime
		DateTime update_date = TimeUtility.get_date_from_key("Game::UpdateTime", install_date);
		// If there is no update record, the install date is used, which repeats the install check
		// with <= instead of <.
		if(DateTime.Now.Subtract(update_date) <= MIN_TIME_AFTER_UPDATE_TO_ENABLE_NEW_SESSION_INTERSTITIALS)
		{
			return;
		}
		//check the last time we showed this interstitial
		DateTime last_interstitial_date = TimeUtility.get_date_from_key("AdSystem::NewSessionInterstitialTime", DateTime.Now.Subtract(NEW_SESSION_INTERSTITIAL_COOLDOWN));
		//check if at least 12 hours have passed
		if(DateTime.Now.Subtract(last_interstitial_date) <= NEW_SESSION_INTERSTITIAL_COOLDOWN)
		{
			return;
		}
		
		//show welcome interstitial ad
		//save the time we showed this interstitial
		TimeUtility.save_date_with_key("AdSystem::NewSessionInterstitialTime", DateTime.Now);

		if(!is_play_haven_supported())
		{
			show_chartboost_interstitial();
			return;
		}
		
		//force users somewhere after quota
		if(!StateScript.get_spending_quota_complete() && UnityHelper.get_random_chance_from_percentage(NEW_SESSION_CHARTBOOST_INTERSTITIAL_PERCENTAGE))
		{
			show_chartboost_interstitial();
		}
		else
		{
			if(ABVariables.get_bool("AdSystem.WelcomeInterstitialA", true))
			{
				show_playhaven_interstitial(CoinDozerAppIDs.PlayHavenGameLaunchA, false);
			}
			else
			{
				show_playhaven_interstitial(CoinDozerAppIDs.PlayHavenGameLaunchB, false);
			}
		}
	}

	private void on_connection_changed_listener(bool connected)
	{
		//to take care of the case where we are on Internal ads
		if(!connected && should_show_internal_banner_ads())
		{
			set_internal_ad_active(true);
		}
	}

	void Update()
	{
		if(s_idle_interstitial_enabled)
		{
			m_idle_interstitial_counter += Time.deltaTime;
			// This counts real frame time and is reset by any touch. It is disabled during a
			// pause, so 90 seconds without input while playing requests an interstitial.
			if(m_idle_interstitial_counter >= IDLE_INTERSTITIAL_TIME)
			{
				m_idle_interstitial_counter = 0.0f;
				show_interstitial(CoinDozerAppIDs.PlayHavenInterstitialContentID02, true);
			}
		}
	}

	public static void set_idle_interstitial_counter_active(bool is_active)
	{
		s_idle_interstitial_enabled = is_active;
	}

	private void on_touched_event_listener(List<TouchResult> touch_results)
	{
		//reset the idle interstical idle counter
		m_idle_interstitial_counter = 0.0f;
	}
	
	private void on_application_quit_listener()
	{
		ChartBoostAndroid.onStop();
		ChartBoostAndroid.onDestroy();
	}
	
#region Debug Only
	public void hide_ads_debug()
	{
		if(Debug.isDebugBuild)
		{
			hide_ads();
		}
	}

	public void show_playhaven_content_internal_debug()
	{
		if(Debug.isDebugBuild)
		{
			show_quota_adjusted_playhaven_content(CoinDozerAppIDs.PlayHavenInterstitialContentID01, false);
		}
	}
	
	public void show_chartboost_interstitial_debug()
	{
		if(Debug.isDebugBuild)
		{
			on_before_pause_event();
			s_use_interstitial_failure_fallback = false;
			show_chartboost_interstitial_internal();
		}
	}
#endregion

#region Ad wrappers
	/// <summary>
	/// Listener of a reward that a network granted or refused; the info is handed on by reference.
	/// </summary>
	public delegate void RewardDelegate(ref RewardInfo info);

	/// <summary>
	/// A profile with this ending is one whose player has no ads: no network interstitials and no banners.
	/// </summary>
	private const string NO_ADS_PROFILE_SUFFIX = ".NoAds";
	/// <summary>
	/// A placement with this part in its id takes the game's own interstitials in its waterfall.
	/// </summary>
	private const string INTERNAL_PLACEMENT_POSTFIX = "_internal";
	/// <summary>
	/// A placement with this part in its id takes the ad networks in its waterfall.
	/// </summary>
	private const string EXTERNAL_PLACEMENT_POSTFIX = "_external";
	private const string INTERNAL_PROVIDER = "Internal";
	private const string NO_PROVIDER = "None";
	private const string DEBUG_FAIL_PROVIDER = "DebugForceFail";
	private const int BANNER_REFRESH_FREQUENCY_IN_SEC = 30;
	private const string METRIC_EVENT_NAME = "AdSystem";

	/// <summary>
	/// A network has an incentivized ad loaded for the placement (provider, placement).
	/// </summary>
	public static event Action<string, string> OnIncentivizedLoadedEvent = null;
	/// <summary>
	/// An incentivized request ended with nothing shown (provider, placement).
	/// </summary>
	public static event Action<string, string> OnIncentivizedFailedEvent = null;
	/// <summary>
	/// An incentivized ad covers the game now (provider, placement).
	/// </summary>
	public static event Action<string, string> OnIncentivizedDisplayedEvent = null;
	/// <summary>
	/// The player closed the incentivized ad (provider, placement).
	/// </summary>
	public static event Action<string, string> OnIncentivizedDismissedEvent = null;
	/// <summary>
	/// A network granted the reward of an incentivized ad.
	/// </summary>
	public static event RewardDelegate OnRewardGrantedEvent = null;
	/// <summary>
	/// A network refused the reward of an incentivized ad.
	/// </summary>
	public static event RewardDelegate OnRewardFailedToGrantEvent = null;
	/// <summary>
	/// An interstitial covers the game now (provider, placement).
	/// </summary>
	public static event Action<string, string> OnInterstitialDisplayedEvent = null;
	/// <summary>
	/// The player closed the interstitial (provider, placement).
	/// </summary>
	public static event Action<string, string> OnInterstitialDismissedEvent = null;
	/// <summary>
	/// An interstitial request ended with nothing shown (provider, placement).
	/// </summary>
	public static event Action<string, string> OnInterstitialFailedEvent = null;
	/// <summary>
	/// A banner network has a banner loaded.
	/// </summary>
	public static event Action OnBannerLoadedEvent = null;
	/// <summary>
	/// The player touched a network's banner.
	/// </summary>
	public static event Action OnBannerClickedEvent = null;

	/// <summary>
	/// The player backed out of the interstitial shown on quitting, so the game goes on. The same event as
	/// AdSystemCore.on_interstitial_quit_cancelled_event.
	/// </summary>
	public static event Action OnInterstitialQuitCancelledEvent
	{
		add { Com.DortaNix.Integration.AdSystemCore.on_interstitial_quit_cancelled_event += value; }
		remove { Com.DortaNix.Integration.AdSystemCore.on_interstitial_quit_cancelled_event -= value; }
	}

	/// <summary>
	/// The keys of a request's extra data (e.g. "ProgressionSnapshot") that go with its metric events.
	/// </summary>
	public static MetricParameterKeys generic_metric_parameter_keys = new MetricParameterKeys();

	/// <summary>
	/// The placement of the interstitial shown on quitting; the game sets it with its waterfall postfix.
	/// </summary>
	public static string quit_interstitial_placement = "game_quit";

	private static string s_profile = string.Empty;
	private static bool s_interstitials_enabled = true;
	private static bool s_debug_fail_incentivized = false;
	private static bool s_is_quitting = false;
	/// <summary>
	/// The banner placement enabled by enable_banner; null while banners are off.
	/// </summary>
	private static string s_banner_id = null;
	private static string s_banner_params = null;
	private static bool s_banner_requested_visible = false;
	private static bool s_internal_interstitial_listeners_added = false;

	/// <summary>
	/// The placement whose interstitial waterfall runs now, null when none; the index is the network asked last.
	/// </summary>
	private string m_interstitial_placement = null;
	private int m_interstitial_network_index = -1;
	private string m_incentivized_placement = null;
	private int m_incentivized_network_index = -1;
	private Dictionary<string, string> m_request_extra_data = null;
	/// <summary>
	/// The index of the banner network now in use in the priority cycle, -1 when none.
	/// </summary>
	private int m_banner_network_index = -1;
	private bool m_banner_loaded = false;

	/// <summary>
	/// Debug: incentivized requests fail at once (the editor simulates a failed video instead of a watched one).
	/// </summary>
	public static bool DebugFailIncentivized
	{
		get { return s_debug_fail_incentivized; }
		set { s_debug_fail_incentivized = value; }
	}

	/// <summary>
	/// True while a network's banner is loaded and shown.
	/// </summary>
	public static bool BannerVisible
	{
		get
		{
			AdSystem ad_system = StateScript.s_ad_system_script;
			return s_banner_requested_visible && ad_system != null && ad_system.m_banner_network_index >= 0 && ad_system.m_banner_loaded;
		}
	}

	/// <summary>
	/// The networks may show interstitials and banners: the profile is not a no-ads one.
	/// </summary>
	private static bool AreNetworkAdsAllowed
	{
		get { return !s_profile.EndsWith(NO_ADS_PROFILE_SUFFIX, StringComparison.Ordinal); }
	}

	/// <summary>
	/// Starts every ad network beside the ad system; the networks answer to this object by its name.
	/// </summary>
	public static void initialize()
	{
		AdSystem ad_system = get_instance();
		if(ad_system == null)
		{
			return;
		}

		if(!s_internal_interstitial_listeners_added)
		{
			s_internal_interstitial_listeners_added = true;
			InternalInterstitial.on_show_event += on_internal_interstitial_shown_listener;
			InternalInterstitial.on_dismiss_event += on_internal_interstitial_dismissed_listener;
			InternalInterstitial.on_fail_event += on_internal_interstitial_failed_listener;
		}

		foreach(AdWrapperBase network in ad_system.GetComponents<AdWrapperBase>())
		{
			network.initialize(ad_system.gameObject.name);
		}
	}

	/// <summary>
	/// Sets the ad profile (e.g. "CoinDozer.GooglePlay.NoAds"). The networks' settings for each profile come from
	/// the ad server; a profile ending in ".NoAds" turns network interstitials and banners off.
	/// </summary>
	public static void request_profile(string profile)
	{
		s_profile = profile ?? string.Empty;
		DebugManager.log(LogLevel.Info, "AdSystem: profile " + s_profile, null);

		if(!AreNetworkAdsAllowed)
		{
			AdSystem ad_system = StateScript.s_ad_system_script;
			if(ad_system != null)
			{
				ad_system.stop_banner();
			}
		}
	}

	/// <summary>
	/// Lets interstitials show again after disable_interstitials.
	/// </summary>
	public static void enable_interstitials()
	{
		s_interstitials_enabled = true;
	}

	/// <summary>
	/// Keeps every interstitial request from showing anything until enable_interstitials.
	/// </summary>
	public static void disable_interstitials()
	{
		s_interstitials_enabled = false;
	}

	/// <summary>
	/// True while an interstitial covers the game.
	/// </summary>
	public static bool is_interstitial_active()
	{
		return IsInterstitialActive;
	}

	/// <summary>
	/// Has the networks load an interstitial for the placement ahead of its show.
	/// </summary>
	public static void cache_interstitial(string placement)
	{
		AdSystem ad_system = StateScript.s_ad_system_script;
		if(ad_system == null || string.IsNullOrEmpty(placement) || !AreNetworkAdsAllowed)
		{
			return;
		}

		foreach(IInterstitial network in ad_system.GetComponents<IInterstitial>())
		{
			network.cache(placement, placement);
		}
	}

	/// <summary>
	/// Shows an interstitial for the placement. The placement's postfix names its waterfall: "_internal" the
	/// game's own interstitials first, "_external" then the networks in their order beside the ad system. It ends
	/// in OnInterstitialDisplayedEvent, or OnInterstitialFailedEvent when nothing shows; nothing at all while
	/// interstitials are disabled or an interstitial is up.
	/// </summary>
	public static void show_interstitial(string placement, Dictionary<string, string> extra_data)
	{
		if(!s_interstitials_enabled || IsInterstitialActive || string.IsNullOrEmpty(placement))
		{
			end_quit_request(false);
			return;
		}

		AdSystem ad_system = get_instance();
		if(ad_system == null)
		{
			raise(OnInterstitialFailedEvent, NO_PROVIDER, placement);
			end_quit_request(false);
			return;
		}

		ad_system.m_request_extra_data = extra_data;

		if(placement.Contains(INTERNAL_PLACEMENT_POSTFIX) && InternalInterstitialAdapter.show(placement, get_base_placement(placement)))
		{
			return;
		}

		ad_system.ask_interstitial_networks(placement);
	}

	/// <summary>
	/// The placement's waterfall once the game's own interstitials have shown none: the networks in their order
	/// when the placement takes them, else the request fails.
	/// </summary>
	private void ask_interstitial_networks(string placement)
	{
		if(!placement.Contains(EXTERNAL_PLACEMENT_POSTFIX) || !AreNetworkAdsAllowed)
		{
			raise(OnInterstitialFailedEvent, INTERNAL_PROVIDER, placement);
			end_quit_request(false);
			return;
		}

		m_interstitial_placement = placement;
		m_interstitial_network_index = -1;
		ask_next_interstitial_network(NO_PROVIDER);
	}

	/// <summary>
	/// True when a network has an incentivized ad loaded for the placement.
	/// </summary>
	public static bool has_cached_incentivized(string placement)
	{
		AdSystem ad_system = StateScript.s_ad_system_script;
		if(ad_system == null || placement == null)
		{
			return false;
		}

		foreach(IIncentivized network in ad_system.GetComponents<IIncentivized>())
		{
			if(network.has_cached(placement))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Shows an incentivized ad (rewarded video, offer wall) for the placement, asking the networks in their
	/// order until one shows it. It ends in OnIncentivizedDisplayedEvent, or OnIncentivizedFailedEvent when none
	/// has one; the reward comes only with the network's OnRewardGrantedEvent.
	/// </summary>
	public static void show_incentivized(string placement, Dictionary<string, string> extra_data)
	{
		if(s_debug_fail_incentivized)
		{
			raise(OnIncentivizedFailedEvent, DEBUG_FAIL_PROVIDER, placement);
			return;
		}

		AdSystem ad_system = get_instance();
		if(ad_system == null || string.IsNullOrEmpty(placement))
		{
			raise(OnIncentivizedFailedEvent, NO_PROVIDER, placement);
			return;
		}

		ad_system.m_request_extra_data = extra_data;
		ad_system.m_incentivized_placement = placement;
		ad_system.m_incentivized_network_index = -1;
		ad_system.ask_next_incentivized_network(NO_PROVIDER);
	}

	/// <summary>
	/// Quits the game after the quit interstitial: the game quits once it is closed or could not show. When the
	/// player backs out of it, OnInterstitialQuitCancelledEvent is raised and the game goes on.
	/// </summary>
	public static void quit_game()
	{
		s_is_quitting = true;
		show_interstitial(quit_interstitial_placement, null);
	}

	/// <summary>
	/// Turns banners on for the banner placement: the banner networks beside the ad system are tried in their
	/// order (the priority cycle) until one can create a banner.
	/// </summary>
	public static void enable_banner(string banner_id, string params_in)
	{
		s_banner_id = banner_id;
		s_banner_params = params_in;
		reset_banner_priority_cycle();
	}

	/// <summary>
	/// Starts the banner priority cycle again from its first network.
	/// </summary>
	public static void reset_banner_priority_cycle()
	{
		AdSystem ad_system = StateScript.s_ad_system_script;
		if(ad_system == null || s_banner_id == null || !AreNetworkAdsAllowed)
		{
			return;
		}

		ad_system.stop_banner();
		ad_system.enable_next_banner_network();
	}

	/// <summary>
	/// Shows the banner of the network in use (and any banner that loads later).
	/// </summary>
	public static void show_banner()
	{
		if(!AreNetworkAdsAllowed)
		{
			return;
		}

		s_banner_requested_visible = true;
		IBanner banner = get_current_banner();
		if(banner != null)
		{
			banner.show();
		}
	}

	/// <summary>
	/// Hides the banner without removing it.
	/// </summary>
	public static void hide_banner()
	{
		s_banner_requested_visible = false;
		IBanner banner = get_current_banner();
		if(banner != null)
		{
			banner.hide();
		}
	}

	/// <summary>
	/// Moves the network in use on to its next banner.
	/// </summary>
	public static void next_banner()
	{
		IBanner banner = get_current_banner();
		if(banner != null)
		{
			banner.next();
		}
	}

	private static AdSystem get_instance()
	{
		AdSystem ad_system = StateScript.s_ad_system_script;
		if(ad_system == null)
		{
			DebugManager.log(LogLevel.Warning, "AdSystem: no ad system in the scene", null);
		}
		return ad_system;
	}

	private static IBanner get_current_banner()
	{
		AdSystem ad_system = StateScript.s_ad_system_script;
		if(ad_system == null || ad_system.m_banner_network_index < 0)
		{
			return null;
		}

		AdWrapperBase[] networks = ad_system.GetComponents<AdWrapperBase>();
		return ad_system.m_banner_network_index < networks.Length ? networks[ad_system.m_banner_network_index] as IBanner : null;
	}

	/// <summary>
	/// The placement without its waterfall postfixes, the id its internal waterfall was added under.
	/// </summary>
	private static string get_base_placement(string placement)
	{
		return placement.Replace(INTERNAL_PLACEMENT_POSTFIX, string.Empty).Replace(EXTERNAL_PLACEMENT_POSTFIX, string.Empty);
	}

	private static void raise(Action<string, string> ad_event, string provider, string placement)
	{
		if(ad_event != null)
		{
			ad_event(provider, placement);
		}
	}

	/// <summary>
	/// Ends a pending quit: the game quits unless the player cancelled it.
	/// </summary>
	private static void end_quit_request(bool cancelled)
	{
		if(!s_is_quitting)
		{
			return;
		}

		s_is_quitting = false;
		if(cancelled)
		{
			Com.DortaNix.Integration.AdSystemCore.interstitial_quit_cancelled();
		}
		else
		{
			Application.Quit();
		}
	}

	/// <summary>
	/// A network's answer names it and the placement as "Network_placement".
	/// </summary>
	private static void split_network_answer(string answer, out string provider, out string placement)
	{
		answer = answer ?? string.Empty;
		int separator = answer.IndexOf('_');
		provider = separator < 0 ? answer : answer.Substring(0, separator);
		placement = separator < 0 ? string.Empty : answer.Substring(separator + 1);
	}

	/// <summary>
	/// Asks the next interstitial network of the waterfall to show the placement; with none left the request
	/// fails, naming the network that failed last.
	/// </summary>
	private void ask_next_interstitial_network(string last_provider)
	{
		AdWrapperBase[] networks = GetComponents<AdWrapperBase>();
		for(int i = m_interstitial_network_index + 1; i < networks.Length; i++)
		{
			IInterstitial network = networks[i] as IInterstitial;
			if(network != null)
			{
				m_interstitial_network_index = i;
				network.show(m_interstitial_placement, m_interstitial_placement);
				return;
			}
		}

		string placement = m_interstitial_placement;
		m_interstitial_placement = null;
		raise(OnInterstitialFailedEvent, last_provider, placement);
		end_quit_request(false);
	}

	private void ask_next_incentivized_network(string last_provider)
	{
		AdWrapperBase[] networks = GetComponents<AdWrapperBase>();
		for(int i = m_incentivized_network_index + 1; i < networks.Length; i++)
		{
			IIncentivized network = networks[i] as IIncentivized;
			if(network != null)
			{
				m_incentivized_network_index = i;
				network.show(m_incentivized_placement, m_incentivized_placement);
				return;
			}
		}

		string placement = m_incentivized_placement;
		m_incentivized_placement = null;
		raise(OnIncentivizedFailedEvent, last_provider, placement);
	}

	/// <summary>
	/// True when the answer comes from the network asked last for the pending placement.
	/// </summary>
	private bool is_pending_answer(string provider, string placement, string pending_placement, int network_index)
	{
		if(pending_placement == null || placement != pending_placement)
		{
			return false;
		}

		AdWrapperBase[] networks = GetComponents<AdWrapperBase>();
		return network_index >= 0 && network_index < networks.Length && networks[network_index].get_identity() == provider;
	}

	/// <summary>
	/// Network answer: no interstitial for the placement. A pending request moves on to the next network; a
	/// failed cache needs nothing.
	/// </summary>
	private void interstitial_failed_to_load_listener(string answer)
	{
		string provider;
		string placement;
		split_network_answer(answer, out provider, out placement);
		if(is_pending_answer(provider, placement, m_interstitial_placement, m_interstitial_network_index))
		{
			ask_next_interstitial_network(provider);
		}
	}

	/// <summary>
	/// Network answer: its interstitial covers the game now.
	/// </summary>
	private void interstitial_displayed_listener(string answer)
	{
		string provider;
		string placement;
		split_network_answer(answer, out provider, out placement);
		m_interstitial_placement = null;
		IsInterstitialActive = true;
		raise(OnInterstitialDisplayedEvent, provider, placement);
	}

	/// <summary>
	/// Network answer: the player closed its interstitial.
	/// </summary>
	private void interstitial_dismissed_listener(string answer)
	{
		string provider;
		string placement;
		split_network_answer(answer, out provider, out placement);
		IsInterstitialActive = false;
		raise(OnInterstitialDismissedEvent, provider, placement);
		end_quit_request(false);
	}

	/// <summary>
	/// Network answer: the player backed out of the quit interstitial.
	/// </summary>
	private void interstitial_quit_cancelled_listener(string answer)
	{
		IsInterstitialActive = false;
		end_quit_request(true);
	}

	/// <summary>
	/// Network answer: no incentivized ad for the placement; the pending request moves on to the next network.
	/// </summary>
	private void incentivized_failed_to_load_listener(string answer)
	{
		string provider;
		string placement;
		split_network_answer(answer, out provider, out placement);
		if(is_pending_answer(provider, placement, m_incentivized_placement, m_incentivized_network_index))
		{
			ask_next_incentivized_network(provider);
		}
	}

	/// <summary>
	/// Network answer: it has an incentivized ad loaded for the placement.
	/// </summary>
	private void incentivized_loaded_listener(string answer)
	{
		string provider;
		string placement;
		split_network_answer(answer, out provider, out placement);
		raise(OnIncentivizedLoadedEvent, provider, placement);
	}

	/// <summary>
	/// Network answer: its incentivized ad covers the game now.
	/// </summary>
	private void incentivized_displayed_listener(string answer)
	{
		string provider;
		string placement;
		split_network_answer(answer, out provider, out placement);
		m_incentivized_placement = null;
		raise(OnIncentivizedDisplayedEvent, provider, placement);
	}

	/// <summary>
	/// Network answer: the player closed its incentivized ad.
	/// </summary>
	private void incentivized_dismissed_listener(string answer)
	{
		string provider;
		string placement;
		split_network_answer(answer, out provider, out placement);
		raise(OnIncentivizedDismissedEvent, provider, placement);
	}

	/// <summary>
	/// Network answer: it granted the reward of a completed incentivized ad, as JSON (GC_PROVIDER_NAME,
	/// GC_PLACEMENT_ALIAS, REWARD_AMOUNT, ADDITIONAL_DATA); an offer wall placement's alias names the offer wall.
	/// </summary>
	private void incentivized_reward_granted_listener(string answer)
	{
		Hashtable data = MiniJsonExtensions.hash_table_from_json(answer) ?? new Hashtable();
		string provider = data["GC_PROVIDER_NAME"] as string ?? string.Empty;
		string placement = data["GC_PLACEMENT_ALIAS"] as string ?? string.Empty;
		int amount;
		int.TryParse(Convert.ToString(data["REWARD_AMOUNT"], System.Globalization.CultureInfo.InvariantCulture), out amount);
		string placement_lower = placement.ToLowerInvariant();
		bool is_offerwall = placement_lower.Contains("offerwall") || placement_lower.Contains("offer_wall");
		RewardInfo info = new RewardInfo(provider, placement, placement, is_offerwall, amount, string.Empty, string.Empty);
		if(OnRewardGrantedEvent != null)
		{
			OnRewardGrantedEvent(ref info);
		}
	}

	/// <summary>
	/// Network answer for the metrics: a placement had no interstitial.
	/// </summary>
	private void track_interstitial_failed_to_load_listener(string answer)
	{
		track_network_answer("InterstitialFailedToLoad", answer);
	}

	/// <summary>
	/// Network answer for the metrics: a placement had no incentivized ad.
	/// </summary>
	private void track_incentivized_failed_to_load_listener(string answer)
	{
		track_network_answer("IncentivizedFailedToLoad", answer);
	}

	/// <summary>
	/// Records the answer with the keys of the request's extra data named in generic_metric_parameter_keys.
	/// </summary>
	private void track_network_answer(string answer_type, string answer)
	{
		if(!Metrics.Instance.Initialized)
		{
			return;
		}

		string provider;
		string placement;
		split_network_answer(answer, out provider, out placement);
		Dictionary<string, string> data = generic_metric_parameter_keys.filter(m_request_extra_data);
		data["Placement"] = placement;
		Metrics.track_event(new MetricEventData(METRIC_EVENT_NAME, answer_type, provider, data));
	}

	/// <summary>
	/// Banner network answer ("Network:…"): no banner loaded, or its banner closed; the priority cycle moves on to
	/// the next network.
	/// </summary>
	private void failedToLoadBanner(string answer)
	{
		IBanner banner = get_current_banner();
		string provider = (answer ?? string.Empty).Split(':')[0];
		if(banner != null && ((AdWrapperBase)banner).get_identity() == provider)
		{
			enable_next_banner_network();
		}
	}

	private void closedBanner(string answer)
	{
		failedToLoadBanner(answer);
	}

	/// <summary>
	/// Banner network answer: its banner is loaded.
	/// </summary>
	private void loadedBanner(string answer)
	{
		m_banner_loaded = true;
		if(OnBannerLoadedEvent != null)
		{
			OnBannerLoadedEvent();
		}
	}

	/// <summary>
	/// Banner network answer: the player touched its banner.
	/// </summary>
	private void clickedBanner(string answer)
	{
		if(OnBannerClickedEvent != null)
		{
			OnBannerClickedEvent();
		}
	}

	/// <summary>
	/// Removes the banner of the network in use and leaves the priority cycle.
	/// </summary>
	private void stop_banner()
	{
		IBanner banner = get_current_banner();
		m_banner_network_index = -1;
		m_banner_loaded = false;
		if(banner != null)
		{
			banner.disable();
		}
	}

	/// <summary>
	/// Has the next banner network of the priority cycle create its banner; after the last, none is in use until
	/// the cycle is reset.
	/// </summary>
	private void enable_next_banner_network()
	{
		IBanner previous = get_current_banner();
		m_banner_loaded = false;
		if(previous != null)
		{
			previous.disable();
		}

		AdWrapperBase[] networks = GetComponents<AdWrapperBase>();
		for(int i = m_banner_network_index + 1; i < networks.Length; i++)
		{
			IBanner banner = networks[i] as IBanner;
			m_banner_network_index = i;
			if(banner != null && banner.enable(BANNER_REFRESH_FREQUENCY_IN_SEC, AdSystemBannerPosition.Bottom, s_banner_params))
			{
				if(s_banner_requested_visible && m_banner_network_index == i)
				{
					banner.show();
				}
				return;
			}
		}
		m_banner_network_index = -1;
	}

	private static void on_internal_interstitial_shown_listener(InternalInterstitial interstitial)
	{
		IsInterstitialActive = true;
		raise(OnInterstitialDisplayedEvent, INTERNAL_PROVIDER, interstitial.Identifier);
	}

	private static void on_internal_interstitial_dismissed_listener(InternalInterstitial interstitial)
	{
		IsInterstitialActive = false;
		raise(OnInterstitialDismissedEvent, INTERNAL_PROVIDER, interstitial.Identifier);
		end_quit_request(false);
	}

	/// <summary>
	/// The game's own interstitial could not show after all: the placement's waterfall goes on as after a network's
	/// failure.
	/// </summary>
	private static void on_internal_interstitial_failed_listener(string placement)
	{
		AdSystem ad_system = get_instance();
		if(ad_system != null)
		{
			ad_system.ask_interstitial_networks(placement);
		}
	}
#endregion
	[Serializable]
	private class InterstitialProviderWeightData
	{
		[SerializeField]
		private InterstitialProvider m_provider = InterstitialProvider.Invalid;
		[SerializeField]
		private int m_weight = 0;

		public InterstitialProvider Provider
		{
			get { return m_provider; }
		}

		public int Weight
		{
			get { return m_weight; }
		}
	}

	[Serializable]
	private class InterstitialProviderWeightDataPerDistribution
	{
		[SerializeField]
		private Config.DistributionType m_distribution;
		[SerializeField]
		private InterstitialProviderWeightData[] m_interstitial_provider_weights = null;

		public Config.DistributionType Distribution
		{
			get { return m_distribution; }
		}

		public InterstitialProviderWeightData[] InterstitialProviderWeights
		{
			get { return m_interstitial_provider_weights; }
		}
	}
}
