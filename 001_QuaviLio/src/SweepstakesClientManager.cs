/*
 * Connects the game to the sweepstakes service and turns its responses into named values, dialogs
 * and HUD changes that the UI reads. Fetches for active sweepstakes, results and user history go
 * through SweepstakesManager, but only once the account session has started and the network login
 * date is set; the matching listeners store the replies and refresh the values. update_state turns
 * connection, results, unlock level and daily entry availability into one SweepstakesState, and a
 * once-per-second coroutine keeps timers and that state current. Claiming entries can pass through
 * a name prompt and a rewarded-video offer first, and results are shown through a reward machine
 * dialog and then acknowledged. init must run before most members, because it builds the per-type
 * UI data and registers the named values.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CyleBex;
using CyleBex.Sweepstakes;

// Manages gettings results and updating sweepstakes state
public class SweepstakesClientManager : MonoBehaviourSingleton<SweepstakesClientManager>, INamedValueProvider, ICallbackProvider
{
    /// <summary>
    /// The four prompts make up the first-time tutorial queued by try_show_ftue. Prompt 03 is only
    /// queued, and only shown, while the display name is "Anonymous".
    /// </summary>
    [SerializeField] private TutorialPrompt m_ftue_prompt00;
    [SerializeField] private TutorialPrompt m_ftue_prompt01;
    [SerializeField] private TutorialPrompt m_ftue_prompt02;
    [SerializeField] private TutorialPrompt m_ftue_prompt03;
    /// <summary>
    /// These ids are opened through DialogManager.open_from_id or HUDManager. The GameObjects
    /// opened for the entries dialog, the video offer and the reward machine are kept in fields
    /// below so they can be closed later.
    /// </summary>
    [SerializeField] private ResourceID m_sweepstakes_dialog;
    [SerializeField] private ResourceID m_submit_name_dialog;
    [SerializeField] private ResourceID m_multiply_entries_video_dialog;
    [SerializeField] private ResourceID m_sweepstakes_help_dialog;
    [SerializeField] private ResourceID m_video_not_ready_dialog;
    [SerializeField] private ResourceID m_not_ready_dialog;
    [SerializeField] private ResourceID m_sweepstakes_hud;
    [SerializeField] private ResourceID m_reward_machine;
    [SerializeField] private ResourceID m_results_dialog;
    [SerializeField] private ResourceID m_results_end_cap_dialog;
    [SerializeField] private ResourceID m_lifetime_winnings_dialog;
    [SerializeField] private ResourceID m_error_dialog;
    /// <summary>
    /// Starts when the reward machine sequence begins and stops when the results end cap dialog
    /// opens.
    /// </summary>
    [SerializeField] private Sound.SerializableMusicData m_background_music;

    /// <summary>
    /// Compared with EntryInfo.EntryType, both to choose the daily entry that update_state inspects
    /// and to choose the entry that claim_entries claims.
    /// </summary>
    public const string SWEEPSTAKES_ENTRY_TYPE_GENERAL = "general";

    public const string SWEEPSTAKES_TIER_GRAND_PRIZE = "Grand Prize";
    public const string SWEEPSTAKES_TIER_2ND_PLACE = "2nd Place";
    public const string SWEEPSTAKES_TIER_3RD_PLACE = "3rd Place";
    public const string SWEEPSTAKES_TIER_HONORABLE_MENTION = "Honorable Mention";
    public const string SWEEPSTAKES_TIER_CONSOLATION = "Consolation";
    /// <summary>
    /// Save key format for the per-sweepstake "viewed" flag. The sweepstake GUID fills the
    /// placeholder, so each sweepstake gets its own key. acknowledge_result writes the key and
    /// is_result_viewed reads it.
    /// </summary>
    public const string SWEEPSTAKES_VIEWED_RESULT = "Sweepstakes.ViewedResult.{0}";
    /// <summary>
    /// Compared with RewardInfo.RewardType. The gift card type also selects the menu button type
    /// and triggers the sprite lookup in the history listener.
    /// </summary>
    public const string AWARD_TYPE_AMAZON_GIFT_CARD = "AmazonGiftCard";
    public const string AWARD_TYPE_PREMIUM_CURRENCY = "PremiumCurrency";

    /// <summary>
    /// Maps a prize amount to a card sprite name. get_gift_card_sprite_name reads this table, and
    /// any amount that is not a key gives an empty sprite name.
    /// </summary>
    public static readonly Dictionary<float, string> GIFT_CARD_SPRITE_NAMES = new Dictionary<float, string>()
    {
        { 100, "AmazonGiftCardStroke1" },
        { 200, "AmazonGiftCardStroke2" },
        { 500, "AmazonGiftCardStroke5" },
        { 1000, "AmazonGiftCardStroke10" },
        { 2000, "AmazonGiftCardStroke20" },
        { 4000, "AmazonGiftCardStroke40" },
        { 10000, "AmazonGiftCardStroke100" },
        { 50000, "AmazonGiftCardStroke500" }
    };

    /// <summary>
    /// Holds one element per SweepstakesUIType value, in enum order, built in init. It stays null
    /// until init runs, so HasUnclaimedEntries and get_ui_data_by_type fail if called earlier.
    /// </summary>
    private SweepstakeUIData[] m_sweepstakes_ui_data;

    /// <summary>
    /// These registry-backed values are created by register_named_values. Some getters create them
    /// lazily when the field is still null; the others assume init has already run.
    /// </summary>
    private NamedValueInt m_sweepstakes_promotion_type;
    private NamedValueString m_sweepstakes_disclosure;
    private NamedValueString m_sweepstakes_promotional_rules_url;
    private NamedValueBool m_sweepstakes_enabled;
    private NamedValueBool m_sweepstakes_unlocked;
    private NamedValueBool m_results_pending;
    /// <summary>
    /// The map button badge flag: true when there are unclaimed entries or pending results. It is
    /// recomputed after fetches, claims and acknowledgements, and every second by the timer
    /// coroutine.
    /// </summary>
    private NamedValueBool m_results_pending_or_entries_available;
    private NamedValueInt m_unlock_level;
    private NamedValueBool m_sweepstakes_ftue_active;
    private NamedValueBool m_entries_not_ready;
    private NamedValueBool m_weekly_results_pending;
    private NamedValueBool m_has_active_daily_sweepstakes;
    /// <summary>
    /// The weekly auto-entry display values: entries awarded, progress count, required count, and
    /// progress as a 0 to 1 fill fraction. All are written by update_auto_entries, and the first is
    /// also written by the results listener.
    /// </summary>
    private NamedValueInt m_weekly_auto_entry_awarded;
    private NamedValueInt m_weekly_auto_entry_progress;
    private NamedValueFloat m_weekly_auto_entry_fill_progress;
    private NamedValueInt m_weekly_auto_entry_requirement;
    private NamedValueInt m_weekly_current_entry_count;
    /// <summary>
    /// An integer copy of State for UI bindings; every path in update_state that sets State writes
    /// this value as well.
    /// </summary>
    private NamedValueInt m_sweepstakes_state;
    private NamedValueBool m_sweepstakes_welcome_back_weekly;
    private NamedValueBool m_has_uncalculated_results;
    private NamedValueBool m_has_unclaimed_prizes;
    private NamedValueString m_claimable_award_type;
    private NamedValueString m_claimable_gift_card_sprite_name;
    private NamedValueString m_menu_button_type;
    private NamedValueFloat m_claimable_prize_amount;

    /// <summary>
    /// True while a claim_entry request is outstanding. claim_entries ignores new claims while it
    /// is set, and update_state reports EntriesPending. Both claim listeners clear it.
    /// </summary>
    private bool m_waiting_for_claim_response = false;
    /// <summary>
    /// Set by the timer coroutine when an ended sweepstake triggers a refetch, so the refetch is
    /// not repeated every second. The results listener and the results error listener clear it.
    /// </summary>
    private bool m_waiting_for_results_response = false;

    /// <summary>
    /// Records when get_sweepstakes last sent a request; the resume handler uses it to refetch at
    /// most once every five minutes. Its default DateTime value lets the first resume check pass.
    /// </summary>
    private DateTime m_last_get_sweepstakes_call = new DateTime();

    private GameObject m_hud;

    /// <summary>
    /// The open video offer dialog. It is closed when the video succeeds or when a claim fails.
    /// </summary>
    private GameObject m_video_double_entry_dialog;
    /// <summary>
    /// Set only once show_sweepstakes_dialog has opened the entries dialog. Claim responses play
    /// their fly-off effects only while this is non-null.
    /// </summary>
    private DialogClaimEntries m_dialog_claim_entries;
    private DialogScreenRewardMachine m_screen_reward_machine;
    /// <summary>
    /// True once the double-entry video finishes. The receive button then skips the video offer and
    /// claims with doubling; every claim response resets it.
    /// </summary>
    private bool m_video_double_entry_suceeded = false;
    /// <summary>
    /// When set, is_user_winner reports a win for the tier with this identifier, whatever its
    /// winners list says.
    /// </summary>
    private string m_debug_force_win_tier_identifier = null;
    /// <summary>
    /// Starts true, so get_sweepstakes, get_sweepstakes_results and get_user_history return early
    /// until DebugLocked is set to false.
    /// </summary>
    private bool m_debug_locked = true;
    /// <summary>
    /// Stops a second copy of poll_for_results_coroutine from polling at the same time.
    /// </summary>
    private bool m_poll_results_coroutine_running = false;

    /// <summary>
    /// Events
    /// </summary>
    public static event Action<string> on_sweepstakes_entry_claimed_event = null;			// Sweepstakes type
    /// <summary>
    /// Raised once per sweepstake type that reached its maximum entries, after all claim results
    /// have been processed.
    /// </summary>
    public static event Action<string> on_sweepstakes_entries_maxed_event = null;			// Sweepstakes type
    /// <summary>
    /// Raised at the end of a successful history update, after the prize values and state have been
    /// refreshed.
    /// </summary>
    public static event Action on_sweepstakes_history_updated_event = null;
    public static event Action on_sweepstakes_lifetime_winnings_dialog_opened_event = null;	// When the player winnings dialog opens

    /// <summary>
    ///  Properties
    /// </summary>
    public SweepstakesState State
    {
        // The last value computed by update_state. It keeps the enum default until update_state
        // first runs with a login date set.
        get;
        private set;
    }

    public bool HasPendingPrizes
    {
        // Set from user history: true when any positive, valid award belongs to a drawn sweepstake
        // in the Processing, Pending, Sent or Viewed state.
        get;
        private set;
    }

    public bool DebugLocked
    {
        get
        {
            return m_debug_locked;
        }
        set
        {
            m_debug_locked = value;

            // While locked, every fetch returned early, so unlocking runs the same three fetches
            // that follow login.
            if (value == false)
            {
                get_sweepstakes();
                get_sweepstakes_results();
                get_user_history();
            }
        }
    }

    public SweepstakesPromotionType PromotionType
    {
        get
        {
            if (m_sweepstakes_promotion_type == null)
            {
                // The lazy path calls register_named_values, which assigns every named-value field
                // in the class, not just this one.
                register_named_values();
            }
            return (SweepstakesPromotionType)m_sweepstakes_promotion_type.get_value();
        }
        private set
        {
            if (m_sweepstakes_promotion_type == null)
            {
                register_named_values();
            }
            m_sweepstakes_promotion_type.set_value((int)value);
        }
    }

    public string ForceWinTier
    {
        get
        {
            // Returns "none" for null or empty, so debug displays always show some text.
            return string.IsNullOrEmpty(m_debug_force_win_tier_identifier) ? "none" : m_debug_force_win_tier_identifier;
        }
    }

    public bool Enabled
    {
        get
        {
            if (m_sweepstakes_enabled == null)
            {
                register_named_values();
            }
            return m_sweepstakes_enabled.get_value();
        }
        set
        {
            if (m_sweepstakes_enabled == null)
            {
                register_named_values();
            }

            // Skips the write when the stored value already matches.
            if (Enabled == value)
            {
                return;
            }

            m_sweepstakes_enabled.set_value(value);
        }
    }

    public bool IsFTUEActive
    {
        get
        {
            return m_sweepstakes_ftue_active.get_value();
        }
    }

    public bool IsUnlocked
    {
        get
        {
            return m_sweepstakes_unlocked.get_value();
        }
    }

    public bool IsWeeklyDrawingToday
    {
        get
        {
            // Returns false when there is no weekly UI data.
            SweepstakeUIData data = get_ui_data_by_type(SweepstakesUIType.weekly);
            return data != null && data.IsDrawingToday;
        }
    }

    public bool HasPendingResults
    {
        get
        {
            if (m_results_pending == null)
            {
                register_named_values();
            }
            return m_results_pending.get_value();
        }
    }

    public bool HasUnclaimedEntries
    {
        get
        {
            // While results are still being calculated, reports no claimable entries, even if the
            // UI data holds some.
            if (m_has_uncalculated_results.get_value())
            {
                return false;
            }

            // Returns true as soon as any sweepstake type reports unclaimed entries.
            for (int i = 0; i < m_sweepstakes_ui_data.Length; i++)
            {
                if (m_sweepstakes_ui_data[i].HasUnclaimedEntries)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool HasUnclaimedPrizes
    {
        get
        {
            if (m_has_unclaimed_prizes == null)
            {
                register_named_values();
            }
            return m_has_unclaimed_prizes.get_value();
        }
    }

    public string ClaimableAwardType
    {
        get
        {
            if (m_claimable_award_type == null)
            {
                register_named_values();
            }
            return m_claimable_award_type.get_value();
        }
    }

    public float ClaimablePrizeAmount
    {
        get
        {
            if (m_claimable_prize_amount == null)
            {
                register_named_values();
            }
            return m_claimable_prize_amount.get_value();
        }
    }

    public List<Sweepstake> ActiveSweepstakes
    {
        get;
        private set;
    }

    public List<SweepstakesResultInfo> ActiveResults
    {
        get;
        private set;
    }

    public UserHistoryInfo UserHistory
    {
        get;
        private set;
    }

    public int UnlockLevel
    {
        get
        {
            return m_unlock_level.get_value();
        }
        private set
        {
            m_unlock_level.set_value(value);
        }
    }

    public bool IsVideoAvailable
    {
        get
        {
            // Needs both a cached video and an available double-entry placement.
            return MonoBehaviourSingleton<IncentiveManager>.Instance.IsCachedVideoAvailable && MonoBehaviourSingleton<IncentivizedInfo>.Instance.placement_available(IncentVideoPlacement.SweepstakesDoubleEntry);
        }
    }

    /// <summary>
    /// Initialization
    /// </summary>
    private void Awake()
    {
        // Set in Awake so Instance works before init is called.
        Instance = this;
    }

    public void init()
    {
        // The named values and callbacks must exist before any of the listeners below can fire and
        // write to them.
        register_named_values();
        register_callbacks(false);

        // Callbacks
        Progression.on_level_change_event += on_level_changed_listener;
        SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
        IncentiveRewardSweepstakesDoubleEntry.on_video_complete_event += on_watch_double_entry_video_success;
        IncentiveRewardSweepstakesDoubleEntry.on_video_failed_event += on_watch_double_entry_video_failed;
        SweepstakesManager.on_get_active_sweepstakes_complete += on_get_active_sweepstakes_complete_listener;
        SweepstakesManager.on_claim_entry_complete += on_claim_entry_complete_listener;
        SweepstakesManager.on_claim_entry_failed += on_claim_entries_error_listener;
        SweepstakesManager.on_get_sweepstakes_results_complete += on_get_sweepstakes_results_complete_listener;
        SweepstakesManager.on_get_sweepstakes_results_failed += on_get_results_error_listener;
        SweepstakesManager.on_get_user_history_complete += on_get_user_history_complete_listener;
        NetworkStateManager.OnConnectedEvent += on_network_connected_listener;
        DialogManager.on_dialog_closed_event += on_dialog_closed_listener;

        // Populate UI data for each sweepstake type.
        SweepstakesUIType[] ui_types = (SweepstakesUIType[])Enum.GetValues(typeof(SweepstakesUIType));
        m_sweepstakes_ui_data = new SweepstakeUIData[ui_types.Length];

        for (int i = 0; i < ui_types.Length; i++)
        {
            m_sweepstakes_ui_data[i] = new SweepstakeUIData(ui_types[i]);
        }

        // Populate time left to draw.
        StartCoroutine(update_timers_coroutine());

        // Sends the current level to the service before any fetch, and on_level_changed_listener
        // keeps it current afterwards.
        SweepstakesManager.set_player_value(SweepstakesManager.PlayerValueType.Level, MonoBehaviourSingleton<Progression>.Instance.CurrentLevel);

        // The fetch chain: the account session must start, then the network login date must be
        // set, and only then are sweepstakes, results and history requested. Each missing step
        // subscribes to its event and continues from that listener.
        if (!AccountsManagerCoinDozer.AccountSessionHasStarted)
        {
            AccountsManagerCoinDozer.on_account_session_started_event += on_account_session_started_listener;
            AccountsManagerCoinDozer.login();
        }
        else
        {
            if (!NetworkTime.IsLoginDateSet)
            {
                NetworkTime.on_date_query_success_event += on_date_query_success_listener;
            }
            else
            {
                get_sweepstakes();
                get_sweepstakes_results();
                get_user_history();
            }
        }
    }

    private void on_dialog_closed_listener()
    {
        try_show_ftue();
    }

    private void on_network_connected_listener(bool currently_connected)
    {
        // On reconnect, runs the same gated fetch chain as init.
        if (currently_connected)
        {
            if (!AccountsManagerCoinDozer.AccountSessionHasStarted)
            {
                AccountsManagerCoinDozer.on_account_session_started_event += on_account_session_started_listener;
                AccountsManagerCoinDozer.login();
            }
            else
            {
                if (!NetworkTime.IsLoginDateSet)
                {
                    NetworkTime.on_date_query_success_event += on_date_query_success_listener;
                }
                else
                {
                    get_sweepstakes();
                    get_sweepstakes_results();
                    get_user_history();
                }
            }
        }
    }

    /// <summary>
    /// Matches the sweepstake's Type string against the enum name, so SweepstakesUIType.daily
    /// matches Type "daily". Returns the first match, or null when there is no match or
    /// ActiveSweepstakes is null.
    /// </summary>
    public Sweepstake get_sweepstake_by_type(SweepstakesUIType type)
    {
        string sweepstake_type = type.ToString();

        if (ActiveSweepstakes != null)
        {
            for (int i = 0; i < ActiveSweepstakes.Count; ++i)
            {
                var sweepstake = ActiveSweepstakes[i];
                if (sweepstake.Type == sweepstake_type)
                {
                    return sweepstake;
                }
            }
        }

        return null;
    }

    public string get_grand_prize_type(SweepstakesUIType type)
    {
        SweepstakeUIData data = get_ui_data_by_type(type);
        return (data != null) ? data.GrandPrizeType : null;
    }

    public int get_grand_prize_amount(SweepstakesUIType type)
    {
        SweepstakeUIData data = get_ui_data_by_type(type);
        // Returns 0 when no UI data exists for the type.
        return (data != null) ? data.GrandPrizeAmount : 0;
    }

    public bool has_entries(SweepstakesUIType type)
    {
        SweepstakeUIData data = get_ui_data_by_type(type);
        return data != null && data.HasEntries;
    }

    // Checks whether the player's level is high enough to unlock sweepstakes.
    private void refresh_unlocked()
    {
        // Unlocked means Enabled and a current level at or above UnlockLevel. With UnlockLevel 10,
        // level 9 is locked and level 10 is unlocked.
        m_sweepstakes_unlocked.set_value(Enabled && !(MonoBehaviourSingleton<Progression>.Instance.CurrentLevel < UnlockLevel));
    }

    /// <summary>
    /// Refreshes each UI data from the Sweepstake it already holds, then updates the badge, the
    /// state and the auto-entry progress. The claim listener passes -1 here when no daily entries
    /// were in the response.
    /// </summary>
    public void update_all(int daily_entries_awarded)
    {
        // Update values for all UIs.
        for (int i = 0; i < m_sweepstakes_ui_data.Length; i++)
        {
            SweepstakeUIData data = m_sweepstakes_ui_data[i];
            data.update_values(data.Sweepstake);
        }

        // Show unclaimed entries on map button.
        m_results_pending_or_entries_available.set_value(HasUnclaimedEntries || HasPendingResults);

        update_state();
        update_auto_entries(daily_entries_awarded);
    }

    private void update_state()
    {
        // Every comparison below uses NetworkTime.ProjectedDate, so State stays unchanged until
        // the login date is set.
        if (!NetworkTime.IsLoginDateSet)
        {
            return;
        }

        if (!NetworkStateManager.isConnected)
        {
            State = SweepstakesState.NoConnection;
            m_sweepstakes_state.set_value((int)State);
            return;
        }

        Sweepstake daily = get_sweepstake_by_type(SweepstakesUIType.daily);
        // entry starts as a new default EntryInfo and is replaced only when the daily has
        // available entries.
        EntryInfo phantom_entry = new EntryInfo();
        EntryInfo entry = phantom_entry;

        if (daily != null && daily.AvailableEntries != null && daily.AvailableEntries.Count > 0)
        {
            DateTime now = NetworkTime.ProjectedDate;
            phantom_entry = daily.AvailableEntries.first();

            // If the earliest available entry has already ended, expired entries are removed
            // before the search for a general entry.
            if (now >= phantom_entry.EndDate)
            {
                daily.delete_expired_entries();
            }

            // Picks the first general-type entry among the remaining ones, or the type's default
            // when there is none.
            entry = daily.AvailableEntries.FirstOrDefault(x => x.EntryType == SWEEPSTAKES_ENTRY_TYPE_GENERAL);
        }

        // Check conditions for the sweepstakes state
        if (!Singleton<SweepstakesManager>.Instance.SystemEnabled)
        {
            State = SweepstakesState.Disabled;
        }
        else if (ActiveResults != null && ActiveResults.Count > 0)
        {
            State = SweepstakesState.RewardsPending;
        }
        else if (Singleton<SweepstakesManager>.Instance.UncalculatedSweepstakes.Count > 0)
        {
            State = SweepstakesState.CalculatingResults;
        }
        else if (ActiveSweepstakes == null)
        {
            State = SweepstakesState.InActive;
        }
        else if (!IsUnlocked)
        {
            State = SweepstakesState.Locked;
        }
        else if (ActiveSweepstakes.Exists(x => x.EndDate <= NetworkTime.ProjectedDate && x.CurrentEntryCount > 0))
        {
            State = SweepstakesState.CalculatingResults;
        }
        else if (daily == null)
        {
            State = SweepstakesState.EntriesUnavailable;
        }
        else if (daily.CurrentEntryCount >= daily.MaxEntries)
        {
            State = SweepstakesState.HasMaxEntries;
        }
        else if (!entry.IsValidObject)
        {
            State = SweepstakesState.EntriesUnavailable;
        }
        else if (entry.StartDate > NetworkTime.ProjectedDate)
        {
            State = SweepstakesState.WaitingForEntries;
        }
        else if (m_waiting_for_claim_response)
        {
            State = SweepstakesState.EntriesPending;
        }
        else
        {
            State = SweepstakesState.EntriesAvailable;
        }

        m_sweepstakes_state.set_value((int)State);
    }

    /// <summary>
    /// Shows daily-entry progress toward a weekly auto-entry. Example with a requirement of 5,
    /// previous progress 4 and 3 entries awarded: 7 ≥ 5, so the bar shows 5 and 1.0. It resets to 0
    /// at 3 s, and because 7 &gt; 5 it shows the server's CurrentEntryProgress, for example 2, as
    /// 2/5 = 0.4 at 3.1 s.
    /// </summary>
    private void update_auto_entries(int daily_entries_awarded)
    {
        Sweepstake daily = get_sweepstake_by_type(SweepstakesUIType.daily);
        Sweepstake weekly = get_sweepstake_by_type(SweepstakesUIType.weekly);

        // If either the daily or the weekly sweepstake is missing, all auto-entry values are
        // zeroed.
        if (daily == null || weekly == null)
        {
            m_weekly_auto_entry_awarded.set_value(0);
            m_weekly_auto_entry_progress.set_value(0);
            m_weekly_auto_entry_requirement.set_value(0);
            m_weekly_auto_entry_fill_progress.set_value(0);
            return;
        }

        int prev_entry_progress = m_weekly_auto_entry_progress.get_value();

        // Finds the daily's auto-entry record that points at the weekly sweepstake; it is only
        // used if it passes IsValidObject.
        AutoEntryInfo auto_entry_info = daily.AutoEntries.Find(x => x.SweepstakeGUID == weekly.SweepstakeGUID);

        if (auto_entry_info.IsValidObject)
        {
            // Progress already at or past the requirement is treated as a fresh cycle starting
            // from 0.
            if (prev_entry_progress >= auto_entry_info.RequiredEntryCount)
            {
                prev_entry_progress = 0;
            }

            m_weekly_auto_entry_awarded.set_value(auto_entry_info.NumEntriesAwarded);

            if (prev_entry_progress + daily_entries_awarded >= auto_entry_info.RequiredEntryCount)
            {
                //Show full progress in UI before reseting
                m_weekly_auto_entry_progress.set_value(auto_entry_info.RequiredEntryCount);
                m_weekly_auto_entry_fill_progress.set_value(1f);

                // The reset is delayed so the full bar stays visible for 3 seconds.
                GameHelper.wait_to_call(this, () =>
                {
                    m_weekly_auto_entry_progress.set_value(0);
                    m_weekly_auto_entry_fill_progress.set_value(0);
                }, 3f);

                // If more than 1 entry was earned, fill the progress after the reset based on the spill over amount.
                if (prev_entry_progress + daily_entries_awarded > auto_entry_info.RequiredEntryCount)
                {
                    // At 3.1 s this runs just after the 3 s reset, so the overflow fill replaces
                    // the zeroed bar.
                    GameHelper.wait_to_call(this, () =>
                    {
                        m_weekly_auto_entry_progress.set_value(auto_entry_info.CurrentEntryProgress);
                        m_weekly_auto_entry_fill_progress.set_value(((float)auto_entry_info.CurrentEntryProgress / (float)auto_entry_info.RequiredEntryCount));
                    }, 3.1f);
                }
            }
            else
            {
                m_weekly_auto_entry_progress.set_value(auto_entry_info.CurrentEntryProgress);
                // The float casts stop integer division from truncating: 3 of 5 gives 0.6, not 0.
                m_weekly_auto_entry_fill_progress.set_value((float)auto_entry_info.CurrentEntryProgress / (float)auto_entry_info.RequiredEntryCount);
            }

            // The requirement is written after either branch, so it always matches the record in
            // use.
            m_weekly_auto_entry_requirement.set_value(auto_entry_info.RequiredEntryCount);
        }
    }

    /// <summary>
    /// Starts the first-time tutorial only when sweepstakes are enabled and unlocked by level,
    /// there are unclaimed entries, no results are pending, no dialog is open, and prompt 00 has
    /// never been shown. The prompts are queued, the first is shown, and each dismissal handler
    /// shows the next.
    /// </summary>
    private void try_show_ftue()
    {
        if (!Enabled || MonoBehaviourSingleton<Progression>.Instance.CurrentLevel < UnlockLevel || !HasUnclaimedEntries)
        {
            return;
        }

        if (HasPendingResults)
        {
            return;
        }

        // Returns while any dialog is open; on_dialog_closed_listener calls this again after each
        // dialog closes.
        if (MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs > 0)
        {
            return;
        }

        if (MonoBehaviourSingleton<TutorialManager>.Instance.get_has_been_shown(m_ftue_prompt00))
        {
            return;
        }

        // Stays true until the last prompt in the chain is dismissed.
        m_sweepstakes_ftue_active.set_value(true);

        MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_ftue_prompt00, on_tutorial_00_dismissed);
        MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_ftue_prompt01, on_tutorial_01_dismissed);
        MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_ftue_prompt02, on_tutorial_02_dismissed);

        if (Singleton<AccountsManager>.Instance.GCDisplayName == "Anonymous")
        {
            MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_ftue_prompt03, on_tutorial_03_dismissed);
        }

        MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_ftue_prompt00);
    }

    void on_tutorial_00_dismissed()
    {
        // The next prompt is shown through GameHelper.wait_to_call rather than directly in the
        // dismissal handler.
        GameHelper.wait_to_call(this, () =>
        {
            MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_ftue_prompt01);
        });
    }

    void on_tutorial_01_dismissed()
    {
        MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_ftue_prompt02);
    }

    void on_tutorial_02_dismissed()
    {
        // The name is checked again at dismissal. If it is no longer "Anonymous", prompt 03 is
        // skipped and the flow ends here, even if it was queued.
        if (Singleton<AccountsManager>.Instance.GCDisplayName == "Anonymous")
        {
            MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_ftue_prompt03);
        }
        else
        {
            m_sweepstakes_ftue_active.set_value(false);
        }
    }

    void on_tutorial_03_dismissed()
    {
        m_sweepstakes_ftue_active.set_value(false);
    }

    private void on_account_session_started_listener(bool is_started)
    {
        // A false notification is ignored and the listener stays subscribed, so a later successful
        // start still continues the chain.
        if (!is_started)
        {
            return;
        }

        AccountsManagerCoinDozer.on_account_session_started_event -= on_account_session_started_listener;

        if (!NetworkTime.IsLoginDateSet)
        {
            NetworkTime.on_date_query_success_event += on_date_query_success_listener;
        }
        else
        {
            get_sweepstakes();
            get_sweepstakes_results();
            get_user_history();
        }
    }

    private void on_date_query_success_listener(DateTime new_date)
    {
        // Unsubscribes itself so the fetches run once per subscription.
        NetworkTime.on_date_query_success_event -= on_date_query_success_listener;

        get_sweepstakes();
        get_sweepstakes_results();
        get_user_history();
    }

    /// <summary>
    /// Clears the claim flags and plays the ticket sound if anything was claimed. For each result
    /// that matches an active sweepstake, it plays fly-offs (daily at once, weekly after 3 s),
    /// records maxed types and raises the claimed event. It then calls update_all with the daily
    /// count and raises the maxed event once per type.
    /// </summary>
    private void on_claim_entry_complete_listener(List<ClaimResult> claim_results, Dictionary<string, List<EntryInfo>> remaining_entries)
    {
        m_waiting_for_claim_response = false;
        // Resetting this means the next claim offers the double-entry video again.
        m_video_double_entry_suceeded = false;

        if (claim_results.Count > 0)
        {
            MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.SweepstakesTicketEarned);
        }

        // With no active sweepstakes there is nothing to match results against, so update_all and
        // the events are skipped as well.
        if (ActiveSweepstakes == null || ActiveSweepstakes.Count == 0)
        {
            return;
        }

        // Stays -1 when no daily claim result is processed.
        int daily_entries_awarded = -1;
        List<string> maxed_types = new List<string>();

        foreach (ClaimResult claim_result in claim_results)
        {
            Sweepstake sweepstake = ActiveSweepstakes.Find(x => x.SweepstakeGUID == claim_result.SweepstakeGUID);

            if (sweepstake == null)
            {
                continue;
            }

            // Play FX for entries
            if (m_dialog_claim_entries != null)
            {
                // Play Daily FX
                if (sweepstake.Type == SweepstakesUIType.daily.ToString())
                {
                    daily_entries_awarded = claim_result.EntriesAwarded;
                    m_dialog_claim_entries.play_daily_fly_offs(daily_entries_awarded);
                }

                // Play Weekly FX
                else if (sweepstake.Type == SweepstakesUIType.weekly.ToString())
                {
                    // The weekly count and effects wait 3 s, after the daily fly-offs. The lambda
                    // captures this iteration's sweepstake and claim_result.
                    GameHelper.wait_to_call(this, () =>
                    {
                        m_weekly_current_entry_count.set_value(sweepstake.CurrentEntryCount);
                        m_dialog_claim_entries.play_weekly_fly_offs(claim_result.EntriesAwarded);
                    }, 3.0f, false);
                }
            }

            // Keep track of which sweepstake is maxed
            if (sweepstake.CurrentEntryCount >= sweepstake.MaxEntries)
            {
                // add_unique keeps one entry per type, even when several results map to the same
                // type.
                maxed_types.add_unique(sweepstake.Type);
            }

            // Broadcast sweepstakes entry claimed event
            if (on_sweepstakes_entry_claimed_event != null)
            {
                on_sweepstakes_entry_claimed_event(sweepstake.Type);
            }
        }

        // Update entry visuals
        update_all(daily_entries_awarded);

        // Broadcast entries maxed event
        if (on_sweepstakes_entries_maxed_event != null)
        {
            foreach (string type in maxed_types)
            {
                on_sweepstakes_entries_maxed_event(type);
            }
        }
    }

    public bool is_result_viewed(string sweepstakes_guid)
    {
        // Reads the local flag that acknowledge_result saves.
        return SaveSystemHelper.load_bool(string.Format(SWEEPSTAKES_VIEWED_RESULT, sweepstakes_guid));
    }

    /// <summary>
    /// Rebuilds ActiveResults from the pending results, leaving out any already viewed locally, and
    /// sets the pending flags and Enabled. If the service lists uncalculated results, it starts
    /// polling. It finishes by recomputing State.
    /// </summary>
    private void on_get_sweepstakes_results_complete_listener(List<SweepstakesResultInfo> pending_results, List<SweepstakesResultInfo> uncalculated_results)
    {
        m_waiting_for_results_response = false;
        ActiveResults = new List<SweepstakesResultInfo>();

        if (pending_results != null && pending_results.Count > 0)
        {
            for (int i = 0; i < pending_results.Count; ++i)
            {
                SweepstakesResultInfo result = pending_results[i];

                // Immediately acknowledge results that are already locally flagged as viewed to be safe.
                if (is_result_viewed(result.SweepstakeGUID))
                {
                    acknowledge_result(result.SweepstakeGUID);
                }
                else
                {
                    ActiveResults.Add(result);
                }
            }

        }

        if (ActiveResults.Count > 0)
        {
            m_results_pending.set_value(true);
            m_results_pending_or_entries_available.set_value(true);
            // The weekly flag is computed over the full pending_results list, and the welcome-back
            // flag copies it.
            m_weekly_results_pending.set_value(pending_results.Exists(x => x.Type == SweepstakesUIType.weekly.ToString()));
            m_sweepstakes_welcome_back_weekly.set_value(m_weekly_results_pending.get_value());
            // Pending results keep the feature enabled even when no sweepstakes are active.
            Enabled = true;
        }
        else
        {
            // When nothing is pending, ActiveResults is set to null rather than left empty; other
            // members check for null before reading Count.
            ActiveResults = null;
            m_results_pending.set_value(false);
            m_results_pending_or_entries_available.set_value(HasUnclaimedEntries);
            m_weekly_results_pending.set_value(false);
            Enabled = (ActiveSweepstakes != null && ActiveSweepstakes.Count > 0);
        }

        if (uncalculated_results != null && uncalculated_results.Count > 0)
        {
            m_has_uncalculated_results.set_value(true);

            // If a poll coroutine is already running, the new one exits at once.
            StartCoroutine(poll_for_results_coroutine());

            // If no active sweepstakes, this means there's no new daily to replace the current results.
            // Update the daily ui to show the "awaiting results" state.
            if (ActiveSweepstakes == null || ActiveSweepstakes.Count == 0)
            {
                SweepstakesResultInfo daily_result = uncalculated_results.Find(x => x.Type == SweepstakesUIType.daily.ToString());
                SweepstakeUIData data = get_ui_data_by_type(SweepstakesUIType.daily);

                if (data != null)
                {
                    data.set_uncalculated_results(daily_result);
                    m_weekly_auto_entry_awarded.set_value(10);
                }
            }
        }
        else
        {
            m_has_uncalculated_results.set_value(false);
        }

        update_state();
    }

    private SweepstakesPromotionType get_promotion_type(string promotion_type)
    {
        // Enum.Parse throws when the string names no member; the call in the active-sweepstakes
        // listener passes the promotion's Type string straight in.
        SweepstakesPromotionType type = (SweepstakesPromotionType)Enum.Parse(typeof(SweepstakesPromotionType), promotion_type);
        return type;
    }

    /// <summary>
    /// On success, stores the sweepstakes, unlock level, promotion values and per-type UI data,
    /// then may start the tutorial. Otherwise it clears the active list, sets Enabled from pending
    /// results and closes the entries dialog. Both paths then update State, the HUD and the banner.
    /// </summary>
    private void on_get_active_sweepstakes_complete_listener(List<Sweepstake> active_sweepstakes, SweepstakesApiRelay.ErrorCode error_code)
    {
        if (active_sweepstakes != null && active_sweepstakes.Count > 0 && error_code == SweepstakesApiRelay.ErrorCode.None)
        {
            // If Convert.ToInt32 throws on the required level, the exception is swallowed and
            // UnlockLevel keeps its previous value.
            object player_level = SweepstakesManager.get_player_required_value(SweepstakesManager.PlayerValueType.Level);
            try
            {
                UnlockLevel = Convert.ToInt32(player_level);
            }
            catch (Exception) { }

            Enabled = true;
            // refresh_unlocked reads both Enabled and UnlockLevel, so it runs after both are set.
            refresh_unlocked();

            PromotionType = get_promotion_type(Singleton<SweepstakesManager>.Instance.Promotion.Type);
            m_sweepstakes_disclosure.set_value(Singleton<SweepstakesManager>.Instance.Promotion.DisclosureText);
            m_sweepstakes_promotional_rules_url.set_value(Singleton<SweepstakesManager>.Instance.Promotion.RulesURL);
            ActiveSweepstakes = active_sweepstakes;

            // While looping through the active sweepstakes, check if the weekly sweepstakes exists.
            // Update UI for that sweepstake only.
            for (int i = 0; i < active_sweepstakes.Count; i++)
            {
                Sweepstake sweepstake = active_sweepstakes[i];

                if (string.IsNullOrEmpty(sweepstake.Type) || !Enum.IsDefined(typeof(SweepstakesUIType), sweepstake.Type))
                {
                    continue;
                }

                // Empty types and types with no matching SweepstakesUIType name are skipped above,
                // so Enum.Parse does not throw.
                SweepstakeUIData data = get_ui_data_by_type((SweepstakesUIType)Enum.Parse(typeof(SweepstakesUIType), sweepstake.Type));

                if (data != null)
                {
                    data.update_values(sweepstake);
                }

                // A weekly sweepstake in the list sets the welcome-back flag and seeds the weekly
                // entry count.
                if (sweepstake.Type == SweepstakesUIType.weekly.ToString())
                {
                    m_sweepstakes_welcome_back_weekly.set_value(true);
                    m_weekly_current_entry_count.set_value(sweepstake.CurrentEntryCount);
                }
            }

            if (active_sweepstakes.Count > 1)
            {
                // With two or more sweepstakes, the welcome-back flag is picked at random. The
                // integer Random.Range(0, 2) returns 0 or 1, so either outcome is equally likely,
                // and this overrides the value set in the loop.
                m_sweepstakes_welcome_back_weekly.set_value(UnityEngine.Random.Range(0, 2) == 1);
            }

            // Check to see if auto entries are assigned.
            update_auto_entries(0);
            m_results_pending_or_entries_available.set_value(HasUnclaimedEntries || HasPendingResults);
            m_has_active_daily_sweepstakes.set_value(ActiveSweepstakes.Exists(x => x.Type == SweepstakesUIType.daily.ToString()));

            if (MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= UnlockLevel)
            {
                try_show_ftue();
            }
        }
        else
        {
            if (active_sweepstakes != null && active_sweepstakes.Count == 0)
            {
                // No sweepstakes active.
            }

            if (error_code != SweepstakesApiRelay.ErrorCode.None)
            {
                // Error retrieving active sweepstakes.
            }

            ActiveSweepstakes = null;
            // Without active sweepstakes, the feature stays enabled only while results are
            // pending.
            Enabled = (ActiveResults != null && ActiveResults.Count > 0);
            m_results_pending_or_entries_available.set_value(HasPendingResults);
            m_has_active_daily_sweepstakes.set_value(false);

            refresh_unlocked();
            // Closes any open entries dialog, since there is nothing left to claim.
            close_claim_entries_dialog();
        }

        update_state();
        toggle_hud();

        // The banner call depends on whether the system is disabled or State is Disabled:
        // enable_banner(false) in that case, disable_banner otherwise.
        if (!Singleton<SweepstakesManager>.Instance.SystemEnabled || State == SweepstakesState.Disabled)
        {
            MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner(false);
        }
        else
        {
            MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.disable_banner();
        }
    }

    /// <summary>
    /// The int amount is converted to the float key. An amount of 500 finds its entry; 750 is not a
    /// key and returns an empty string.
    /// </summary>
    public string get_gift_card_sprite_name(int award_amount)
    {
        string name = string.Empty;

        if (!GIFT_CARD_SPRITE_NAMES.TryGetValue(award_amount, out name))
        {
            return string.Empty;
        }

        return name;
    }

    private void close_claim_entries_dialog()
    {
        if (m_dialog_claim_entries != null)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.close(m_dialog_claim_entries.gameObject);
            m_dialog_claim_entries = null;
        }
    }

    /// <summary>
    /// Clears the claim flag, closes the video offer if it is open, sets the not-ready flag, opens
    /// the not-ready dialog and recomputes State.
    /// </summary>
    private void on_claim_entries_error_listener(SweepstakesApiRelay.ErrorCode err)
    {
        m_waiting_for_claim_response = false;

        if (m_video_double_entry_dialog != null)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.close(m_video_double_entry_dialog);
        }

        m_entries_not_ready.set_value(true);
        MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_not_ready_dialog);

        update_state();
    }

    private void on_get_results_error_listener(SweepstakesApiRelay.ErrorCode err)
    {
        // Clearing the flag lets the timer coroutine request results again on its next tick, if a
        // sweepstake has ended.
        m_waiting_for_results_response = false;
    }

    /// <summary>
    /// On error the previous history and prize values are kept. Otherwise it stores the history and
    /// scans every valid drawn sweepstake's positive awards. The largest award in the Processing or
    /// Pending state becomes the claimable prize.
    /// </summary>
    private void on_get_user_history_complete_listener(UserHistoryInfo user_history_info, SweepstakesApiRelay.ErrorCode err)
    {
        if (err != SweepstakesApiRelay.ErrorCode.None)
        {
            return;
        }

        UserHistory = user_history_info;
        HasPendingPrizes = false;
        // This starts as a new RewardInfo. The first qualifying award replaces it through the
        // IsValidObject check, and later ones replace it only if larger: with qualifying awards of
        // 100 and 500, it ends as 500.
        CyleBex.Sweepstakes.RewardInfo reward_info = new CyleBex.Sweepstakes.RewardInfo();

        // Check if the player has unclaimed prizes. Results pending or claimed.
        foreach (DrawnSweepstakeInfo drawn_sweepstakes in user_history_info.Sweepstakes)
        {
            if (!drawn_sweepstakes.IsValidObject)
            {
                continue;
            }

            foreach (CyleBex.Sweepstakes.RewardInfo award in drawn_sweepstakes.Awards)
            {
                if (!award.IsValidObject || award.RewardAmount <= 0)
                {
                    continue;
                }

                if (drawn_sweepstakes.CurrentState == CyleBex.Sweepstakes.ClaimState.Processing || drawn_sweepstakes.CurrentState == CyleBex.Sweepstakes.ClaimState.Pending)
                {
                    if (!reward_info.IsValidObject || award.RewardAmount > reward_info.RewardAmount)
                    {
                        reward_info = award;
                    }
                }

                // HasPendingPrizes uses a wider set of states than the claimable prize, also
                // counting Sent and Viewed.
                if (drawn_sweepstakes.CurrentState == CyleBex.Sweepstakes.ClaimState.Processing || drawn_sweepstakes.CurrentState == CyleBex.Sweepstakes.ClaimState.Pending
                    || drawn_sweepstakes.CurrentState == CyleBex.Sweepstakes.ClaimState.Sent || drawn_sweepstakes.CurrentState == CyleBex.Sweepstakes.ClaimState.Viewed)
                {
                    HasPendingPrizes = true;
                }
            }
        }

        // Set menu button type
        if (user_history_info.Sweepstakes.Any(x => x.Awards.Any(y => y.RewardType == AWARD_TYPE_AMAZON_GIFT_CARD)))
        {
            m_menu_button_type.set_value(AWARD_TYPE_AMAZON_GIFT_CARD);
        }
        else
        {
            m_menu_button_type.set_value(AWARD_TYPE_PREMIUM_CURRENCY);
        }

        // The claimable type and amount are only written when a prize is found, so earlier values
        // remain when there is none.
        m_has_unclaimed_prizes.set_value(reward_info.IsValidObject);

        // If unclaimed prizes exists, set values
        if (reward_info.IsValidObject)
        {
            m_claimable_award_type.set_value(reward_info.RewardType);
            m_claimable_prize_amount.set_value(reward_info.RewardAmount);

            // Only update the gift card value if this is a new prize amount
            if (reward_info.RewardType == AWARD_TYPE_AMAZON_GIFT_CARD)
            {
                // Only gift card prizes update the sprite name; an amount missing from the table
                // sets it to an empty string.
                string name = get_gift_card_sprite_name(reward_info.RewardAmount);
                m_claimable_gift_card_sprite_name.set_value(name);
            }
        }

        update_state();

        if (on_sweepstakes_history_updated_event != null)
        {
            on_sweepstakes_history_updated_event();
        }
    }

    /// <summary>
    /// INamedValueProvider, ICallbackProvider
    /// </summary>
    public void register_named_values()
    {
        // Each value is created under a "Sweepstakes." key with the initial value shown. Any lazy
        // getter that calls this method runs every one of these lines.
        m_sweepstakes_promotion_type = NamedValueRegistry.Root.set_int("Sweepstakes.PromotionType", (int)SweepstakesPromotionType.UNDEFINED);
        m_sweepstakes_disclosure = NamedValueRegistry.Root.set_string("Sweepstakes.Disclosure", string.Empty);
        m_sweepstakes_promotional_rules_url = NamedValueRegistry.Root.set_string("Sweepstakes.PromotionalRulesURL", string.Empty);
        m_sweepstakes_enabled = NamedValueRegistry.Root.set_bool("Sweepstakes.Enabled", false);
        m_sweepstakes_state = NamedValueRegistry.Root.set_int("Sweepstakes.State", (int)SweepstakesState.Disabled);
        m_results_pending = NamedValueRegistry.Root.set_bool("Sweepstakes.ResultsPending", false);
        m_weekly_results_pending = NamedValueRegistry.Root.set_bool("Sweepstakes.WeeklyResultsPending", false);
        m_sweepstakes_unlocked = NamedValueRegistry.Root.set_bool("Sweepstakes.Unlocked", false);
        m_unlock_level = NamedValueRegistry.Root.set_int("Sweepstakes.UnlockLevel", 0);
        m_sweepstakes_ftue_active = NamedValueRegistry.Root.set_bool("Sweepstakes.FTUEActive", false);
        m_entries_not_ready = NamedValueRegistry.Root.set_bool("Sweepstakes.EntriesNotReady", false);
        m_results_pending_or_entries_available = NamedValueRegistry.Root.set_bool("Sweepstakes.ResultsPendingOrEntriesAvailable", false);
        m_has_active_daily_sweepstakes = NamedValueRegistry.Root.set_bool("Sweepstakes.HasActiveDailySweepstakes", false);
        m_weekly_auto_entry_awarded = NamedValueRegistry.Root.set_int("Sweepstakes.WeeklyAutoEntryAwarded", 0);
        m_weekly_auto_entry_progress = NamedValueRegistry.Root.set_int("Sweepstakes.WeeklyAutoEntryProgress", 0);
        m_weekly_auto_entry_requirement = NamedValueRegistry.Root.set_int("Sweepstakes.WeeklyAutoEntryRequirement", 0);
        m_weekly_auto_entry_fill_progress = NamedValueRegistry.Root.set_float("Sweepstakes.WeeklyAutoEntryFillProgress", 0.0f);
        m_weekly_current_entry_count = NamedValueRegistry.Root.set_int("Sweepstakes.WeeklyCurrentEntryCount", 0);
        m_sweepstakes_welcome_back_weekly = NamedValueRegistry.Root.set_bool("Sweepstakes.WelcomeBackWeekly", false);
        m_has_uncalculated_results = NamedValueRegistry.Root.set_bool("Sweepstakes.HasUncalculatedResults", false);
        m_has_unclaimed_prizes = NamedValueRegistry.Root.set_bool("Sweepstakes.HasUnclaimedPrizes", false);
        m_claimable_award_type = NamedValueRegistry.Root.set_string("Sweepstakes.ClaimableAwardType", string.Empty);
        m_claimable_gift_card_sprite_name = NamedValueRegistry.Root.set_string("Sweepstakes.ClaimableGiftCardSpriteName", string.Empty);
        m_claimable_prize_amount = NamedValueRegistry.Root.set_float("Sweepstakes.ClaimablePrizeAmount", 0.0f);
        m_menu_button_type = NamedValueRegistry.Root.set_string("Sweepstakes.MenuButtonType", string.Empty);
    }

    /// <summary>
    /// Binds each UI callback name to its listener; every listener takes a button index and a
    /// GameObject.
    /// </summary>
    public void register_callbacks(bool for_validation = false)
    {
        // Entries
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.OnOpenEntriesDialog", on_open_entries_dialog_listener);
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.OnOpenResultsDialog", on_open_results_dialog_listener);
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.OnOpenHelpDialog", on_open_help_dialog_listener);
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.OnWatchDoubleEntryVideo", on_watch_double_entry_video_listener);
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.OnMissOutDoubleEntryVideo", on_miss_out_double_entry_video_listner);
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.OnOfficialRulesClick", on_official_rules_click_listener);
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.OnReceiveEntriesClick", on_receive_entries_click_listener);
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.OnOpenLifetimeWinningsDialog", on_open_lifetime_winnings_dialog_listener);
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.OnEmailSupportErrorClick", on_email_support_error_click_listener);
    }

    /// <summary>
    /// Handlers
    /// </summary>
    private void on_level_changed_listener(int current_level, int previous_level)
    {
        // Sends the new level to the service first. Unlock is re-evaluated only at or above
        // UnlockLevel, and the data is refetched only if that changes IsUnlocked. With UnlockLevel
        // 10, going from 9 to 10 fetches; going from 10 to 11 does not.
        SweepstakesManager.set_player_value(SweepstakesManager.PlayerValueType.Level, current_level);

        if (current_level >= UnlockLevel)
        {
            bool prev_unlocked = IsUnlocked;
            refresh_unlocked();
            update_state();

            if (prev_unlocked != IsUnlocked)
            {
                get_sweepstakes();
                get_sweepstakes_results();
                get_user_history();
            }
        }
    }

    public void get_sweepstakes()
    {
        // Replies come back through the SweepstakesManager events subscribed in init, not as a
        // return value.
        if (DebugLocked)
        {
            return;
        }

        // Only this fetch updates the timestamp that the resume throttle checks.
        m_last_get_sweepstakes_call = GCDateTime.Now;
        Singleton<SweepstakesManager>.Instance.get_active_sweepstakes();
    }

    public void get_sweepstakes_results()
    {
        if (DebugLocked)
        {
            return;
        }

        Singleton<SweepstakesManager>.Instance.get_results();
    }

    public void get_user_history()
    {
        if (DebugLocked)
        {
            return;
        }

        Singleton<SweepstakesManager>.Instance.get_user_history();
    }

    private void on_application_resume_listener(bool should_start_new_session)
    {
        if (!NetworkStateManager.isConnected)
        {
            return;
        }

        // Update every five minutes.
        if ((GCDateTime.Now - m_last_get_sweepstakes_call).TotalMinutes >= 5)
        {
            // Make sure we have a valid network time to avoid edge cases breaking valid module structures.
            if (!NetworkTime.IsLoginDateSet)
            {
                NetworkTime.on_date_query_success_event += on_date_query_success_listener;
            }
            else
            {
                get_sweepstakes();
                get_sweepstakes_results();
                get_user_history();
            }
        }
    }

    public void on_open_entries_dialog_listener(int index = 0, GameObject button = null) // also called directly, like DialogWelcomeBack's listeners
    {
        // Goes to the results flow when results are pending, otherwise opens the entries dialog.
        if (HasPendingResults)
        {
            on_open_results_dialog_listener(0, null);
        }
        else
        {
            show_sweepstakes_dialog();
        }
    }

    public void show_error_dialog()
    {
        MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_error_dialog);
    }

    public void show_sweepstakes_dialog()
    {
        // The dialog opens through GameHelper.wait_to_call, and m_dialog_claim_entries is only set
        // once it has opened.
        GameHelper.wait_to_call(this, () =>
        {
            GameObject dialog_obj = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_sweepstakes_dialog);

            if (dialog_obj != null)
            {
                m_dialog_claim_entries = dialog_obj.GetComponent<DialogClaimEntries>();
            }
        });
    }

    public void show_submit_name_dialog()
    {
        MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_submit_name_dialog);
    }

    /// <summary>
    /// Opens the reward machine and starts its sequence with the daily result when one exists,
    /// otherwise the weekly result. It does nothing when no results are active.
    /// </summary>
    private void on_open_results_dialog_listener(int index, GameObject button)
    {
        if (ActiveResults != null && ActiveResults.Count > 0)
        {
            GameObject go = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_reward_machine);
            m_screen_reward_machine = go.GetComponent<DialogScreenRewardMachine>();

            if (m_screen_reward_machine != null)
            {
                SweepstakesResultInfo result_info = ActiveResults.Find(x => x.Type == SweepstakesUIType.daily.ToString());

                // Check the pending results for a weekly result
                if (!result_info.IsValidObject)
                {
                    result_info = ActiveResults.Find(x => x.Type == SweepstakesUIType.weekly.ToString());
                }

                m_screen_reward_machine.begin_sequence(result_info);
                MonoBehaviourSingleton<Sound>.Instance.play_music(m_background_music);
            }
        }
    }

    private void on_open_help_dialog_listener(int index, GameObject button)
    {
        MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_sweepstakes_help_dialog);
    }

    /// <summary>
    /// A linear scan of the init-built array; returns null if the type is missing.
    /// </summary>
    private SweepstakeUIData get_ui_data_by_type(SweepstakesUIType type)
    {
        for (int i = 0; i < m_sweepstakes_ui_data.Length; i++)
        {
            SweepstakeUIData data = m_sweepstakes_ui_data[i];

            if (data.UIType == type)
            {
                return data;
            }
        }

        return null;
    }

    private void on_receive_entries_click_listener(int index, GameObject button)
    {
        // Claiming needs a connection, unless unit-test response data is set on the API relay.
        if (!NetworkStateManager.isConnected && SweepstakesApiRelay.UnitTestResponseData == null)
        {
            StatusMessage.show_message("Internet Connection Required", 3f, false);
            return;
        }

        // Go to results screen if they are waiting on results.
        if (ActiveResults != null && ActiveResults.Count > 0)
        {
            on_open_results_dialog_listener(0, null);
            close_claim_entries_dialog();
            return;
        }

        SweepstakeUIData daily_data = get_ui_data_by_type(SweepstakesUIType.daily);

        // For a daily with unclaimed entries, an "Anonymous" player gets the name dialog.
        // Otherwise the video offer appears if no video has succeeded yet, the sweepstake allows a
        // video multiplier and a video is ready. If not, the claim is sent, doubled when a video
        // already succeeded.
        if (daily_data.HasUnclaimedEntries && daily_data.Sweepstake != null)
        {
            if (Singleton<AccountsManager>.Instance.GCDisplayName == "Anonymous")
            {
                show_submit_name_dialog();
            }
            else if (!m_video_double_entry_suceeded && daily_data.Sweepstake.is_entry_claim_video_multiplier_available() && IsVideoAvailable)
            {
                show_video_double_entry_dialog();
            }
            else
            {
                claim_entries(m_video_double_entry_suceeded);
            }
        }
    }

    /// <summary>
    /// Claims only the first available general entry of the daily. The waiting flag is set, and
    /// State moves to EntriesPending, before the request goes out; a second call is ignored until a
    /// response arrives.
    /// </summary>
    private void claim_entries(bool double_entries)
    {
        if (m_waiting_for_claim_response)
        {
            return;
        }

        SweepstakeUIData daily_data = get_ui_data_by_type(SweepstakesUIType.daily);

        if (daily_data != null)
        {
            if (daily_data.Sweepstake != null)
            {
                EntryInfo first_valid_entry = daily_data.Sweepstake.get_first_available_entry_by_type(SWEEPSTAKES_ENTRY_TYPE_GENERAL);

                if (first_valid_entry.IsValidObject)
                {
                    m_waiting_for_claim_response = true;
                    update_state();
                    Singleton<SweepstakesManager>.Instance.claim_entry(first_valid_entry.EntryGUID, double_entries);
                }
                else
                {
                    // No valid entries.
                }
            }
            else
            {
                // No sweeptakes data.
            }
        }
        else
        {
            // Missing type.
        }
    }

    private void toggle_hud()
    {
        // The bottom HUD opens when there are active sweepstakes, pending results or uncalculated
        // results. Otherwise it is closed only if it is currently the sweepstakes HUD, so other
        // bottom HUDs are left alone.
        if ((ActiveSweepstakes != null && ActiveSweepstakes.Count > 0) || HasPendingResults || m_has_uncalculated_results.get_value())
        {
            m_hud = MonoBehaviourSingleton<HUDManager>.Instance.open_bottom_hud(m_sweepstakes_hud);
        }
        else if (m_hud == MonoBehaviourSingleton<HUDManager>.Instance.CurrentHUDBottom)
        {
            m_hud = null;
            MonoBehaviourSingleton<HUDManager>.Instance.close_bottom_hud();
        }
    }

    private void show_video_double_entry_dialog()
    {
        m_video_double_entry_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_multiply_entries_video_dialog);
    }

    private void on_watch_double_entry_video_listener(int index, GameObject button)
    {
        if (!NetworkStateManager.isConnected)
        {
            StatusMessage.show_message("Internet Connection Required", 3f, false);
            return;
        }

        // Video success and failure come back through the IncentiveRewardSweepstakesDoubleEntry
        // events subscribed in init.
        MonoBehaviourSingleton<IncentiveManager>.Instance.show_incentivized(IncentVideoPlacement.SweepstakesDoubleEntry, IncentiveRewardType.SweepstakesDoubleEntry);
        MonoBehaviourSingleton<DialogManager>.Instance.close(button);
    }

    private void on_miss_out_double_entry_video_listner(int index, GameObject button)
    {
        // Declining the video closes the offer and claims without doubling.
        MonoBehaviourSingleton<DialogManager>.Instance.close(button);
        m_video_double_entry_dialog = null;
        claim_entries(false);
    }

    private void on_watch_double_entry_video_success()
    {
        // Records the success first, so a later receive click also claims doubled. If the login
        // date is not set yet, the claim waits for the next date query through a one-shot
        // listener.
        m_video_double_entry_suceeded = true;

        if (m_video_double_entry_dialog != null)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.close(m_video_double_entry_dialog);
            m_video_double_entry_dialog = null;
        }

        if (NetworkTime.IsLoginDateSet)
        {
            claim_entries(true);
        }
        else
        {
            NetworkTime.on_date_query_success_event += on_network_time_query_success_post_video;
        }
    }

    private void on_network_time_query_success_post_video(DateTime date_time)
    {
        NetworkTime.on_date_query_success_event -= on_network_time_query_success_post_video;
        claim_entries(true);
    }

    private void on_watch_double_entry_video_failed()
    {
        MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_video_not_ready_dialog);
    }

    private void on_official_rules_click_listener(int index, GameObject button)
    {
        // The URL comes from the AB variable, not from the promotional rules named value.
        Application.OpenURL(ABVariables.SWEEPSTAKES_RULES_URL.Value);
    }

    private void on_open_lifetime_winnings_dialog_listener(int index, GameObject button)
    {
        // Fills the dialog with the last stored history; the opened event is raised only if the
        // dialog actually opened.
        GameObject lifetime_go = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_lifetime_winnings_dialog);

        if (lifetime_go != null)
        {
            DialogSweepstakesLifetimeWinnings dialog = lifetime_go.GetComponent<DialogSweepstakesLifetimeWinnings>();

            if (dialog != null)
            {
                dialog.populate_history(UserHistory);
            }

            if (on_sweepstakes_lifetime_winnings_dialog_opened_event != null)
            {
                on_sweepstakes_lifetime_winnings_dialog_opened_event();
            }
        }
    }

    private void on_email_support_error_click_listener(int index, GameObject button)
    {
    }

    public void show_results_dialog(SweepstakesResultInfo result)
    {
        GameObject go = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_results_dialog);

        if (go != null)
        {
            DialogSweepstakesResults dialog = go.GetComponent<DialogSweepstakesResults>();

            if (dialog != null)
            {
                dialog.populate_results(result);
            }
        }
    }

    public void show_results_end_cap_dialog(SweepstakesResultInfo result)
    {
        // Closes the reward machine if it is tracked and stops its music before the end cap opens.
        if (m_screen_reward_machine != null)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.close(m_screen_reward_machine.gameObject);
            m_screen_reward_machine = null;
        }

        MonoBehaviourSingleton<Sound>.Instance.stop_music();

        GameObject go = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_results_end_cap_dialog);

        if (go != null)
        {
            DialogSweepstakesRewardEndCap end_cap = go.GetComponent<DialogSweepstakesRewardEndCap>();

            if (end_cap != null)
            {
                end_cap.populate_results(result);
            }
        }
    }

    /// <summary>
    /// Returns the tier found for the identifier, even when it is not valid. With a debug tier of
    /// SWEEPSTAKES_TIER_GRAND_PRIZE, asking for that identifier sets is_winner to true. Otherwise
    /// the player wins only if a valid tier's Winners contains their display name.
    /// </summary>
    public RewardTierInfo is_user_winner(SweepstakesResultInfo result, string tier_identifier, out bool is_winner)
    {
        RewardTierInfo tier = result.RewardTiers.Find(x => x.TierIdentifier == tier_identifier);

        if (m_debug_force_win_tier_identifier == tier_identifier)
        {
            is_winner = true;
        }
        else if (tier.IsValidObject)
        {
            is_winner = tier.Winners.Contains(Singleton<AccountsManager>.Instance.GCDisplayName);
        }
        else
        {
            is_winner = false;
        }

        return tier;
    }

    private IEnumerator update_timers_coroutine()
    {
        // One WaitForSeconds is reused for every tick.
        WaitForSeconds one_second = new WaitForSeconds(1.0f);

        while (true)
        {
            SweepstakeUIData[] data = m_sweepstakes_ui_data;

            for (int i = 0; i < data.Length; i++)
            {
                SweepstakeUIData ui_data = data[i];
                ui_data.update_timers();
            }

            m_results_pending_or_entries_available.set_value(HasUnclaimedEntries || HasPendingResults);

            update_state();

            // When any active sweepstake has passed its end date, all three fetches run once and
            // the flag blocks repeats until a results response clears it.
            if (!m_waiting_for_results_response && ActiveSweepstakes != null)
            {
                if (ActiveSweepstakes.Exists(x => x.EndDate <= NetworkTime.ProjectedDate))
                {
                    get_sweepstakes();
                    get_sweepstakes_results();
                    get_user_history();
                    m_waiting_for_results_response = true;
                }
            }

            yield return one_second;
        }
    }

    private IEnumerator poll_for_results_coroutine()
    {
        // Checked before the flag is set, so a second start exits while the first is still
        // polling.
        if (m_poll_results_coroutine_running)
        {
            yield break;
        }

        m_poll_results_coroutine_running = true;

        WaitForSeconds one_minute = new WaitForSeconds(60f);

        // Refetches every 60 s while the service reports uncalculated sweepstakes. When it reports
        // none, it clears the flag and stops.
        while (true)
        {
            if (Singleton<SweepstakesManager>.Instance.UncalculatedSweepstakes != null && Singleton<SweepstakesManager>.Instance.UncalculatedSweepstakes.Count > 0)
            {
                get_sweepstakes();
                get_sweepstakes_results();
                get_user_history();
                yield return one_minute;
            }
            else
            {
                m_poll_results_coroutine_running = false;
                yield break;
            }
        }
    }

    /// <summary>
    /// Saves the local viewed flag, sends the acknowledgement to the service, removes the result
    /// from ActiveResults and recomputes the pending flags. ActiveResults must be non-null; the
    /// results listener creates it before calling here.
    /// </summary>
    public void acknowledge_result(string sweepstakes_guid)
    {
        SaveSystemHelper.save_bool(string.Format(SWEEPSTAKES_VIEWED_RESULT, sweepstakes_guid), true);
        List<string> acknowledged_guids = new List<string>();
        acknowledged_guids.Add(sweepstakes_guid);
        Singleton<SweepstakesManager>.Instance.acknowledge_result(acknowledged_guids);

        ActiveResults.RemoveAll(x => x.SweepstakeGUID == sweepstakes_guid);
        m_results_pending.set_value(ActiveResults.Count > 0);
        m_results_pending_or_entries_available.set_value(HasUnclaimedEntries || HasPendingResults);
        m_weekly_results_pending.set_value(ActiveResults.Exists(x => x.Type == SweepstakesUIType.weekly.ToString()));
    }

    public void debug_set_forced_win_tier_identifier(string tier_identifier)
    {
        m_debug_force_win_tier_identifier = tier_identifier;
    }

    public void debug_set_next_promotion_type()
    {
        // Moves the promotion type to the next SweepstakesPromotionType value, through the lazily
        // registered setter.
        PromotionType = EnumExtensions.get_next<SweepstakesPromotionType>(PromotionType, true);
    }
}
