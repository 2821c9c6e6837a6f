/*
 * Runs the game's seasonal events. It picks the current seasonal content from the active asset
 * bundle and the event dates, and publishes that content's names, sprites and flags into the named
 * value registry for the UI. It reacts to gameplay events: gold coins can turn into seasonal
 * coins, collected seasonal prizes queue reward minigames, and changes to seasonal points refresh
 * the claim state. It also runs a one-time preloaded life-cycle event for new players, whose
 * preview, start, end and claim dates are saved per theme. load() restores saved counters and the
 * hunt queue. init() loads the built-in contents, decides on the preloaded event and then calls
 * hook_up_events, which subscribes to game events only when the four event dates are set and
 * strictly increasing. save() writes the minigame in progress followed by the queued hunts, so
 * that reloading puts the in-progress game back at the head of the queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SeasonalContentManager : EventContentManager, ICallbackProvider, INamedValueProvider
{
    /// <summary>
    /// Holder for the singleton; the Instance getter recreates it if it is null, and Awake stores
    /// this component into it.
    /// </summary>
    private static SingletonObject<SeasonalContentManager> s_singleton_object = new SingletonObject<SeasonalContentManager>();

    /// <summary>
    /// Per-theme save key templates; string.Format fills {0} with the enum name, so for the
    /// life-cycle event the first key becomes "PreloadedEvent.LifeCycleEvent.CanBeSeen".
    /// </summary>
    private const string PRELOADED_EVENT_CAN_BE_SEEN_SAVE_KEY = "PreloadedEvent.{0}.CanBeSeen";
    private const string PRELOADED_EVENT_HAS_BEEN_SHOWN_SAVE_KEY = "PreloadedEvent.{0}.HasBeenShown";
    private const string PRELOADED_EVENT_PREVIEW_DATE_SAVE_KEY = "PreloadedEvent.{0}.PreviewDate";
    private const string PRELOADED_EVENT_START_DATE_SAVE_KEY = "PreloadedEvent.{0}.StartDate";
    private const string PRELOADED_EVENT_END_DATE_SAVE_KEY = "PreloadedEvent.{0}.EndDate";
    private const string PRELOADED_EVENT_CLAIM_DATE_SAVE_KEY = "PreloadedEvent.{0}.ClaimDate";

    /// <summary>
    /// A single flag shared by all themes: it is set true when the event-over tutorial is
    /// dismissed, and set back to false whenever an event ends or leftover seasonal coins are
    /// cleared from the field.
    /// </summary>
    private const string SEASONAL_CONTENT_BUTTON_TUTORIAL_EVENT_OVER_SAVE_KEY = "SeasonalContentBase.ButtonTutorialEventOverShown";
    private const string SEASONAL_CONTENT_LAST_THEME_SAVE_KEY = "SeasonalContent.LastTheme";
    private const string SEASONAL_CONTENT_DAILY_SPAWN_RESET_DATE_SAVE_KEY = "SeasonalContent.DailySpawnResetDate";
    /// <summary>
    /// Holds the hunt queue as integer theme values joined by '|', with the minigame in progress
    /// first.
    /// </summary>
    private const string SEASONAL_CONTENT_CURRENT_GAME_THEME_TYPES_SAVE_KEY = "SeasonalContent.CurrentGameThemeTypes";
    private const string SEASONAL_CONTENT_COIN_DROP_TRANSFORMATION_COUNT_SAVE_KEY = "SeasonalContent.CoinDropTransformationCount";
    private const string SEASONAL_CONTENT_COIN_REGEN_RATE_OFFLINE_SECONDS_SAVE_KEY = "SeasonalContent.CoinRegenRateOfflineSeconds";
    private const string SEASONAL_CONTENT_COIN_REGEN_RATE_ONLINE_SECONDS_SAVE_KEY = "SeasonalContent.CoinRegenRateOnlineSeconds";
    private const string SEASONAL_CONTENT_COIN_REGEN_LIMIT = "SeasonalContent.CoinRegenLimit";

    /// <summary>
    /// process_event_started prefixes this with the configured start date value, so each distinct
    /// event start gets its own "started sent" flag.
    /// </summary>
    private const string SEASONAL_CONTENT_EVENT_STARTED_SENT_SAVE_KEY = "SeasonalEventStartedSent";

    /// <summary>
    /// The availability event fires only when CanAcquireViaBoosts actually changes. The phase event
    /// fires after every update_phase. The event-over event carries the theme name, the claimed
    /// tier string and the points that were removed. The started event carries the theme name.
    /// </summary>
    public static event Action on_availability_updated_event = null;
    public static event Action on_phase_changed_event = null;
    public static event Action<string, string, int> on_event_over_event = null;
    public static event Action<string> on_event_started_event = null;

    /// <summary>
    /// Coin regen settings that this class only persists through load and save; other code reads
    /// and writes them through the static properties below.
    /// </summary>
    private static int s_coin_regen_rate_offline_seconds = 0;
    private static int s_coin_regen_rate_online_seconds = 0;
    private static int s_coin_regen_limit = 0;
    /// <summary>
    /// Shared burst effect that convert_seasonal_coins_to_silver_coins applies to turn seasonal
    /// coins and drops on the field into silver coins.
    /// </summary>
    private static IItemBurstEffect s_coin_burst_effect_seasonal_end = new CoinBurstEffectRandom("Seasonal", "Silver", 1f, 0f, null);

    /// <summary>
    /// Template passed to AssetBundleManager.get_bundle_definition when a theme's content is not
    /// cached yet.
    /// </summary>
    private const string SEASONAL_BUNDLE_DEFINITION_PATH = "Assets/DLC/BundleDefinitions/{0}.prefab";
    [SerializeField] ResourceID m_screen_seasonal_content_objectives = null;
    [SerializeField] ResourceID m_screen_dozer_is_full             = null;
    [SerializeField] ResourceID m_seasonal_content_preview_dialog = null;
    /// <summary>
    /// Each loader is linked to the LifeCycleEvent bundle type in init, and its loaded object is
    /// added to m_seasonal_content.
    /// </summary>
    [SerializeField] ResourceLoader[] m_built_in_event_resource_loaders;
    [SerializeField] protected TutorialPrompt m_event_content_tutorial_prompt         = null;
    [SerializeField] protected TutorialPrompt m_event_content_event_over_tutorial_prompt = null;

    /// <summary>
    /// Registry handles created in register_named_values and null until then; CanAcquireViaBoosts
    /// and activate_seasonal_values dereference them without a null check.
    /// </summary>
    private NamedValueInt    m_music_playing_for_theme          = null;
    private NamedValueBool   m_can_acquire_via_boosts           = null;
    private NamedValueInt    m_seasonal_points                  = null;
    private NamedValueBool   m_seasonal_event_visible           = null;
    private NamedValueBool   m_has_claimable_reward             = null;
    private NamedValueBool   m_pulse_seasonal_hud_button        = null;
    private NamedValueString m_seasonal_holiday_name            = null;
    private NamedValueString m_seasonal_coin_name               = null;
    private NamedValueTexture m_seasonal_coin_object_texture    = null;
    private NamedValueString m_seasonal_coin_sprite_name        = null;
    private NamedValueString m_seasonal_prize_name              = null;
    private NamedValueObject m_seasonal_prize_object            = null;
    private NamedValueString m_seasonal_prize_sprite_name       = null;
    private NamedValueObject m_seasonal_atlas                   = null;
    private NamedValueBool   m_show_pre_loaded_event            = null;
    private NamedValueString m_objective_screen_title           = null;

    /// <summary>
    /// Backing field of CurrentSeasonalContent; assigning through the property also republishes the
    /// display values.
    /// </summary>
    private SeasonalContentBase m_current_seasonal_content      = null;

    // The minigame currently being played, if there is one.
    private SeasonalContentBase m_minigame_seasonal_content     = null;
    // The remaining "hunts" to play
    private Queue<SeasonalContentBase> m_seasonal_content_queue;

    /// <summary>
    /// Stops show_reward_game from starting a second polling coroutine while one is still draining
    /// the queue.
    /// </summary>
    private bool m_show_game_coroutine_running = false;

    // If you start going into a mini game immediately, the main screen is still spawning in items
    // we don't want the spawn effects intermingled, so we have to wait for the spawn will finish on the main screen
    private bool m_minigame_rewards_spawn_done = true;

    // flag designating if other music is overriding the theme music
    private bool m_is_music_overridden = false;
    /// <summary>
    /// Handles to the dialogs opened here; the destroy listeners set them back to null, and
    /// process_event_over and update_event_visibility close the objectives screen through
    /// m_objectives_screen.
    /// </summary>
    private UnityEngine.GameObject m_minigame_dialog                = null;
    private UnityEngine.GameObject m_objectives_screen              = null;
    /// <summary>
    /// Set when the collectables on the field have loaded; check_for_phase_change clears seasonal
    /// coins only after this is true.
    /// </summary>
    private bool m_field_is_ready                                  = false;
    /// <summary>
    /// Makes the coin clearing in check_for_phase_change happen once per session.
    /// </summary>
    private bool m_seasonal_coins_removed_from_field               = false;
    /// <summary>
    /// Cache of content objects, searched by ThemeType before any bundle definition is loaded, so
    /// each theme is initialised once.
    /// </summary>
    private List<SeasonalContentBase> m_seasonal_content            = new List<SeasonalContentBase>();

    /// <summary>
    /// Maps event ids and collectable GroupId strings to theme types; for example "Theme10"
    /// resolves to SeasonalHalloween, and an unknown id yields no content.
    /// </summary>
    private Dictionary<string, AssetBundleType> m_group_id_to_asset_bundle_type = new Dictionary<string,AssetBundleType>()
    {
        { "Theme01", AssetBundleType.SeasonalNewYear },
        { "Theme02", AssetBundleType.SeasonalValentine },
        { "Theme03", AssetBundleType.SeasonalStPatrick },
        { "Theme04", AssetBundleType.SeasonalEaster },
        { "Theme05", AssetBundleType.SeasonalMothersDay },
        { "Theme06", AssetBundleType.SeasonalFathersDay },
        { "Theme07", AssetBundleType.SeasonalFourthOfJuly },
        { "Theme08", AssetBundleType.SeasonalSummerSale },
        { "Theme09", AssetBundleType.SeasonalLaborDay },
        { "Theme10", AssetBundleType.SeasonalHalloween },
        { "Theme11", AssetBundleType.SeasonalThanksgiving },
        { "Theme12", AssetBundleType.SeasonalChristmas },
        { "Theme13", AssetBundleType.LifeCycleEvent},
    };

    /// <summary>
    /// Base for NextSpawnResetDate; it is set to a default DateTime when an event ends or resets,
    /// so the next daily spawn check passes straight away.
    /// </summary>
    public System.DateTime LastSpawnDate { get; set; }
    /// <summary>
    /// Counts gold coins turned seasonal since the last spawn reset; once it reaches the configured
    /// limit, on_coin_landed_listener switches to the post-limit chance.
    /// </summary>
    public int CoinDropTransformationCount { get; private set; }
    public bool IsSeasonalPrizeVideoEnabled { get; set; }
    public bool IsSeasonalMiniGamePlayOnIvdeoEnabled { get; set; }

    /// <summary>
    /// Hides the base Instance so that callers get the typed seasonal manager.
    /// </summary>
    public new static SeasonalContentManager Instance
    {
        get
        {
            if (s_singleton_object == null)
            {
                s_singleton_object = new SingletonObject<SeasonalContentManager>();
            }

            return s_singleton_object.Instance;
        }

        protected set
        {
            s_singleton_object.Instance = value;
        }
    }

    public override bool IsCurrentEventContentAvailable
    {
        get
        {
            return CurrentSeasonalContent != null;
        }
    }

    public List<SeasonalContentBase> SeasonalContent
    {
        get { return m_seasonal_content; }
    }

    /// <summary>
    /// Reads false before the named values exist; the setter registers them on demand so that the
    /// assignment has a target.
    /// </summary>
    public bool ShowPreloadedEvent
    {
        get
        {
            if (m_show_pre_loaded_event == null)
            {
                return false;
            }

            return m_show_pre_loaded_event.value;
        }

        private set
        {
            if (m_show_pre_loaded_event == null)
            {
                register_named_values();
            }

            m_show_pre_loaded_event.value = value;
        }
    }

    public int SeasonalPoints
    {
        // Read live from the player resource manager each time; m_seasonal_points mirrors it for
        // the UI.
        get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.SeasonalPoints); }
    }

    public SeasonalContentBase CurrentSeasonalContent
    {
        get
        {
            return m_current_seasonal_content;
        }
        // The equality check skips republishing display values when the same content is assigned
        // again.
        private set
        {
            if (m_current_seasonal_content != value)
            {
                m_current_seasonal_content = value;
                activate_seasonal_values();
            }
        }
    }

    public bool IsRewardMiniGameVisible
    {
        // The dialog must exist and also be active in the hierarchy; a dialog that exists but is
        // inactive does not count.
        get { return m_minigame_dialog != null && m_minigame_dialog.activeInHierarchy; }
    }

    public bool IsRewardMiniGameActive
    {
        get { return m_minigame_seasonal_content != null; }
    }

    public override bool IsUnlocked
    {
        get
        {
            // While the preloaded event runs, unlocking follows the life-cycle flag and level
            // instead of the base rule.
            if (ShowPreloadedEvent)
            {
                return ABVariables.LIFE_CYCLE_EVENT_ENABLED.Value && MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= ABVariables.LIFE_CYCLE_EVENT_UNLOCK.Value;
            }

            return base.IsUnlocked;
        }
    }

    public bool ShowSeasonalContentWelcomeBackImage
    {
        get
        {
            // True only when the content is ready and the daily spawn window has already elapsed.
            bool show = false;

            if (IsContentReadyForActiveDateRange)
            {
                if (NextSpawnResetDate < GCDateTime.Now)
                {
                    show = true;
                }
            }

            return show;
        }
    }

    public bool IsContentReadyForActiveDateRange
    {
        get
        {
            System.DateTime current_time = GCDateTime.Now;
            // All of these must hold: the bundle is downloaded, the event is unlocked, now is in
            // [StartDate, EndDate), and the last machine played is not "Casino".
            if (IsCurrentAssetBundleDownloaded && IsUnlocked && StartDate <= current_time && current_time < EndDate && (MonoBehaviourSingleton<MachineInfo>.Instance.LastMachinePlayed != "Casino"))
            {
                return true;
            }

            return false;
        }
    }

    public bool CanSpawnDailySeasonalPrize
    {
        get
        {
            // With a reset time of 24 hours and a last spawn at 9:00, this becomes true after 9:00
            // the next day, provided the phase is Active and the last machine is valid.
            return CurrentPhase == EventContentPhase.Active &&
                   CurrentSeasonalContent != null &&
                   CurrentSeasonalContent.is_valid_for_machine(MonoBehaviourSingleton<MachineInfo>.Instance.LastMachinePlayed) &&
                   NextSpawnResetDate < GCDateTime.Now;
        }
    }

    public bool CanAcquireViaBoosts
    {
        get
        {
            return m_can_acquire_via_boosts.value;
        }
        set
        {
            // The old value is captured first so that the availability event fires only on a real
            // change.
            bool old_can_acquire_via_boosts = m_can_acquire_via_boosts.value;
            m_can_acquire_via_boosts.value = value;

            if (old_can_acquire_via_boosts != value)
            {
                if (on_availability_updated_event != null)
                {
                    on_availability_updated_event();
                }
            }
        }
    }

    public bool IsWaitingtoShowRewardGame
    {
        get
        {
            // True when hunts are queued but none is running; it assumes init has already created
            // the queue.
            return m_seasonal_content_queue.Count > 0 && !IsRewardMiniGameActive;
        }
    }

    public DateTime NextSpawnResetDate
    {
        get 
        {
            // When LastSpawnDate is the default DateTime, the result lies far in the past, so
            // every "< Now" check passes.
            return LastSpawnDate.AddHours(ABVariables.SEASONAL_CONTENT_PURCHASE_RESET_TIME_IN_HOURS.Value);
        }
    }

    public static int CoinRegenRateOfflineSeconds
    {
        get { return s_coin_regen_rate_offline_seconds; }
        set { s_coin_regen_rate_offline_seconds = value; }
    }

    public static int CoinRegenRateOnlineSeconds
    {
        get { return s_coin_regen_rate_online_seconds; }
        set { s_coin_regen_rate_online_seconds = value; }
    }

    public static int CoinRegenLimit
    {
        get { return s_coin_regen_limit; }
        set { s_coin_regen_limit = value; }
    }

    public ResourceID ObjectivesScreenResourceID
    {
        get { return m_screen_seasonal_content_objectives; }
    }

    public ResourceID PopUpDozerFullResourceID
    {
        get { return m_screen_dozer_is_full; }
    }

    public AssetBundleType CurrentThemeType
    {
        get
        {
            // Invalid stands for "no current content".
            return CurrentSeasonalContent != null ? CurrentSeasonalContent.ThemeType : AssetBundleType.Invalid;
        }
    }

    /// <summary>
    /// The start tutorial uses a save key taken from the content itself, so each theme shows it
    /// once.
    /// </summary>
    public override bool should_show_event_tutorial(MachineNames machine)
    {
        if (IsCurrentEventContentAvailable && CurrentPhase == EventContentPhase.Active && CurrentSeasonalContent.is_valid_for_machine(machine))
        {
            bool tutorial_shown_already = SaveSystemHelper.load_bool(CurrentSeasonalContent.SeasonalContentButtonTutorialSaveKey);
            if (!tutorial_shown_already)
            {
                return true;
            }
        }

        return false;
    }

    public override bool should_show_event_over_tutorial(MachineNames machine)
    {
        if (IsCurrentEventContentAvailable && CurrentPhase == EventContentPhase.Claim && CurrentSeasonalContent.is_valid_for_machine(machine))
        {
            // Unlike the start tutorial, this flag is shared by all themes and is reset whenever
            // an event ends.
            bool tutorial_shown_already = SaveSystemHelper.load_bool(SEASONAL_CONTENT_BUTTON_TUTORIAL_EVENT_OVER_SAVE_KEY);
            if (!tutorial_shown_already)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Binds three callback names used by UI callbacks to the handlers below.
    /// </summary>
    public void register_callbacks(bool for_validation = false)
    {
        DefaultCallbackRegistry.Instance.register_callback("SeasonalContent.OpenObjectivesScreen", new CallbackRegistryDelegate(show_objective_screen));
        DefaultCallbackRegistry.Instance.register_callback("SeasonalContent.OpenManualDownloadDialog", new CallbackRegistryDelegate(show_manual_download_dialog));
        DefaultCallbackRegistry.Instance.register_callback("SeasonalContent.on_manual_download_click", new CallbackRegistryDelegate(on_manual_download_click_listener));
    }

    /// <summary>
    /// Base values are registered first, then this class's values with their defaults; the music
    /// value starts from the active asset bundle.
    /// </summary>
    public override void register_named_values()
    {
        base.register_named_values();

        m_show_pre_loaded_event         = NamedValueRegistry.Root.set_bool("Seasonalcontent.ShowPreloadedEvent", false);
        m_objective_screen_title        = NamedValueRegistry.Root.set_string("SeasonalContent.ObjectiveScreenTitle", "Seasonal Prizes");
        m_seasonal_atlas                = NamedValueRegistry.Root.set_object("SeasonalContent.SeasonalAtlas", null);
        m_seasonal_prize_sprite_name    = NamedValueRegistry.Root.set_string("SeasonalContent.SeasonalPrizeSprite", string.Empty);
        m_seasonal_prize_object         = NamedValueRegistry.Root.set_object("SeasonalContent.SeasonalPrizeObject", null);
        m_seasonal_coin_sprite_name     = NamedValueRegistry.Root.set_string("SeasonalContent.SeasonalCoinSprite", string.Empty);
        m_seasonal_prize_name           = NamedValueRegistry.Root.set_string("SeasonalContent.SeasonalPrizeName", string.Empty);
        m_seasonal_holiday_name         = NamedValueRegistry.Root.set_string("SeasonalContent.SeasonalHolidayName", string.Empty);
        m_seasonal_coin_name            = NamedValueRegistry.Root.set_string("SeasonalContent.SeasonalCoinName", string.Empty);
        m_seasonal_coin_object_texture  = NamedValueRegistry.Root.set_texture("SeasonalContent.SeasonalCoinObjectTexture", (Texture)null);
        m_seasonal_event_visible        = NamedValueRegistry.Root.set_bool("SeasonalContent.IsVisible", false);
        m_music_playing_for_theme       = NamedValueRegistry.Root.set_int("SeasonalContent.MusicPlayingForTheme", (int)ActiveAssetBundle);
        m_can_acquire_via_boosts        = NamedValueRegistry.Root.set_bool("SeasonalContent.CanAcquireViaBoosts", false);
        m_seasonal_points               = NamedValueRegistry.Root.set_int("SeasonalContent.Points", 0);
        m_has_claimable_reward          = NamedValueRegistry.Root.set_bool("SeasonalContent.HasClaimableReward", false);
        m_pulse_seasonal_hud_button     = NamedValueRegistry.Root.set_bool("SeasonalContent.PulseSeasonalHUDButton", false);
    }

    void Awake()
    {
        // Makes this component the singleton as soon as Unity wakes it.
        Instance = this;
    }

    public bool has_pre_loaded_event_completed(AssetBundleType theme)
    {
        // The theme enum name forms the key, so each theme's completion is tracked separately.
        return SaveSystemHelper.load_bool(string.Format(PRELOADED_EVENT_HAS_BEEN_SHOWN_SAVE_KEY, theme));
    }

    /// <summary>
    /// Checks run in order: the platform, the enabled flag, then the saved can-be-seen and shown
    /// flags and the level, then any saved dates, and finally a fallback for players already past
    /// the normal seasonal unlock.
    /// </summary>
    private bool can_show_preloaded_event(AssetBundleType theme, int unlock_level, bool enabled)
    {
        if(Platforms.IsJackpot)
        {
            return false;
        }

        if (!enabled)
        {
            return false;
        }

        bool can_be_seen    = SaveSystemHelper.load_bool(string.Format(PRELOADED_EVENT_CAN_BE_SEEN_SAVE_KEY, theme));
        bool has_been_shown = has_pre_loaded_event_completed(theme);

        if (has_been_shown || !can_be_seen || MonoBehaviourSingleton<Progression>.Instance.CurrentLevel < unlock_level)
        {
            return false;
        }

        System.DateTime start_date  = SaveSystemHelper.get_date(string.Format(PRELOADED_EVENT_PREVIEW_DATE_SAVE_KEY, theme));
        System.DateTime claim_date  = SaveSystemHelper.get_date(string.Format(PRELOADED_EVENT_CLAIM_DATE_SAVE_KEY, theme));
        System.DateTime now         = GCDateTime.Now;

        // We are in the preloaded event
        if (start_date != System.DateTime.MinValue && claim_date != System.DateTime.MinValue)
        {
            if (start_date <= now && now <= claim_date)
            {
                return true;
            }

            SaveSystemHelper.save_bool(string.Format(PRELOADED_EVENT_HAS_BEEN_SHOWN_SAVE_KEY, theme), true);
            LastSpawnDate = new DateTime();
            return false;
        }

        // We have already completed a playthrough since we shipped this feature
        // and thus we have clearly converted and should not do the preloaded event
        if (MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= ABVariables.SEASONAL_CONTENT_UNLOCK_LEVEL.Value
            && PreviewStartDate <= now
            && now <= ClaimEndDate)
        {
            return false;
        }

        // The event has not been set up yet and nothing rules it out.
        return true;
    }

    /// <summary>
    /// Returns early if the event is already showing. Otherwise it restores saved dates or creates
    /// new ones, then switches the active bundle and the flag.
    /// </summary>
    private void setup_preloaded_event(AssetBundleType asset_bundle, int active_duration, int claim_duration)
    {
        if (ShowPreloadedEvent)
        {
            return;
        }

        string preview_date_save_key    = string.Format(PRELOADED_EVENT_PREVIEW_DATE_SAVE_KEY,    asset_bundle);
        System.DateTime saved_date      = SaveSystemHelper.get_date(preview_date_save_key);

        if (saved_date != System.DateTime.MinValue)
        {
            PreviewStartDate = saved_date;
            StartDate        = SaveSystemHelper.get_date(string.Format(PRELOADED_EVENT_START_DATE_SAVE_KEY, asset_bundle));
            EndDate          = SaveSystemHelper.get_date(string.Format(PRELOADED_EVENT_END_DATE_SAVE_KEY,   asset_bundle));
            ClaimEndDate     = SaveSystemHelper.get_date(string.Format(PRELOADED_EVENT_CLAIM_DATE_SAVE_KEY, asset_bundle));
        }
        else
        {
            // Example: at 10:00 with 72 active hours and 24 claim hours, preview is 9:59:59, start
            // is 10:00, end is +72h and claim end is +96h. Setting the preview one second earlier
            // keeps PreviewStartDate < StartDate, which hook_up_events requires.
            System.DateTime current_date    = GCDateTime.Now;
            PreviewStartDate                = current_date.AddSeconds(-1.0);
            StartDate                       = current_date;
            EndDate                         = current_date.AddHours(active_duration);
            ClaimEndDate                    = EndDate.AddHours(claim_duration);

            // The dates are saved so that later sessions restore the same window instead of
            // starting a new one.
            SaveSystemHelper.set_date(string.Format(PRELOADED_EVENT_PREVIEW_DATE_SAVE_KEY, asset_bundle), PreviewStartDate);
            SaveSystemHelper.set_date(string.Format(PRELOADED_EVENT_START_DATE_SAVE_KEY,   asset_bundle), StartDate);
            SaveSystemHelper.set_date(string.Format(PRELOADED_EVENT_END_DATE_SAVE_KEY,     asset_bundle), EndDate);
            SaveSystemHelper.set_date(string.Format(PRELOADED_EVENT_CLAIM_DATE_SAVE_KEY,   asset_bundle), ClaimEndDate);
        }

        AssetBundle = asset_bundle;
        ShowPreloadedEvent = true;
    }

    public override void init()
    {
        StopwatchHelper.Start();

        // Marks the life-cycle event as visible only for players flagged as new while the feature
        // is enabled.
        if (StateScript.IsNewPlayer && ABVariables.LIFE_CYCLE_EVENT_ENABLED.Value)
        {
            // Allows the preloaded event to be seen by new players
            SaveSystemHelper.save_bool(string.Format(PRELOADED_EVENT_CAN_BE_SEEN_SAVE_KEY, AssetBundleType.LifeCycleEvent), true);
        }

        IsSeasonalPrizeVideoEnabled = ABVariables.SEASONAL_CONTENT_PURCHASE_VIDEO_COST.Value;
        IsSeasonalMiniGamePlayOnIvdeoEnabled = ABVariables.SEASONAL_CONTENT_REWARD_HUNT_REPLAY_VIDEO_COST.Value;
        // The field-loaded handler is subscribed before base.init and the later steps, so the
        // first field load triggers the phase and coin cleanup.
        ItemStorage.on_collectables_on_field_loaded_event += on_collectables_on_field_loaded_listener;
        MonoBehaviourSingleton<SeasonalPrizeManager>.Instance.init();
        // The hunt queue is created here; every accessor that reads it dereferences it, so all of
        // them depend on init having run.
        m_seasonal_content_queue = new Queue<SeasonalContentBase>();

        base.init();

        // Each built-in loader is linked to the LifeCycleEvent bundle and loaded; null loaders,
        // null objects and objects without a SeasonalContentBase are skipped.
        if (m_built_in_event_resource_loaders != null)
        {
            for (int i = 0; i < m_built_in_event_resource_loaders.Length; ++i)
            {
                ResourceLoader loader = m_built_in_event_resource_loaders[i];
                if (loader == null)
                {
                    continue;
                }

                AssetBundleManager.link_bundle_type_to_non_dlc_resource(AssetBundleType.LifeCycleEvent, loader);
                UnityEngine.GameObject loaded_object = loader.load();

                if (loaded_object == null)
                {
                    continue;
                }

                SeasonalContentBase seasonal_content = loaded_object.GetComponent<SeasonalContentBase>();
                if (seasonal_content != null)
                {
                    seasonal_content.init();
                    m_seasonal_content.Add(seasonal_content);
                }
                else
                {
                    continue;
                }
            }
        }

        // Below the unlock level the decision is deferred to a level-change listener; otherwise
        // the preloaded event is checked now.
        if (MonoBehaviourSingleton<Progression>.Instance.CurrentLevel < ABVariables.LIFE_CYCLE_EVENT_UNLOCK.Value)
        {
            Progression.on_level_change_event += on_level_change_listener;
        }
        else if (can_show_preloaded_event(AssetBundleType.LifeCycleEvent, ABVariables.LIFE_CYCLE_EVENT_UNLOCK.Value, ABVariables.LIFE_CYCLE_EVENT_ENABLED.Value))
        {
            setup_preloaded_event(AssetBundleType.LifeCycleEvent, ABVariables.LIFE_CYCLE_EVENT_ACTIVE_DURATION.Value, ABVariables.LIFE_CYCLE_EVENT_CLAIM_DURATION.Value);
        }

        // The event stays hidden until update_event_visibility runs, and the points value is
        // seeded from the resource manager.
        m_seasonal_event_visible.value      = false;
        m_seasonal_points.value             = SeasonalPoints;

        SessionManager.OnApplicationResumeEvent         += on_application_resume_listener;
        // Called after the preloaded dates may have been set, so its date checks see them.
        hook_up_events();
        register_callbacks();
        StopwatchHelper.Stop();
    }

    /// <summary>
    /// Matches only when the level equals the unlock value exactly. The listener unsubscribes only
    /// after the event is set up; if the check fails, it stays subscribed.
    /// </summary>
    private void on_level_change_listener(int current_level, int previous_level)
    {
        if (MonoBehaviourSingleton<Progression>.Instance.CurrentLevel == ABVariables.LIFE_CYCLE_EVENT_UNLOCK.Value)
        {
            if (can_show_preloaded_event(AssetBundleType.LifeCycleEvent, ABVariables.LIFE_CYCLE_EVENT_UNLOCK.Value, ABVariables.LIFE_CYCLE_EVENT_ENABLED.Value))
            {
                setup_preloaded_event(AssetBundleType.LifeCycleEvent, ABVariables.LIFE_CYCLE_EVENT_ACTIVE_DURATION.Value, ABVariables.LIFE_CYCLE_EVENT_CLAIM_DURATION.Value);
                Progression.on_level_change_event -= on_level_change_listener;
            }
        }
    }

    protected override void hook_up_events()
    {
        // Skips when already hooked, when locked, or when any of the four dates is still the unset
        // DateTime.MinValue.
        if (m_hooked_up_events || !IsUnlocked || PreviewStartDate == DateTime.MinValue || StartDate == DateTime.MinValue || EndDate == DateTime.MinValue || ClaimEndDate == DateTime.MinValue)
        {
            return;
        }

        // The dates must strictly increase: preview < start < end < claim end. Equal or reversed
        // dates leave events unhooked.
        if (PreviewStartDate >= StartDate)
        {
            return;
        }

        if (StartDate >= EndDate)
        {
            return;
        }

        if (EndDate >= ClaimEndDate)
        {
            return;
        }

        m_hooked_up_events              = true;
        // The preloaded event comes from the built-in loaders, so it does not queue a bundle
        // download.
        if (!ShowPreloadedEvent)
        {
            add_current_asset_bundle_to_auto_download();
        }

        // From here on, saves, prizes, resources, coin landings, claims, music, machine loads and
        // bundle download results all feed this manager.
        Main.on_before_save_event                                              += on_before_save_listener;
        SeasonalPrizeManager.on_seasonal_prize_collected_event += on_seasonal_prize_collected_listener;
        SeasonalPrizeManager.on_seasonal_prize_guttered_event  += on_seasonal_prize_guttered_listener;
        SeasonalPrizeManager.on_seasonal_prize_spawned_event   += on_seasonal_prize_spawned_listener;
        PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;
        CoinLandingTrigger.on_coin_landed_event         += on_coin_landed_listener;
        SeasonalContentObjectiveTier.on_objective_tier_claimed_event += on_reward_claimed_listener;
        SeasonalContentObjective.on_objective_claimed_event += on_reward_claimed_listener;
        SeasonalContentBase.on_minigame_rewards_spawn_completed_event += on_minigame_rewards_spawn_completed_listener;
        Sound.on_music_overridden_event += on_music_overridden_listener;
        Sound.on_overriding_music_stopped_event += on_overriding_music_stopped_listener;
        MachineProxy.on_post_machine_set_event          += on_machine_loaded_listener;
        DownloadManager.on_bundle_download_failed_event += on_bundle_download_failed_listener;
        DownloadManager.on_bundle_download_succeeded_event += on_bundle_download_succeeded_listener;
        DownloadManager.on_bundle_load_failed_event += on_bundle_load_failed_listener;
        DownloadManager.on_bundle_load_succeeded_event += on_bundle_load_succeeded_listener;
    }

    public SeasonalContentBase get_seasonal_content(string event_id)
    {
        // An id missing from the map returns null without any bundle lookup.
        AssetBundleType theme_type = AssetBundleType.Invalid;
        if (m_group_id_to_asset_bundle_type.TryGetValue(event_id, out theme_type))
        {
            return get_seasonal_content(theme_type);
        }

        return null;
    }

    /// <summary>
    /// Invalid returns null. A cached entry is reused; otherwise the bundle definition is loaded,
    /// initialised, cached, renamed to the theme and parented under this manager.
    /// </summary>
    public SeasonalContentBase get_seasonal_content(AssetBundleType event_type)
    {
        if (event_type == AssetBundleType.Invalid)
        {
            return null;
        }

        SeasonalContentBase seasonal_content = m_seasonal_content.Find(x => x.ThemeType == event_type);

        if (seasonal_content == null)
        {
            UnityEngine.GameObject bundle_def = AssetBundleManager.get_bundle_definition(event_type, SEASONAL_BUNDLE_DEFINITION_PATH);
            if (bundle_def == null)
            {
                return null;
            }

            seasonal_content = bundle_def.GetComponent<SeasonalContentBase>();
            if (seasonal_content == null)
            {
                return null;
            }

            seasonal_content.init();
            m_seasonal_content.Add(seasonal_content);
            bundle_def.name = event_type.ToString();
            bundle_def.transform.parent = this.transform;
        }

        // The objectives title is overwritten on every lookup, cached or not, so it follows
        // whichever content was fetched last.
        m_objective_screen_title.value = seasonal_content.SeasonalObjectiveScreenTitle;
        return seasonal_content;
    }

    /// <summary>
    /// Goes through the property setter, so the display values refresh when the content changes.
    /// </summary>
    protected override void get_event_content(AssetBundleType event_type)
    {
        CurrentSeasonalContent = get_seasonal_content(event_type);
    }

    public SeasonalContentBase get_active_seasonal_content()
    {
        // Reads the active bundle from the singleton rather than from this instance.
        AssetBundleType event_type = Instance.ActiveAssetBundle;
        return event_type == AssetBundleType.Invalid ? null : get_seasonal_content(Instance.ActiveAssetBundle);
    }

    public override void try_show_event_started_ftue(MachineNames machine_name)
    {
        if (should_show_event_tutorial(machine_name))
        {
            // The dismissal callback saves the per-theme flag and opens the objectives screen.
            MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_event_content_tutorial_prompt, on_event_content_tutorial_dismissed);
            MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_event_content_tutorial_prompt);
        }
    }

    public override void try_show_event_over_ftue(MachineNames machine_name)
    {
        if (should_show_event_over_tutorial(machine_name))
        {
            // The event UI is enabled before the prompt so that the prompt can point at it.
            if (CurrentSeasonalContent.UIOverrideSettings != null)
            {
                CurrentSeasonalContent.UIOverrideSettings.set_active(true);
            }

            MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_event_content_event_over_tutorial_prompt, on_event_over_tutorial_dismissed);
            MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_event_content_event_over_tutorial_prompt);
        }
        else
        {
            // When no over-tutorial is due, visibility and the bundle are refreshed here, as the
            // tutorial dismissal would otherwise do.
            update_event_visibility();
            update_active_asset_bundle();
        }
    }

    /// <summary>
    /// Copies the content's names, sprites, texture and prize object into the registry, or clears
    /// them to empty values when there is no content.
    /// </summary>
    private void activate_seasonal_values()
    {
        SeasonalContentBase scc = CurrentSeasonalContent;

        if (scc != null)
        {
            m_seasonal_atlas.value              = scc.Atlas == null ? null : scc.Atlas.gameObject;
            m_seasonal_holiday_name.value       = scc.HolidayName;
            m_seasonal_coin_name.value          = scc.SeasonalCoinName;
            m_seasonal_coin_object_texture.value = scc.SeasonalCoinObjectTexture;
            m_seasonal_prize_name.value         = scc.SeasonalPrizeName;
            m_seasonal_prize_sprite_name.value  = scc.PrizeSpriteName;
            m_seasonal_prize_object.value       = scc.SeasonalPrize;
            m_seasonal_coin_sprite_name.value   = scc.PointSpriteName;
        }
        else
        {
            m_seasonal_atlas.value              = null;
            m_seasonal_holiday_name.value       = string.Empty;
            m_seasonal_coin_name.value          = string.Empty;
            m_seasonal_coin_object_texture.value = null;
            m_seasonal_prize_name.value         = string.Empty;
            m_seasonal_prize_sprite_name.value  = string.Empty;
            m_seasonal_prize_object.value       = null;
            m_seasonal_coin_sprite_name.value   = string.Empty;
        }
    }

    private void update_has_claimable_reward()
    {
        m_has_claimable_reward.value = CurrentSeasonalContent != null && CurrentSeasonalContent.HasClaimableReward;
        // The HUD button pulses when something is claimable and also throughout the Preview and
        // Claim phases.
        m_pulse_seasonal_hud_button.value = m_has_claimable_reward.value || CurrentPhase == EventContentPhase.Preview || CurrentPhase == EventContentPhase.Claim;
    }

    /// <summary>
    /// Spawns the prize and then restarts the daily timer and the coin-transformation count.
    /// </summary>
    public void spawn_daily_seasonal_prize()
    {
        MonoBehaviourSingleton<SeasonalPrizeManager>.Instance.spawn_seasonal_prize();
        reset_spawn();
    }

    public void reset_spawn()
    {
        LastSpawnDate = GCDateTime.Now;
        CoinDropTransformationCount = 0;

        SeasonalPrizePremiumItem seasonal_prize_item
            = MonoBehaviourSingleton<BonusItemsManager>.Instance.get_item("SeasonalPrize") as SeasonalPrizePremiumItem;

        // Also resets the purchase counter of the "SeasonalPrize" bonus item.
        seasonal_prize_item.reset_purchase_counter();
    }

    public override void update_active_asset_bundle()
    {
        base.update_active_asset_bundle();

        // While other music overrides the theme, the theme value is left at -1 so that the
        // overriding track is not stopped.
        if (!m_is_music_overridden)
        {
            // If someone else is playing music we don't want to call stop
            m_music_playing_for_theme.value = (int)ActiveAssetBundle;
        }
    }

    /// <summary>
    /// First field load. It marks the field ready, picks the current content when the bundle is on
    /// disk inside the event window, and clears stale seasonal state.
    /// </summary>
    private void on_collectables_on_field_loaded_listener()
    {
        m_field_is_ready = true;
        System.DateTime current_date = GCDateTime.Now;
        bool is_bundle_available = AssetBundleManager.is_available_on_disk(AssetBundle);

        //We need to wait for the bundle to be available before we allow coins to be spawned again.
        // If the current phase is active and we have the bundle, we want to activate it and set the phase to active
        // If the current phase is active and we have the bundle, but it has finished we want to set the phase to claim
        if (is_bundle_available && current_date >= PreviewStartDate && current_date < ClaimEndDate)
        {
            CurrentSeasonalContent = get_seasonal_content(AssetBundle);
            check_for_phase_change();
        }

        // Triggers when the recorded theme differs from the current one (for example Halloween was
        // recorded and Christmas is now active), when there is no theme, or when now is outside
        // [PreviewStartDate, ClaimEndDate). It wipes points, the spawn timer and seasonal coins,
        // then records the current theme.
        if ((m_old_asset_bundle != AssetBundleType.Invalid && m_old_asset_bundle != AssetBundle) || (AssetBundle == AssetBundleType.Invalid || current_date >= ClaimEndDate || current_date < PreviewStartDate))
        {
            LastSpawnDate = new DateTime();
            CoinDropTransformationCount = 0;
            int seasonal_points = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.SeasonalPoints);
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.SeasonalPoints, seasonal_points, PlayerResourceChangeType.SeasonalEventEnded);
            convert_seasonal_coins_to_silver_coins();
            SaveSystemHelper.save_bool(SEASONAL_CONTENT_BUTTON_TUTORIAL_EVENT_OVER_SAVE_KEY, false);
            m_old_asset_bundle = AssetBundle;
        }

        // In the Claim phase coins can no longer be earned, so leftover seasonal coins become
        // silver.
        if (CurrentPhase == EventContentPhase.Claim)
        {
            convert_seasonal_coins_to_silver_coins();
        }

        // Swaps handlers so that the next field load runs the second-run check once.
        ItemStorage.on_collectables_on_field_loaded_event -= on_collectables_on_field_loaded_listener;
        ItemStorage.on_collectables_on_field_loaded_event += on_collectables_on_field_loaded_second_run;
    }

    private void on_collectables_on_field_loaded_second_run()
    {
        //Failsafe in case some coins were able to spawn in the machines before the phase was checked
        if (CurrentPhase != EventContentPhase.Active)
        {
            // Converts again on the next field load in case seasonal coins spawned before the
            // phase was known.
            convert_seasonal_coins_to_silver_coins();
        }

        ItemStorage.on_collectables_on_field_loaded_event -= on_collectables_on_field_loaded_second_run;
    }

    /// <summary>
    /// A prize spawning or falling into the gutter changes whether one can still be acquired
    /// through boosts.
    /// </summary>
    private void on_seasonal_prize_spawned_listener(string metric_id)
    {
        update_can_acquire_via_boosts();
    }

    private void on_seasonal_prize_guttered_listener(string item)
    {
        update_can_acquire_via_boosts();
    }

    private void on_seasonal_prize_collected_listener(ItemCollectable item)
    {
        AssetBundleType theme_type = AssetBundleType.Invalid;
        // The prize's GroupId picks the theme. A known theme always calls show_reward_game, while
        // the hunt itself is queued only if its content resolves.
        if (m_group_id_to_asset_bundle_type.TryGetValue(item.GroupId, out theme_type))
        {
            SeasonalContentBase seasonal_content = get_seasonal_content(theme_type);
            if (seasonal_content != null)
            {
                m_seasonal_content_queue.Enqueue(seasonal_content);
            }
            show_reward_game();
        }
    }

    private void update_can_acquire_via_boosts()
    {
        bool is_valid_machine = false;

        if (CurrentSeasonalContent != null)
        {
            // Uses the loaded machine's identifier when a machine is set, falling back to the last
            // machine played.
            is_valid_machine = CurrentSeasonalContent.is_valid_for_machine(MachineProxy.CurrentMachine != null ? MachineProxy.CurrentMachine.Identifier : MonoBehaviourSingleton<MachineInfo>.Instance.LastMachinePlayed);
        }

        // Acquiring through boosts needs an active bundle, a valid machine and the Active phase.
        CanAcquireViaBoosts = ActiveAssetBundle != AssetBundleType.Invalid && is_valid_machine && CurrentPhase == EventContentPhase.Active;
    }

    protected override void check_for_phase_change()
    {
        base.check_for_phase_change();

        // A preloaded event with nothing left to claim skips the Claim phase and goes straight to
        // Inactive.
        if (CurrentPhase == EventContentPhase.Claim)
        {
            update_has_claimable_reward();
            if (ShowPreloadedEvent && !m_has_claimable_reward.value)
            {
                CurrentPhase = EventContentPhase.Inactive;
            }
        }

        //we want to make sure the coins are removed as soon as possible the first time we enter the shop because the phase changes to inactive
        if (CurrentPhase == EventContentPhase.Inactive && m_field_is_ready && !m_seasonal_coins_removed_from_field)
        {
            m_seasonal_coins_removed_from_field = true;
            convert_seasonal_coins_to_silver_coins();
            SaveSystemHelper.save_bool(SEASONAL_CONTENT_BUTTON_TUTORIAL_EVENT_OVER_SAVE_KEY, false);
        }
    }

    protected override void update_event_visibility()
    {
        if (CurrentSeasonalContent == null)
        {
            m_seasonal_event_visible.value = false;
            return;
        }

        bool preview_active     = CurrentPhase == EventContentPhase.Preview;
        bool active_phase       = CurrentPhase == EventContentPhase.Active;
        bool claim_active       = CurrentPhase == EventContentPhase.Claim;
        // The event is shown in Preview and Active, and in Claim only while something remains
        // claimable; all of these also require unlocking.
        bool active             = IsUnlocked && (preview_active || active_phase || (claim_active && CurrentSeasonalContent.HasClaimableReward));

        m_seasonal_event_visible.value = active;

        if (active)
        {
            // A visible event has its content, so the manual download button and progress
            // indicator are hidden.
            m_show_manual_download_button.value = false;
            m_is_download_in_progress.value     = false;
        }

        if (CurrentSeasonalContent.UIOverrideSettings != null)
        {
            CurrentSeasonalContent.UIOverrideSettings.set_active(active);

            // When the event is hidden, an open objectives screen is closed so that it does not
            // outlive the UI.
            if (!active && m_objectives_screen != null)
            {
                MonoBehaviourSingleton<DialogManager>.Instance.close(m_objectives_screen);
            }
        }
    }

    protected void on_event_over_tutorial_dismissed()
    {
        if (CurrentSeasonalContent != null)
        {
            // The flag is saved before the objectives screen opens so that the tutorial is not
            // shown again.
            SaveSystemHelper.save_bool(SEASONAL_CONTENT_BUTTON_TUTORIAL_EVENT_OVER_SAVE_KEY, true);

            if (CurrentSeasonalContent.HasClaimableReward)
            {
                show_objective_screen();
            }
        }

        // Refreshed even without content so that the UI catches up after the tutorial.
        update_event_visibility();
        update_active_asset_bundle();
    }

    protected override void update_phase()
    {
        base.update_phase();

        // Seasonal points stop being the offer packs' secondary currency outside the Active phase.
        if (CurrentPhase != EventContentPhase.Active)
        {
            MonoBehaviourSingleton<OfferPackManager>.Instance.clear_current_secondary_currency_type(PlayerResourceType.SeasonalPoints);
        }

        if (CurrentPhase == EventContentPhase.Claim)
        {
            convert_seasonal_coins_to_silver_coins();
        }

        update_can_acquire_via_boosts();
        // Same pulse rule as update_has_claimable_reward, applied with the new phase.
        m_pulse_seasonal_hud_button.value = m_has_claimable_reward.value || CurrentPhase == EventContentPhase.Preview || CurrentPhase == EventContentPhase.Claim;


        if (on_phase_changed_event != null)
        {
            on_phase_changed_event();
        }
    }

    /// <summary>
    /// After the base start handling, this refreshes the claim state, sets seasonal points as the
    /// offer currency when an atlas exists, and sends the started event once per start date.
    /// </summary>
    protected override void process_event_started()
    {
        base.process_event_started();
        update_has_claimable_reward();

        if (CurrentSeasonalContent != null && CurrentSeasonalContent.Atlas != null)
        {
            MonoBehaviourSingleton<OfferPackManager>.Instance.set_current_secondary_currency_type(PlayerResourceType.SeasonalPoints, this.CurrentSeasonalContent.Atlas, CurrentSeasonalContent.PointSpriteName);
        }

        // The key is the start date value followed by "SeasonalEventStartedSent", and the flag
        // defaults to false when missing.
        bool sent_event = SaveSystemHelper.load_bool(ABVariables.SEASONAL_CONTENT_DETAILS_START_DATE.Value + SEASONAL_CONTENT_EVENT_STARTED_SENT_SAVE_KEY, false);
        if (CurrentSeasonalContent != null && !sent_event)
        {
            if (on_event_started_event != null)
            {
                on_event_started_event(CurrentSeasonalContent.ThemeType.ToString());
            }

            SaveSystemHelper.save_bool(ABVariables.SEASONAL_CONTENT_DETAILS_START_DATE.Value + SEASONAL_CONTENT_EVENT_STARTED_SENT_SAVE_KEY, true);

            // The first daily prize is spawned right away only if the current machine is valid for
            // this content.
            if (CurrentSeasonalContent.is_valid_for_machine(MachineProxy.CurrentMachine.MachineNameEnum))
            {
                spawn_daily_seasonal_prize();
            }
        }
    }

    protected override void process_event_over()
    {
        // Points are removed and the tutorial flag reset before the null check, so these steps run
        // even with no current content.
        CoinDropTransformationCount = 0;
        int seasonal_points = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.SeasonalPoints);
        MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.SeasonalPoints, seasonal_points, PlayerResourceChangeType.SeasonalEventEnded);
        SaveSystemHelper.save_bool(SEASONAL_CONTENT_BUTTON_TUTORIAL_EVENT_OVER_SAVE_KEY, false);

        if (CurrentSeasonalContent == null)
        {
            return;
        }

        // Builds "tier.objective," entries with 1-based numbers, using 0 for a tier's own reward.
        // For example, tier 1 rewarded plus objective 2 of tier 2 gives "1.0,2.2," with the
        // trailing comma kept.
        string claimed_tiers = string.Empty;
        for (int j = 0; j < CurrentSeasonalContent.Tiers.Length; j++)
        {
            SeasonalContentObjectiveTier tier = CurrentSeasonalContent.Tiers[j];
            if (tier.HasBeenRewarded)
            {
                claimed_tiers += string.Format("{0}.0,", j + 1);
            }

            for (int k = 0; k < tier.Objectives.Length; k++)
            {
                SeasonalContentObjective objective = tier.Objectives[k];
                if (objective.HasBeenRewarded)
                {
                    claimed_tiers += string.Format("{0}.{1},", j + 1, k + 1);
                }
            }
        }

        if (on_event_over_event != null)
        {
            on_event_over_event(CurrentSeasonalContent.ThemeType.ToString(), claimed_tiers, seasonal_points);
        }

        if (m_objectives_screen != null)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.close(m_objectives_screen);
        }
        // Clearing the content also clears every published display value.
        CurrentSeasonalContent = null;

        // Ending a preloaded event marks it as shown, clears the spawn timer, reloads the regular
        // event data and queues that bundle's download.
        if (ShowPreloadedEvent)
        {
            ShowPreloadedEvent = false;
            SaveSystemHelper.save_bool(string.Format(PRELOADED_EVENT_HAS_BEEN_SHOWN_SAVE_KEY, AssetBundle), true);
            LastSpawnDate = new DateTime();
            load_event_data_from_leanplum();
            add_current_asset_bundle_to_auto_download();
        }
    }

    private void show_manual_download_dialog(int index_in, GameObject object_in)
    {
        m_manual_download_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_manual_download_dialog_resource_id);
    }

    private void on_manual_download_click_listener(int index_in, GameObject object_in)
    {
        // With the failure switch set, no download starts, and the failure listener is called
        // after 3 seconds with a caching error instead.
        if (!m_fake_download_failure)
        {
            AssetBundleManager.download_asset_bundle(AssetBundle);
            m_is_download_in_progress.value = AssetBundleManager.is_download_in_progress(AssetBundle);
        }
        else
        {
            GameHelper.wait_to_call(this, () =>
            {
                on_bundle_download_failed_listener(AssetBundleManager.get_asset_bundle_id(AssetBundle), DownloadManager.ErrorStatus.CACHING_ENABLED_FAILED);
            }, 3.0f);
        }

        // Any earlier failure state is cleared on each click, whichever path was taken.
        m_download_has_failed.value = false;
    }

    private void on_player_resource_changed_listener(PlayerResourceType resource_type, int amount, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
    {
        // Only real changes to seasonal points refresh the mirror and the claim state.
        if (resource_type == PlayerResourceType.SeasonalPoints && delta != 0)
        {
            m_seasonal_points.value = SeasonalPoints;
            update_has_claimable_reward();
        }
    }

    private void on_coin_landed_listener(Coin coin)
    {
        // Only gold coins landing during the Active phase, outside the Casino machine, can
        // transform.
        if (CurrentPhase != EventContentManager.EventContentPhase.Active || coin.CoinType != "Gold" || MachineProxy.CurrentMachineNameEnum == MachineNames.Casino)
        {
            return;
        }

        if (CurrentSeasonalContent == null)
        {
            return;
        }

        float transform_seasonal_coin_chance = ABVariables.SEASONAL_CONTENT_DETAILS_GAMEPLAY_DROP_TRANSFORM_CHANCE.Value;

        // Example with a limit of 5: coins 1 to 5 roll with the normal chance; once the count
        // reaches 5, every later coin rolls with the post-limit chance until reset_spawn.
        if (CoinDropTransformationCount >= ABVariables.SEASONAL_CONTENT_DETAILS_GAMEPLAY_DROP_TRANSFORM_LIMIT.Value)
        {
            transform_seasonal_coin_chance = ABVariables.SEASONAL_CONTENT_DETAILS_GAMEPLAY_DROP_TRANSFORM_POST_LIMIT_CHANCE.Value;
        }

        if (UnityHelper.get_random_chance_from_0_to_1(transform_seasonal_coin_chance))
        {
            // The coin is swapped for the machine's "Seasonal" prefab, and only successful rolls
            // increase the count.
            CoinConverter.convert_coin_to_special(coin, MachineProxy.CurrentMachine.get_coin_prefab_from_type("Seasonal"), true, Coin.CoinSpawnType.Seasonal);
            CoinDropTransformationCount++;
        }
    }

    private void on_reward_claimed_listener()
    {
        update_event_visibility();
        update_has_claimable_reward();
    }

    private void on_music_overridden_listener()
    {
        // -1 matches no bundle value, so no theme music is chosen while other music plays.
        m_music_playing_for_theme.value = -1;
        m_is_music_overridden = true;
    }

    private void on_overriding_music_stopped_listener()
    {
        // Restores from AssetBundle rather than ActiveAssetBundle, unlike
        // update_active_asset_bundle.
        m_music_playing_for_theme.value = (int)AssetBundle;
        m_is_music_overridden = false;
    }

    public void convert_seasonal_coins_to_silver_coins()
    {
        //This gets all active seasonal coins AND seasonal drops in the dozer to convert to silver coins
        Singleton<ItemBurst>.Instance.apply(s_coin_burst_effect_seasonal_end);
    }

    public void show_reward_game()
    {
        // If a coroutine is already running, it will pick up the newly queued hunt.
        if (!m_show_game_coroutine_running)
        {
            StartCoroutine(show_reward_game_coroutine());
        }
    }

    /// <summary>
    /// Polls once per second. show_reward_game_internal dequeues only when ReadyForPlay holds, so
    /// the loop waits until the screen is free and ends once the queue is empty.
    /// </summary>
    private IEnumerator show_reward_game_coroutine()
    {
        m_show_game_coroutine_running = true;
        YieldInstruction yield_instruction = new WaitForSeconds(1.0f);
        while (m_seasonal_content_queue.Count > 0)
        {
            show_reward_game_internal();
            yield return yield_instruction;
        }

        m_show_game_coroutine_running = false;
    }

    public bool ReadyForPlay
    {
        get
        {
            // Requires the main screen, no running minigame, a queued hunt, finished reward
            // spawns, no dialogs, an unlocked and steady screen, an unpaused time scale and no
            // tutorial.
            return Menus.CurrentScreen == ScreenType.Main && !IsRewardMiniGameActive && m_seasonal_content_queue.Count > 0 && m_minigame_rewards_spawn_done && MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs == 0
                    && !Menus.IsScreenLocked && !Menus.IsScreenChanging && !Mathf.Approximately(Time.timeScale, 0.0f) && !MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing;
        }
    }

    private void show_reward_game_internal()
    {
        if (ReadyForPlay)
        {
            MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.disable_banner();

            // The screen lock, disabled popups and machine pause are undone in
            // on_reward_dialog_destroyed_listener.
            Menus.IsScreenLocked = true;
            MonoBehaviourSingleton<PopupManager>.Instance.disable_popups();

            m_minigame_seasonal_content = m_seasonal_content_queue.Dequeue();
            m_minigame_dialog = m_minigame_seasonal_content.open_reward_minigame();
            // Cleared until the content reports that its rewards finished spawning, so the next
            // hunt waits for them.
            m_minigame_rewards_spawn_done = false;
            m_minigame_dialog.GetComponent<DialogBase>().on_destroy_event += on_reward_dialog_destroyed_listener;
            MachineProxy.CurrentMachine.pause(true, false, "SeasonalContentShowRewardGame");
        }
    }

    private void on_minigame_rewards_spawn_completed_listener()
    {
        m_minigame_rewards_spawn_done = true;
    }

    public void show_objective_screen()
    {
        if (CurrentSeasonalContent != null)
        {
            // In Preview only the preview dialog opens; otherwise the objectives screen opens
            // unless rewards are still spawning.
            if (CurrentPhase == EventContentPhase.Preview)
            {
                m_preview_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_seasonal_content_preview_dialog);
            }
            else if (!CurrentSeasonalContent.RewardsAreSpawning)
            {
                // Each of these changes is reversed in on_objectives_dialog_destroyed_listener
                // when the screen is destroyed.
                Menus.IsScreenLocked = true;
                MonoBehaviourSingleton<RateUsSystem>.Instance.IsEnabled= false;
                MonoBehaviourSingleton<HUDManager>.Instance.hide_hud();
                MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeEnabled = false;
                MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.disable_banner();
                MachineProxy.CurrentMachine.activate_flush_surface(true);
                MonoBehaviourSingleton<PopupManager>.Instance.disable_popups();
                m_objectives_screen = CurrentSeasonalContent.open_objectives_screen();
                m_objectives_screen.GetComponent<DialogBase>().on_destroy_event += on_objectives_dialog_destroyed_listener;
                MachineProxy.CurrentMachine.pause(true, false, "SeasonalContentShowObjectiveScreen");
            }
        }
    }

    /// <summary>
    /// Adapts the callback registry's signature to the parameterless method.
    /// </summary>
    private void show_objective_screen(int index_in, GameObject object_in)
    {
        show_objective_screen();
    }

    public override void load()
    {
        // -1 restores as no theme when nothing was saved; the regen settings default to 0.
        AssetBundle = (AssetBundleType)SaveSystemHelper.get_int(SEASONAL_CONTENT_LAST_THEME_SAVE_KEY, -1);
        LastSpawnDate = SaveSystemHelper.get_date(SEASONAL_CONTENT_DAILY_SPAWN_RESET_DATE_SAVE_KEY);
        CoinDropTransformationCount = SaveSystemHelper.get_int(SEASONAL_CONTENT_COIN_DROP_TRANSFORMATION_COUNT_SAVE_KEY, 0);
        s_coin_regen_rate_offline_seconds = SaveSystemHelper.get_int(SEASONAL_CONTENT_COIN_REGEN_RATE_OFFLINE_SECONDS_SAVE_KEY, 0);
        s_coin_regen_rate_online_seconds = SaveSystemHelper.get_int(SEASONAL_CONTENT_COIN_REGEN_RATE_ONLINE_SECONDS_SAVE_KEY, 0);
        s_coin_regen_limit = SaveSystemHelper.get_int(SEASONAL_CONTENT_COIN_REGEN_LIMIT, 0);

        // Restoring the queue loads bundle definitions, so it waits for the download system to be
        // ready.
        if (DownloadManager.Instance.IsSystemReady)
        {
            load_hunt_queue();
        }
        else
        {
            DownloadManager.on_system_ready_event += load_hunt_queue;
        }
    }

    private void load_hunt_queue()
    {
        // Removing the handler is harmless when it was never added, so both load paths can share
        // this method.
        DownloadManager.on_system_ready_event -= load_hunt_queue;
        // An empty saved string splits into one empty entry, which fails int.TryParse and is
        // skipped.
        string[] saved_hunt_queue               = SaveSystemHelper.get_string(SEASONAL_CONTENT_CURRENT_GAME_THEME_TYPES_SAVE_KEY).Split("|"[0]);

        for (int i = 0; i < saved_hunt_queue.Length; ++i)
        {
            int theme_value;
            if (!int.TryParse(saved_hunt_queue[i], out theme_value))
            {
                continue;
            }

            AssetBundleType event_type = (AssetBundleType)theme_value;

            if (event_type == AssetBundleType.Invalid)
            {
                continue;
            }

            SeasonalContentBase seasonal_content = get_seasonal_content(event_type);

            if (seasonal_content != null)
            {
                m_seasonal_content_queue.Enqueue(seasonal_content);
            }
        }

        if (m_seasonal_content_queue.Count > 0)
        {
            // Only the head of the queue restores its game state, matching save, which writes the
            // minigame in progress first and saves its state.
            m_seasonal_content_queue.Peek().load_game_state();
        }
    }

    protected override void save()
    {
        SaveSystemHelper.set_int  (SEASONAL_CONTENT_LAST_THEME_SAVE_KEY, (int)AssetBundle);
        SaveSystemHelper.set_date (SEASONAL_CONTENT_DAILY_SPAWN_RESET_DATE_SAVE_KEY, LastSpawnDate);
        SaveSystemHelper.set_int  (SEASONAL_CONTENT_COIN_DROP_TRANSFORMATION_COUNT_SAVE_KEY, CoinDropTransformationCount);

        // One extra slot is reserved for the minigame in progress.
        string[] hunt_queue = new string[1 + m_seasonal_content_queue.Count];
        int hunt_queue_count = 0;

        if (m_minigame_seasonal_content != null)
        {
            hunt_queue[hunt_queue_count++] = ((int)m_minigame_seasonal_content.ThemeType).ToString();
        }

        // Each entry is dequeued and enqueued again, which rotates the queue back to its original
        // order while reading it.
        for (int i = 0; i < m_seasonal_content_queue.Count; ++i)
        {
            SeasonalContentBase seasonal_content = m_seasonal_content_queue.Dequeue();

            if (seasonal_content != null)
            {
                hunt_queue[hunt_queue_count++] = ((int)seasonal_content.ThemeType).ToString();
                m_seasonal_content_queue.Enqueue(seasonal_content);
            }
        }

        // Only the filled slots are joined, so an empty queue saves as an empty string.
        SaveSystemHelper.set_string(SEASONAL_CONTENT_CURRENT_GAME_THEME_TYPES_SAVE_KEY, string.Join("|", hunt_queue, 0, hunt_queue_count));
        SaveSystemHelper.set_int(SEASONAL_CONTENT_COIN_REGEN_RATE_OFFLINE_SECONDS_SAVE_KEY, s_coin_regen_rate_offline_seconds);
        SaveSystemHelper.set_int(SEASONAL_CONTENT_COIN_REGEN_RATE_ONLINE_SECONDS_SAVE_KEY, s_coin_regen_rate_online_seconds);
        SaveSystemHelper.set_int(SEASONAL_CONTENT_COIN_REGEN_LIMIT, s_coin_regen_limit);

        if (m_minigame_seasonal_content != null)
        {
            // Only the running minigame saves detailed state, and load_hunt_queue restores it as
            // the queue head.
            m_minigame_seasonal_content.save_game_state();

        }
    }

    public void on_hardware_back_button_pressed()
    {
        // take a back press input and close
        if (MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.IsDialogOpen)
        {
            MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.close();
        }
        else if (DialogShop.IsVisible)
        {
            DialogShop.close_shop();
        }
    }

    /// <summary>
    /// Reverses what show_reward_game_internal set up, so the next queued hunt can become ready.
    /// </summary>
    private void on_reward_dialog_destroyed_listener(DialogBase dialog)
    {
        Menus.IsScreenLocked = false;
       
        m_minigame_seasonal_content = null;
        m_minigame_dialog = null;

        MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner(false);
        MachineProxy.CurrentMachine.pause(false, false, "SeasonalContentShowRewardGame");
    }

    /// <summary>
    /// Reverses the HUD, shake, ad, flush surface and pause changes made in show_objective_screen,
    /// then drops the claimed rewards onto the field.
    /// </summary>
    private void on_objectives_dialog_destroyed_listener(DialogBase dialog)
    {
        Menus.IsScreenLocked = false;
        MonoBehaviourSingleton<RateUsSystem>.Instance.IsEnabled = true;
        MonoBehaviourSingleton<HUDManager>.Instance.show_hud();
        MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeEnabled = true;
        MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner(true);
        MachineProxy.CurrentMachine.activate_flush_surface(false);

        if (CurrentSeasonalContent != null)
        {
            CurrentSeasonalContent.drop_objective_rewards();
        }

        MachineProxy.CurrentMachine.pause(false, false, "SeasonalContentShowObjectiveScreen");
        m_objectives_screen = null;
    }

    protected override void on_machine_loaded_listener(Machine machine, string load_type)
    {
        // Availability is refreshed for the new machine before the base handling, then the
        // event-over tutorial is checked for it.
        update_can_acquire_via_boosts();
        base.on_machine_loaded_listener(machine, load_type);
        try_show_event_over_ftue(machine.MachineNameEnum);
    }

    #region FTUEListeners
    /// <summary>
    /// Called after the SeasonStarted title bar is dismissed
    /// </summary>
    protected void on_event_content_tutorial_dismissed()
    {
        // The per-theme flag is saved, then the objectives screen opens.
        if (CurrentSeasonalContent != null)
        {
            SaveSystemHelper.save_bool(CurrentSeasonalContent.SeasonalContentButtonTutorialSaveKey, true);
            show_objective_screen();
        }
    }
    #endregion
    #region DebugMethods

    /// <summary>
    /// Calls to this method are compiled in only when DEBUG or UNITY_EDITOR is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void debug_clear_all_claimed_rewards()
    {
        if (CurrentSeasonalContent != null)
        {
            for (int i = 0; i < CurrentSeasonalContent.Tiers.Length; ++i)
            {
            }

            save();
        }
    }

    /// <summary>
    /// Also debug-only; it claims every claimable objective of each tier before checking the tier
    /// itself, then drops the rewards.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void debug_force_claim_all_rewards()
    {
        if (CurrentSeasonalContent != null)
        {
            for (int i = 0; i < CurrentSeasonalContent.Tiers.Length; ++i)
            {
                SeasonalContentObjectiveTier tier = CurrentSeasonalContent.Tiers[i];
                for (int j = 0; j < tier.Objectives.Length; ++j)
                {
                    SeasonalContentObjective objective = tier.Objectives[j];
                    if (objective.IsClaimable)
                    {
                        objective.claim();
                    }
                }

                if (tier.IsClaimable)
                {
                    tier.claim();
                }
            }

            CurrentSeasonalContent.drop_objective_rewards();
        }
    }

    #endregion
}
