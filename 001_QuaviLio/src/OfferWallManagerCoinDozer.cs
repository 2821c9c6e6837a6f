/*
 * Routes players who want free coins or premium currency either to a rewarded video or to an
 * external offer wall, and grants the matching currency afterwards. init subscribes the listeners
 * and creates the named-value handles that the availability properties read, and
 * update_video_availability recomputes those flags whenever a video or dialog event arrives.
 * show_offerwall only records the placement and raises a flag; Update later opens the wall behind
 * a loading blocker that the dismissed, failed or timeout paths remove. m_reward_type is set
 * before each video is requested and read by on_video_complete_listener to pick the payout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OfferWallManagerCoinDozer : MonoBehaviourSingleton<OfferWallManagerCoinDozer>, INamedValueProvider
{
    public bool IsTutorialEnabled { get; set; }
    public bool IsVideoTutorialEnabled { get; set; }
    public bool ForceTutorialVideoFail { get; set; }

    /// <summary>
    /// Setting true while no blocker exists pauses the machine, creates the blocker under the UI
    /// camera and starts the timeout coroutine; setting false destroys it and unpauses. Setting the
    /// value it already has does nothing, so pause and unpause stay paired.
    /// </summary>
    public bool IsLoadingScreenDisplayed
    {
        get { return m_loading_screen != null; }
        set
        {
            if (value == true && m_loading_screen == null)
            {
                MachineProxy.CurrentMachine.pause(true, false, "OfferWallLoading");
                m_loading_screen = MonoBehaviourSingleton<ResourceManager>.Instance.create(m_loading_screen_blocker_resource_id, UICamera.mainCamera.transform, true);
                StartCoroutine(check_video_loading_screen_timeout());
            }

            if (value == false && m_loading_screen != null)
            {
                GameObject.Destroy(m_loading_screen);
                MachineProxy.CurrentMachine.pause(false, false, "OfferWallLoading");
                // Stops the pending timeout coroutine so it cannot clear a later blocker; this
                // also stops any other coroutine running on this component.
                StopAllCoroutines();
            }
        }
    }

    public bool IsPremiumOfferwallUnlocked
    {
        // True once the current level reaches the ABVariables threshold, e.g. threshold 10 and
        // level 10 gives true, level 9 gives false.
        get { return (ABVariables.PREMIUM_OFFERWALL_UNLOCK_LEVEL.Value <= MonoBehaviourSingleton<Progression>.Instance.CurrentLevel); }
    }

    public bool IsPrimaryOfferwallUnlocked
    {
        get { return (ABVariables.PRIMARY_OFFERWALL_UNLOCK_LEVEL.Value <= MonoBehaviourSingleton<Progression>.Instance.CurrentLevel); }
    }

    /// <summary>
    /// These wrap the registry handles created in register_named_values, so that call must have run
    /// before any of them is read or written.
    /// </summary>
    public bool IsFreePremiumVideoAvailable { get { return m_free_premium_video_available.get_value(); } set { m_free_premium_video_available.set_value(value); } }
    public bool IsFreePrimaryVideoAvailable { get { return m_free_primary_video_available.get_value(); } private set { m_free_primary_video_available.set_value(value); } }
    public bool IsFreePremiumAvailable { get { return m_free_premium_available.get_value(); } private set { m_free_premium_available.set_value(value); } }
    public bool IsFreePrimaryAvailable { get { return m_free_primary_available.get_value(); } private set { m_free_primary_available.set_value(value); } }

    private const string OLD_TAPJOY_PLAYER_PREF_KEY = "tj_coins_rec";
    private const float STATUS_MESSAGE_DURATION = 5.0f;
    private const string LAST_PLACEMENT_SAVE_KEY = "OfferWallManagerCoinDozer::LastPlacement";
    private const string ALLOW_OFFER_WALL_TUTORIALS_SAVE_KEY = "AllowOfferWallTutorials";

    /// <summary>
    /// Levels whose completion is reported by on_level_change_listener; they must stay sorted
    /// ascending, because the loop stops at the first entry above the current level and the early
    /// return compares against the last entry.
    /// </summary>
    private readonly int[] PPE_EVENT_PROGRESSION_LEVELS = new int[] { 8, 25 };
    private const string PPE_EVENT_PROGRESSION_LEVEL_ID_FORMAT = "level_{0}_complete";

    [SerializeField] private ResourceID m_loading_screen_blocker_resource_id = default(ResourceID);
    [SerializeField] private ResourceID m_video_failed_dialog = default(ResourceID);
    [SerializeField] private TutorialPrompt m_primary_offerwall_start_tutorial = default(TutorialPrompt);
    [SerializeField] private TutorialPrompt m_primary_offerwall_video_tutorial = default(TutorialPrompt);
    [SerializeField] private TutorialPrompt m_premium_offerwall_start_tutorial = default(TutorialPrompt);
    [SerializeField] private TutorialPrompt m_premium_offerwall_video_tutorial = default(TutorialPrompt);
    /// <summary>
    /// Seconds the loading blocker may stay up before check_video_loading_screen_timeout clears it.
    /// </summary>
    [SerializeField] private float m_loading_screen_timeout_seconds = 30.0f;
    [SerializeField] private int m_premium_currency_video_reward_amt = 3;
    [SerializeField] private int m_primary_currency_video_reward_amt = 15;

    public const string COINS_PROVIDER_NAME = "Tapjoy";
    public const string PREMIUM_CURRENCY_PROVIDER_NAME = "IronSource";
    public const string PRIMARY_OFFERWALL = "FreeCoins";
    public const string PREMIUM_OFFERWALL = "FreePremiumCurrency";

    public static event System.Action<string, int> on_offer_wall_reward_granted_event;
    public static event System.Action on_primary_video_tutorial_event;

    /// <summary>
    /// Set by show_offerwall and consumed on the next Update, which opens the wall.
    /// </summary>
    private bool m_show_offerwall = false;
    /// <summary>
    /// Placement name passed to AdSystem and reported with offer-wall rewards; it is persisted
    /// under LAST_PLACEMENT_SAVE_KEY and reloaded in init, so it survives a restart.
    /// </summary>
    private string m_current_offer_wall_placement = string.Empty;
    private GameObject m_loading_screen = null;
    private bool m_primary_currency_tutorials_added = false;
    private bool m_premium_currency_tutorials_added = false;
    /// <summary>
    /// Chosen right before a video is requested and read when on_video_complete_listener runs to
    /// decide which currency and amount to grant.
    /// </summary>
    private IncentiveRewardType m_reward_type;
    private NamedValueBool m_free_premium_available;
    private NamedValueBool m_free_primary_available;
    private NamedValueBool m_free_primary_video_available;
    private NamedValueBool m_free_premium_video_available;

    /// <summary>
    /// Subscribes the listeners and creates the named values. Call it once, because each call adds
    /// another subscription to every event.
    /// </summary>
    public void init()
    {
        StopwatchHelper.Start(string.Empty);

        Progression.on_level_change_event += on_level_change_listener;
        AdSystem.OnRewardGrantedEvent += reward_granted_listener;

        // New players get tutorial permission saved as true; existing players keep whatever was
        // saved, defaulting to false, so both tutorial flags stay off for them unless already
        // allowed.
        if (StateScript.IsNewPlayer == true)
        {
            SaveSystemHelper.save_bool(ALLOW_OFFER_WALL_TUTORIALS_SAVE_KEY, true);
        }

        if (SaveSystemHelper.load_bool(ALLOW_OFFER_WALL_TUTORIALS_SAVE_KEY, false) == true)
        {
            IsTutorialEnabled = ABVariables.OFFERWALL_TUTORIAL_ENABLED.Value;
            IsVideoTutorialEnabled = ABVariables.OFFERWALL_TUTORIAL_FAKE_ENABLED.Value;
        }

        // Created before the video, availability and dialog listeners are subscribed, because
        // those listeners write through the IsFree properties.
        register_named_values();

        IncentiveManager.on_video_complete_event += on_any_video_complete_listener;
        IncentiveManager.on_video_available_updated_event += on_video_available_updated_listener;

        BonusItemSlideInButtonsManager.on_bonus_button_shown_event += on_bonus_button_shown_listener;
        IncentiveRewardFakeOfferwallPremium.on_video_complete_event += on_video_complete_listener;
        IncentiveRewardFakeOfferwallPremium.on_video_failed_event += on_video_failed_listener;

        IncentiveRewardFakeOfferwallPrimary.on_video_complete_event += on_video_complete_listener;
        IncentiveRewardFakeOfferwallPrimary.on_video_failed_event += on_video_failed_listener;

        IncentiveRewardOfferwallReplacementPremiumCurrency.on_video_complete_event += on_video_complete_listener;
        IncentiveRewardOfferwallReplacementPremiumCurrency.on_video_failed_event += on_video_failed_listener;

        IncentiveRewardOfferwallReplacementPrimaryCurrency.on_video_complete_event += on_video_complete_listener;
        IncentiveRewardOfferwallReplacementPrimaryCurrency.on_video_failed_event += on_video_failed_listener;
        m_current_offer_wall_placement = SaveSystemHelper.get_string(LAST_PLACEMENT_SAVE_KEY, string.Empty);
        DialogManager.on_dialog_opened_event += on_dialog_opened_listener;
        StopwatchHelper.Stop(string.Empty);
    }

    /// <summary>
    /// Publishes the two video reward amounts and creates the four availability flags, all false
    /// until update_video_availability runs; the handles are kept so the properties can read and
    /// update them.
    /// </summary>
    public void register_named_values()
    {
        NamedValueRegistry.Root.set_int("OfferWallManager.FTUEFreePrimary", m_primary_currency_video_reward_amt);
        NamedValueRegistry.Root.set_int("OfferWallManager.FTUEFreePremium", m_premium_currency_video_reward_amt);
        m_free_premium_video_available = NamedValueRegistry.Root.set_bool("OfferwallManager.IsFreePremiumVideoAvailable", false);
        m_free_primary_video_available = NamedValueRegistry.Root.set_bool("OfferwallManager.IsFreePrimaryVideoAvailable", false);
        m_free_premium_available = NamedValueRegistry.Root.set_bool("OfferwallManager.IsFreePremiumAvailable", false);
        m_free_primary_available = NamedValueRegistry.Root.set_bool("OfferwallManager.IsFreePrimaryAvailable", false);
    }

    /// <summary>
    /// Records the request rather than opening anything; the opening happens in Update. The two
    /// menu placements first mark both tutorials of their currency as shown, so those tutorials are
    /// not offered again.
    /// </summary>
    public void show_offerwall(OfferWallPlacement placement)
    {
        if (placement == OfferWallPlacement.MenuFreeCoins)
        {
            MonoBehaviourSingleton<TutorialManager>.Instance.set_has_been_shown(m_primary_offerwall_start_tutorial, true);
            MonoBehaviourSingleton<TutorialManager>.Instance.set_has_been_shown(m_primary_offerwall_video_tutorial, true);
        }

        if (placement == OfferWallPlacement.MenuFreePremiumCurrency)
        {
            MonoBehaviourSingleton<TutorialManager>.Instance.set_has_been_shown(m_premium_offerwall_start_tutorial, true);
            MonoBehaviourSingleton<TutorialManager>.Instance.set_has_been_shown(m_premium_offerwall_video_tutorial, true);
        }

        // Non-placements stop here, before any video or wall is chosen.
        if (placement == OfferWallPlacement.Invalid || placement == OfferWallPlacement.None || placement == OfferWallPlacement.FreePremiumCurrencyIndex)
        {
            return;
        }

        // Values below 100 are treated as primary-currency placements and values above 100 as
        // premium ones. When the matching rewarded video is available it replaces the wall, and
        // m_reward_type routes the completion payout. A value of exactly 100, or an unavailable
        // video, falls through to the wall.
        if ((int)placement < 100)
        {
            if (IsFreePrimaryVideoAvailable == true)
            {
                m_reward_type = IncentiveRewardType.OfferwallReplacementPrimaryCurrency;
                MonoBehaviourSingleton<IncentiveManager>.Instance.show_incentivized(IncentVideoPlacement.FreePrimary, IncentiveRewardType.OfferwallReplacementPrimaryCurrency);
                return;
            }
        }
        else if ((int)placement > 100)
        {
            if (IsFreePremiumVideoAvailable == true)
            {
                m_reward_type = IncentiveRewardType.OfferwallReplacementPremiumCurrency;
                MonoBehaviourSingleton<IncentiveManager>.Instance.show_incentivized(IncentVideoPlacement.FreePremium, IncentiveRewardType.OfferwallReplacementPremiumCurrency);
                return;
            }
        }

        // The placement is persisted before the flag is raised, so it is already saved when the
        // wall opens.
        m_current_offer_wall_placement = placement.ToString();
        SaveSystemHelper.set_string(LAST_PLACEMENT_SAVE_KEY, m_current_offer_wall_placement);
        m_show_offerwall = true;
    }

    /// <summary>
    /// Registers the start tutorial and, when video tutorials are on, the video tutorial, each with
    /// its dismissal callback. The flag keeps repeated bonus-button shows from registering them
    /// twice.
    /// </summary>
    private void add_primary_currency_tutorials()
    {
        if (m_primary_currency_tutorials_added == false)
        {
            MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_primary_offerwall_start_tutorial, on_primary_offerwall_tutorial_start_dismissed);

            if (IsVideoTutorialEnabled == true)
            {
                MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_primary_offerwall_video_tutorial, on_primary_video_tutorial_dismissed);
            }

            m_primary_currency_tutorials_added = true;
        }
    }

    private void add_premium_currency_tutorials()
    {
        if (m_premium_currency_tutorials_added == false)
        {
            MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_premium_offerwall_start_tutorial, on_premium_offerwall_tutorial_start_dismissed);

            if (IsVideoTutorialEnabled == true)
            {
                MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_premium_offerwall_video_tutorial, on_premium_video_tutorial_dismissed);
            }

            m_premium_currency_tutorials_added = true;
        }
    }

    /// <summary>
    /// Starts the tutorial chain: start tutorial, then on dismissal either the video tutorial or
    /// the real wall. The button id decides which currency's chain runs.
    /// </summary>
    private void on_bonus_button_shown_listener(string button_id)
    {
        if (IsTutorialEnabled == false)
        {
            return;
        }

        if (button_id == PRIMARY_OFFERWALL)
        {
            add_primary_currency_tutorials();
            MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_primary_offerwall_start_tutorial);
        }
        else if (button_id == PREMIUM_OFFERWALL)
        {
            add_premium_currency_tutorials();
            MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_premium_offerwall_start_tutorial);
        }
    }

    /// <summary>
    /// With video tutorials on, the chain continues to the video prompt. Otherwise the bonus button
    /// is hidden and the primary wall is requested directly.
    /// </summary>
    private void on_primary_offerwall_tutorial_start_dismissed()
    {
        if (IsVideoTutorialEnabled == true)
        {
            MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_primary_offerwall_video_tutorial);
        }
        else
        {
            MonoBehaviourSingleton<BonusItemSlideInButtonsManager>.Instance.hide_bonus_button_immediate(PRIMARY_OFFERWALL);           
            show_offerwall(OfferWallPlacement.MenuFreeCoins);
        }
    }

    /// <summary>
    /// Sets the fake reward type before the video is requested, so on_video_complete_listener
    /// grants the primary tutorial amount.
    /// </summary>
    private void on_primary_video_tutorial_dismissed()
    {
        m_reward_type = IncentiveRewardType.FakeOfferwallPrimary;

        if (on_primary_video_tutorial_event != null)
        {
            on_primary_video_tutorial_event();
        }

        watch_tutorial_video();
    }

    private void on_premium_offerwall_tutorial_start_dismissed()
    {
        if (IsVideoTutorialEnabled == true)
        {
            MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_premium_offerwall_video_tutorial);
        }
        else
        {
            MonoBehaviourSingleton<BonusItemSlideInButtonsManager>.Instance.hide_bonus_button_immediate(PREMIUM_OFFERWALL);
            show_offerwall(OfferWallPlacement.MenuFreePremiumCurrency);
        }
    }

    private void on_premium_video_tutorial_dismissed()
    {
        m_reward_type = IncentiveRewardType.FakeOfferwallPremium;
        watch_tutorial_video();
    }

    /// <summary>
    /// Offline players see a message and no video is requested, so m_reward_type stays set but no
    /// payout follows. ForceTutorialVideoFail goes straight to the failure path without contacting
    /// the incentive manager.
    /// </summary>
    private void watch_tutorial_video()
    {
        if (NetworkStateManager.isConnected == false)
        {
            StatusMessage.show_message("Internet Connection Required", 3.0f);
            return;
        }

        if (ForceTutorialVideoFail == false)
        {
            MonoBehaviourSingleton<IncentiveManager>.Instance.show_incentivized(IncentVideoPlacement.FTUE, m_reward_type);
        }
        else
        {
            on_video_failed_listener();
        }
    }

    /// <summary>
    /// Completion events from four reward classes all land here, and the payout is chosen from
    /// m_reward_type, not from which event fired. Tutorial types pay the serialized amounts
    /// (defaults 15 coins, 3 premium), and replacement types pay the ABVariables amounts. Any other
    /// type pays nothing but still refreshes availability.
    /// </summary>
    private void on_video_complete_listener()
    {
        if (m_reward_type == IncentiveRewardType.FakeOfferwallPrimary)
        {
            MonoBehaviourSingleton<FlyoffManager>.Instance.show_main_screen_primary_flyoff(m_primary_currency_video_reward_amt, MonoBehaviourSingleton<TutorialManager>.Instance.transform.position);
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PrimaryCurrency, m_primary_currency_video_reward_amt, PlayerResourceChangeType.AddCoinsIncentive, "FakeOfferWall");

            string status_message = string.Format("+{0} Free Coins!", m_primary_currency_video_reward_amt);
            StatusMessage.show_message(status_message, STATUS_MESSAGE_DURATION);
            MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.Sell);
        }
        else if (m_reward_type == IncentiveRewardType.FakeOfferwallPremium)
        {
            MonoBehaviourSingleton<FlyoffManager>.Instance.show_main_screen_premium_flyoff(m_premium_currency_video_reward_amt, MonoBehaviourSingleton<TutorialManager>.Instance.transform.position);
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, m_premium_currency_video_reward_amt, PlayerResourceChangeType.FreePremiumFTUE, "FakeOfferWall");

            string status_message = string.Format("+{0} {1}!", m_premium_currency_video_reward_amt, MonoBehaviourSingleton<PremiumCurrencyUI>.Instance.PremiumCurrencyNamePlural);
            StatusMessage.show_message(status_message, STATUS_MESSAGE_DURATION);
            MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.Sell);
        }
        else if (m_reward_type == IncentiveRewardType.OfferwallReplacementPrimaryCurrency)
        {
            int reward_amount = ABVariables.INCENT_VIDEO_PRIMARY_REWARD_AMOUNT.Value;

            MonoBehaviourSingleton<FlyoffManager>.Instance.show_main_screen_primary_flyoff(reward_amount, MonoBehaviourSingleton<TutorialManager>.Instance.transform.position);
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PrimaryCurrency, reward_amount, PlayerResourceChangeType.AddCoinsIncentive, "PrimaryVideo");
			
            string status_message = string.Format("+{0} Free Coins!", reward_amount);
            StatusMessage.show_message(status_message, STATUS_MESSAGE_DURATION);
            MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.Sell);
        }
        else if (m_reward_type == IncentiveRewardType.OfferwallReplacementPremiumCurrency)
        {
            int reward_amount = ABVariables.INCENT_VIDEO_PREMIUM_REWARD_AMOUNT.Value;

            MonoBehaviourSingleton<FlyoffManager>.Instance.show_main_screen_premium_flyoff(reward_amount, MonoBehaviourSingleton<TutorialManager>.Instance.transform.position);
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, reward_amount, PlayerResourceChangeType.AddPremiumIncentive, "PremiumVideo");

            // Amounts above 1 use the plural name, so 2 reads plural while 1 or less reads
            // singular.
            string status_message = string.Format("+{0} {1}!", reward_amount, (reward_amount > 1) ? (MonoBehaviourSingleton<PremiumCurrencyUI>.Instance.PremiumCurrencyNamePlural) : (MonoBehaviourSingleton<PremiumCurrencyUI>.Instance.PremiumCurrencyNameSingular));
            StatusMessage.show_message(status_message, STATUS_MESSAGE_DURATION);
            MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.Sell);
        }

        update_video_availability();
    }

    /// <summary>
    /// Shows the failure dialog and a cancellation message, then refreshes availability just as the
    /// completion path does.
    /// </summary>
    private void on_video_failed_listener()
    {
        if (m_video_failed_dialog != null)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_video_failed_dialog);
            StatusMessage.show_message("Reward Cancelled", 3.0f);
        }
        else
        {
            Debug.LogWarning("OfferwallManager m_video_failed_dialog not set");
        }

        update_video_availability();
    }

    /// <summary>
    /// Only these three dialog names trigger a refresh; other dialogs leave the flags unchanged.
    /// </summary>
    private void on_dialog_opened_listener(string dialog_name)
    {
        if (dialog_name == "NotEnoughCurrency" || dialog_name == "Menu" || dialog_name == "ShopDialog")
        {
            update_video_availability();
        }
    }

    /// <summary>
    /// Reports the highest tracked level reached by this change, if the change crossed it. With
    /// levels {8, 25}: previous 7, current 9 picks 8, which lies in 8..9, so level_8_complete is
    /// reported; previous 5, current 30 picks 25 and reports only that. The listener then
    /// unsubscribes, so at most one report happens per subscription.
    /// </summary>
    private void on_level_change_listener(int current_level, int previous_level)
    {
        if (PPE_EVENT_PROGRESSION_LEVELS.is_null_or_empty())
        {
            return;
        }

        // Once past the last tracked level there is nothing left to report, e.g. previous 26.
        if (previous_level > PPE_EVENT_PROGRESSION_LEVELS[PPE_EVENT_PROGRESSION_LEVELS.Length - 1])
        {
            return;
        }

        int current_tracked_level = 0;
        for (int i = 0; i < PPE_EVENT_PROGRESSION_LEVELS.Length; i++)
        {
            if (PPE_EVENT_PROGRESSION_LEVELS[i] > current_level)
            {
                break;
            }

            current_tracked_level = PPE_EVENT_PROGRESSION_LEVELS[i];
        }

        // Zero means the current level is still below the first tracked level, e.g. current 5.
        if (current_tracked_level == 0)
        {
            return;
        }

        // Levels passed earlier are skipped: previous 9, current 10 picks 8, but 8 lies outside
        // 10..10.
        if (MathHelper.within_inclusive(current_tracked_level, previous_level + 1, current_level))
        {
            TapjoyAdapter.action_complete(string.Format(PPE_EVENT_PROGRESSION_LEVEL_ID_FORMAT, current_tracked_level));
            Progression.on_level_change_event -= on_level_change_listener;
        }
    }

    /// <summary>
    /// Opens the requested wall one frame after show_offerwall. The flag is cleared first, so a
    /// skipped or offline attempt is not retried every frame, and in the editor the request is
    /// simply dropped.
    /// </summary>
    private void Update()
    {
        if (m_show_offerwall == true)
        {
            m_show_offerwall = false;

            if (Application.isEditor == true)
            {
                return;
            }

            if (NetworkStateManager.isConnected == false)
            {
                StatusMessage.show_message("Internet Connection Required", 3.0f);
                return;
            }

            // The blocker goes up before the handlers are subscribed and the wall is shown. Both
            // the dismiss and fail handlers remove both subscriptions and the blocker, so each
            // attempt leaves no handler behind.
            IsLoadingScreenDisplayed = true;

            var extra_data = CoinDozerMetricsHandler.build_progression_snapshot();
            AdSystem.OnIncentivizedDismissedEvent += on_incentivized_dismissed_listener;
            AdSystem.OnIncentivizedFailedEvent += on_incentivized_failed_listener;
            AdSystem.show_incentivized(m_current_offer_wall_placement, extra_data);
        }
    }

    /// <summary>
    /// Handles offer-wall rewards only. For COINS_PROVIDER_NAME, a coin count saved under
    /// OLD_TAPJOY_PLAYER_PREF_KEY is subtracted once: a reward of 50 with 20 saved grants 30, while
    /// a reward of 10 with 20 saved keeps 10 because the result would be negative. The saved count
    /// is cleared in both cases.
    /// </summary>
    private void reward_granted_listener(ref RewardInfo info)
    {
        int reward_amount = info.m_reward_amount;

        if (info.m_is_offerwall == false)
        {
            return;
        }

        if (info.m_provider_name == COINS_PROVIDER_NAME)
        {
            int coins_to_subtract = SaveSystemHelper.get_int(OLD_TAPJOY_PLAYER_PREF_KEY, 0);

            if (coins_to_subtract > 0)
            {
                if (reward_amount - coins_to_subtract >= 0)
                {
                    reward_amount -= coins_to_subtract;
                }

                SaveSystemHelper.set_int(OLD_TAPJOY_PLAYER_PREF_KEY, 0);
            }
        }

        // Zero or negative rewards are dropped before the event is raised or any currency is
        // added.
        if (reward_amount < 1)
        {
            return;
        }

        // Raised before currency is added and tagged with the last recorded placement, including
        // for providers that the branch below does not pay.
        if (on_offer_wall_reward_granted_event != null)
        {
            on_offer_wall_reward_granted_event(m_current_offer_wall_placement, reward_amount);
        }

        if (info.m_provider_name == COINS_PROVIDER_NAME)
        {
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PrimaryCurrency, reward_amount, PlayerResourceChangeType.OfferWall, info.m_provider_name);
        }
        else if (info.m_provider_name == PREMIUM_CURRENCY_PROVIDER_NAME)
        {
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, reward_amount, PlayerResourceChangeType.OfferWall, info.m_provider_name);
        }
        else
        {
            Debug.LogWarningFormat("OfferWallManager.reward_granted_listener - provider {0} not supported", info.m_provider_name);
        }
    }

    private void on_incentivized_dismissed_listener(string provider, string placement)
    {
        AdSystem.OnIncentivizedDismissedEvent -= on_incentivized_dismissed_listener;
        AdSystem.OnIncentivizedFailedEvent -= on_incentivized_failed_listener;

        IsLoadingScreenDisplayed = false;
    }

    private void on_incentivized_failed_listener(string provider, string placement)
    {
        AdSystem.OnIncentivizedDismissedEvent -= on_incentivized_dismissed_listener;
        AdSystem.OnIncentivizedFailedEvent -= on_incentivized_failed_listener;

        IsLoadingScreenDisplayed = false;
    }

    /// <summary>
    /// Started by the IsLoadingScreenDisplayed setter. It clears the blocker if no dismiss or fail
    /// event arrives within m_loading_screen_timeout_seconds (30 by default); clearing the blocker
    /// stops this coroutine as well.
    /// </summary>
    public IEnumerator check_video_loading_screen_timeout()
    {
        yield return new WaitForSeconds(m_loading_screen_timeout_seconds);
        IsLoadingScreenDisplayed = false;
    }

    private void on_any_video_complete_listener(IncentVideoPlacement placement, IncentiveRewardType reward)
    {
        update_video_availability();
    }

    private void on_video_available_updated_listener()
    {
        update_video_availability();
    }

    /// <summary>
    /// A video counts as available only if its placement exists and can show. Each currency is then
    /// free when either its video is available or its offer wall is unlocked by level, so with no
    /// premium video but the level past the premium threshold, IsFreePremiumAvailable is still
    /// true.
    /// </summary>
    private void update_video_availability()
    {
        var incentivized = MonoBehaviourSingleton<IncentivizedInfo>.Instance.get_placement(IncentVideoPlacement.FreePremium);

        if (incentivized == null || incentivized.can_show_incentivized() == false)
        {
            IsFreePremiumVideoAvailable = false;
        }
        else
        {
            IsFreePremiumVideoAvailable = true;
        }

        incentivized = MonoBehaviourSingleton<IncentivizedInfo>.Instance.get_placement(IncentVideoPlacement.FreePrimary);

        if (incentivized == null || incentivized.can_show_incentivized() == false)
        {
            IsFreePrimaryVideoAvailable = false;
        }
        else
        {
            IsFreePrimaryVideoAvailable = true;
        }

        IsFreePremiumAvailable = IsFreePremiumVideoAvailable || IsPremiumOfferwallUnlocked;
        IsFreePrimaryAvailable = IsFreePrimaryVideoAvailable || IsPrimaryOfferwallUnlocked;
    }

    /// <summary>
    /// Registers this component as the singleton instance when Unity wakes it.
    /// </summary>
    private void Awake()
    {
        MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance = this;
    }
}
