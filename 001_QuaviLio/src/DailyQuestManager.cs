/*
 * Runs a set of three daily quests. It builds the quests, mirrors their progress into named values
 * that the quest screen binds to, and charges quest tokens or premium currency to finish or
 * replace them. Once all three are done, it grants a tiered chest. setup subscribes to save, chest
 * and resource events, registers callbacks and named values, and then calls load, which rebuilds
 * the quests from their saved type, progress and difficulty. Opening the screen creates a
 * repeating timer, ticked from Update, whose listener replaces the set once 24 hours have passed
 * since m_start_date, unless a finished set still awaits its reward. Claiming the reward raises
 * ActiveTier, which picks both the next chest and the difficulty spread of later sets, while a
 * rolling history array records each set's progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Awake assigns the singleton instance; init must run before other members are used, since the
/// named values, loot table and saved quests are created in setup.
/// </summary>
public class DailyQuestManager : MonoBehaviourSingleton<DailyQuestManager>, ICallbackProvider, INamedValueProvider
{
    /// <summary>
    /// Raised from update_quest_values(int) only when a slot moves from incomplete to complete, so
    /// refreshing an already finished quest does not fire it again.
    /// </summary>
    public static Action<QuestType, QuestDifficulty> on_quest_completed_event;
    public static Action on_daily_quest_screen_dismissed_event = null;
    /// <summary>
    /// Receives the tier the reward was granted for, read before ActiveTier is raised.
    /// </summary>
    public static Action<int> on_quest_rewards_granted_event;
    /// <summary>
    /// Raised only by the timer listener after an expired set is replaced, not when the screen
    /// opens or when a replacement is paid for.
    /// </summary>
    public static Action on_new_quests_available_event;

    /// <summary>
    /// Also passed to RewardedChestLootTableUI and SaveableRewardInfo.load_from_save_data, so the
    /// loot table and saved reward entries share this prefix.
    /// </summary>
    public const string REWARD_SAVE_KEY_PREFIX = "DailyQuests";

    /// <summary>
    /// Grace period counted from ExpiryDate: a claimed set keeps its tier only if the next set is
    /// generated within 24 + 48 = 72 hours of the previous start.
    /// </summary>
    private const float QUEST_MAX_TIME_TO_RESET_HOURS = 48.0f;
    private const float QUEST_TIME_LIMIT_HOURS = 24.0f;
    private const int QUEST_COUNT = 3;

    private const string DAILY_QUEST_START_DATE_SAVE_KEY = "DailyQuests.StartDate";
    /// <summary>
    /// The same string is the registry key for m_active_tier in register_named_values.
    /// </summary>
    private const string DAILY_QUEST_ACTIVE_TIER_SAVE_KEY = "DailyQuests.ActiveTier";
    private const string DAILY_QUEST_ARE_REWARDS_CLAIMED_SAVE_KEY = "DailyQuests.AreRewardsClaimed";
    /// <summary>
    /// Formatted with the slot index 0 to 2, e.g. slot 1 gives DailyQuests.Quest1.Type.
    /// </summary>
    private const string DAILY_QUEST_TYPE_SAVE_KEY = "DailyQuests.Quest{0}.Type";
    private const string DAILY_QUEST_CURRENT_VALUE_SAVE_KEY = "DailyQuests.Quest{0}.CurrentValue";
    private const string DAILY_QUEST_DIFFICULTY_SAVE_KEY = "DailyQuests.Quest{0}.Difficulty";
    private const string REWARD_TIER_KEY = "Tier";

    private const string GENERATED_COIN_REWARD_SAVE_KEY = "DailyQuest::GeneratedCoinReward";
    private const string GENERATED_REWARDS_AMOUNT_SAVE_KEY = "DailyQuest::GeneratedRewardsAmount";
    /// <summary>
    /// Once true, the fixed first-time set in generate_random_quests is not produced again for this
    /// save.
    /// </summary>
    private const string GENERATED_QUESTS_SAVE_KEY = "Dailyquest::GeneratedFTUEQuests";
    private const string DAILY_QUEST_HISTORY_SAVE_KEY = "Dailyquest::DailyQuestHistory";
    /// <summary>
    /// DailyQuestHistory holds at most this many entries; record_quest_history_data shifts the
    /// oldest out once the last slot is reached.
    /// </summary>
    private const int MAX_NUM_HISTORY = 30;
    private const string HISTORY_TEMPLATE = "{0}-{1} [{2}],  "; // quest_type - difficulty [current/end]
    private const string QUEST_COMPLETE = "Complete";
    /// <summary>
    /// A default DateTime equals DateTime.MinValue, which save() uses to tell that no quest set has
    /// been started yet.
    /// </summary>
    private DateTime m_start_date = new DateTime();
    [SerializeField]
    private ResourceID m_daily_quest_screen_id = null;
    [SerializeField]
    private QuestData[] m_quest_data = null;

    /// <summary>
    /// These references are null until register_named_values runs inside setup.
    /// </summary>
    private NamedValueInt m_active_tier = null;
    private NamedValueString m_last_quest_completed = null;
    private NamedValueBool m_is_waiting = null;
    private NamedValueString m_time_remaining = null;
    private NamedValueString m_toast_string = null;
    private NamedValueInt m_quest_tokens = null;
    private NamedValueInt m_num_quests_completed = null;
    private NamedValueInt m_unlock_now_cost = null;

    /// <summary>
    /// Sized QUEST_COUNT when built; null until load finds saved data or generate_random_quests
    /// runs.
    /// </summary>
    private QuestBase[] m_current_quests = null;
    /// <summary>
    /// Parallel arrays indexed by quest slot, one registered named value per slot.
    /// </summary>
    private NamedValueBool[] m_quest_complete;
    private NamedValueFloat[] m_quest_fill_value;
    private NamedValueString[] m_quest_description;
    private NamedValueString[] m_quest_sprite_name;
    private NamedValueString[] m_quest_fill_string;
    private NamedValueString[] m_finish_now_cost;
    /// <summary>
    /// Filled here only by load_reward_data; it decides AreRewardsGenerated, which gates chest
    /// generation in update_quest_values.
    /// </summary>
    private List<SaveableRewardInfo> m_current_random_rewards = new List<SaveableRewardInfo>();
    private bool m_is_setup = false;
    private GameObject m_daily_quest_screen = null;
    private bool m_are_rewards_claimed = false;
    private Timer m_expiration_timer = null;
    private int m_current_coin_reward = 0;
    /// <summary>
    /// Set by the timer listener from the difference between now and the expiry time, and reported
    /// by get_aggregate_quest_data.
    /// </summary>
    private int m_milliseconds_remaining = 0;
    /// <summary>
    /// Slot holding the entry for the current set, which save-time records overwrite with fresh
    /// progress.
    /// </summary>
    private int m_current_quest_history_index = 0;
    /// <summary>
    /// Next free slot in DailyQuestHistory; it can reach MAX_NUM_HISTORY after load and is clamped
    /// before the next new entry is written.
    /// </summary>
    private int m_daily_quest_history_index = 0;
    private RewardedChestLootTableUI m_loot_table;
    public string[] DailyQuestHistory { get; private set; }

    public bool UseDebugQuests { get; set; }
    public QuestType DebugQuestEasy { get; set; }
    public QuestType DebugQuestMed { get; set; }
    public QuestType DebugQuestHard { get; set; }


    /// <summary>
    /// Quests expire 24 hours after m_start_date; e.g. a start at 09:00 expires at 09:00 the next
    /// day.
    /// </summary>
    public DateTime ExpiryDate => m_start_date.AddHours(QUEST_TIME_LIMIT_HOURS);
    public bool IsQuestExpired => GCDateTime.Now >= this.ExpiryDate;
    /// <summary>
    /// True when no set exists or the set has expired, but not when all three are done and their
    /// reward is unclaimed; e.g. an expired, fully completed, unclaimed set gives false, so its
    /// chest stays available.
    /// </summary>
    public bool IsNewQuestAvailable { get { return ((this.m_current_quests == null || this.IsQuestExpired) && (!this.AreQuestsCompleted || this.AreRewardsClaimed)); } }

    public int ActiveTier
    {
        get { return m_active_tier.get_value(); }
        // Every write refreshes the loot table view for the new tier's chest, so load, claims and
        // tier resets all update it.
        private set
        {
            m_active_tier.set_value(value);
            this.update_loot_table_values();
        }
    }

    public bool AreQuestsCompleted
    {
        get
        {
            if (m_num_quests_completed == null)
            {
                return false;
            }

            // Reads the registry counter kept by update_quest_values and load, so it stays false
            // until register_named_values has run.
            return m_num_quests_completed.get_value() == QUEST_COUNT;
        }
    }

    public int NumQuestsCompleted
    {
        get
        {
            if (m_num_quests_completed == null)
            {
                return 0;
            }

            return m_num_quests_completed.get_value();
        }
    }

    public bool AreRewardsClaimed { get { return m_are_rewards_claimed; } }

    private bool AreRewardsGenerated
    {
        get
        {
            return (m_current_random_rewards != null && m_current_random_rewards.Count > 0);
        }
    }

    /// <summary>
    /// Builds a flat list: the tier, m_milliseconds_remaining, then, if quests exist, a nested list
    /// of three values per quest (type as int, fill or 1.0 when complete, and finish cost or 0
    /// while tokens are held). With three quests, the nested list has nine items.
    /// </summary>
    public List<object> get_aggregate_quest_data()
    {
        List<object> result = new List<object>();

        result.Add(this.ActiveTier);
        result.Add(m_milliseconds_remaining);

        if (m_current_quests != null)
        {
            List<object> current_quest_data = new List<object>();

            for (int i = 0; i < m_current_quests.Length; i++)
            {
                QuestBase quest = m_current_quests[i];
                current_quest_data.Add((int)quest.QuestType);
                if (quest.IsComplete)
                {
                    current_quest_data.Add(1.0f);
                }
                else
                {
                    current_quest_data.Add(quest.FillValue);
                }
                current_quest_data.Add(m_quest_tokens.get_value() > 0 ? 0 : quest.FinishCost);
            }

            result.Add(current_quest_data);
        }

        return result;
    }

    /// <summary>
    /// Binds the string callback names used by the screen to their receivers; called once from
    /// setup.
    /// </summary>
    public void register_callbacks(bool for_validation = false)
    {
        DefaultCallbackRegistry.Instance.register_callback("DailyQuests.on_show_daily_quest_screen_receiver", on_show_daily_quest_screen_receiver);
        DefaultCallbackRegistry.Instance.register_callback("DailyQuests.on_hide_screen_receiver", on_hide_screen_receiver);
        DefaultCallbackRegistry.Instance.register_callback("DailyQuests.on_force_quest_completion_receiver", on_force_quest_completion_receiver);
        DefaultCallbackRegistry.Instance.register_callback("DailyQuests.on_claim_reward_receiver", on_claim_reward_receiver);
        DefaultCallbackRegistry.Instance.register_callback("DailyQuests.on_unlock_next_receiver", on_unlock_next_receiver);
        DefaultCallbackRegistry.Instance.register_callback("DailyQuests.on_premium_currency_counter_button_pressed_receiver", on_premium_currency_counter_button_pressed_receiver);
    }

    /// <summary>
    /// Creates the registry entries the screen binds to and keeps references for direct updates;
    /// must run before load, which writes to m_num_quests_completed and ActiveTier.
    /// </summary>
    public void register_named_values()
    {
        m_active_tier = NamedValueRegistry.Root.set_int(DAILY_QUEST_ACTIVE_TIER_SAVE_KEY, 0);
        m_last_quest_completed = NamedValueRegistry.Root.set_string("DailyQuests.LastQuestCompleted", string.Empty);
        m_num_quests_completed = NamedValueRegistry.Root.set_int("DailyQuests.NumQuestsComplete", 0);
        m_is_waiting = NamedValueRegistry.Root.set_bool("DailyQuests.IsWaiting", false);
        m_time_remaining = NamedValueRegistry.Root.set_string("DailyQuests.TimeRemaining", "00:00:00");
        m_toast_string = NamedValueRegistry.Root.set_string("DailyQuests.ToastString", "NEW QUEST AVAILABLE");
        m_quest_tokens = NamedValueRegistry.Root.set_int("DailyQuests.QuestTokens", 0);
        m_unlock_now_cost = NamedValueRegistry.Root.set_int("DailyQuests.UnlockNowCost", 0);

        m_quest_complete = new NamedValueBool[QUEST_COUNT];
        m_quest_fill_value = new NamedValueFloat[QUEST_COUNT];
        m_quest_description = new NamedValueString[QUEST_COUNT];
        m_quest_sprite_name = new NamedValueString[QUEST_COUNT];
        m_quest_fill_string = new NamedValueString[QUEST_COUNT];
        m_finish_now_cost = new NamedValueString[QUEST_COUNT];

        // One group of entries per slot, keyed DailyQuests.Quest0 through DailyQuests.Quest2.
        for (int i = 0; i < QUEST_COUNT; i++)
        {
            m_quest_complete[i] = NamedValueRegistry.Root.set_bool($"DailyQuests.Quest{i}.Complete", false);
            m_quest_fill_value[i] = NamedValueRegistry.Root.set_float($"DailyQuests.Quest{i}.FillValue", 0.0f);
            m_quest_description[i] = NamedValueRegistry.Root.set_string($"DailyQuests.Quest{i}.Description", "description");
            m_quest_sprite_name[i] = NamedValueRegistry.Root.set_string($"DailyQuests.Quest{i}.SpriteName", string.Empty);
            m_quest_fill_string[i] = NamedValueRegistry.Root.set_string($"DailyQuests.Quest{i}.FillString", "0/0");
            m_finish_now_cost[i] = NamedValueRegistry.Root.set_string($"DailyQuests.Quest{i}.FinishNowCost", string.Empty);
        }

        // Created here because the ActiveTier setter uses it, and load sets ActiveTier soon after
        // in setup.
        m_loot_table = new RewardedChestLootTableUI(REWARD_SAVE_KEY_PREFIX);
    }

    private void Awake()
    {
        // Makes the instance reachable through the singleton before init runs.
        MonoBehaviourSingleton<DailyQuestManager>.Instance = this;
    }

    public void init()
    {
        setup();
    }

    /// <summary>
    /// The debug quest types are reset on every call, but subscriptions, registration and load
    /// happen only on the first call, guarded by m_is_setup, so repeated init calls add no
    /// duplicate event handlers.
    /// </summary>
    private void setup()
    {
        this.DebugQuestEasy = QuestType.Invalid;
        this.DebugQuestMed = QuestType.Invalid;
        this.DebugQuestHard = QuestType.Invalid;

        if (!m_is_setup)
        {
            this.m_is_setup = true;
            Main.on_before_save_event += on_before_save_listener;

            RewardedChestManager.on_open_chest_clicked_event += on_open_chest_clicked_listener;
            RewardedChestManager.on_claim_rewards_clicked_event += on_claim_rewards_clicked_listener;
            RewardedChestManager.on_spawn_rewards_finished_event += on_spawn_rewards_finished_listener;

            this.register_callbacks(false);
            this.register_named_values();

            // Default costs shown before any quest set exists; update_quest_values later replaces
            // the finish cost per quest.
            this.m_unlock_now_cost.set_value(ABVariables.DAILY_QUEST_UNLOCK_COST.Value);

            for (int i = 0; i < QUEST_COUNT; i++)
            {
                m_finish_now_cost[i].set_value(ABVariables.DAILY_QUEST_FINISH_COST.Value.ToString());
            }

            PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;

            // Runs last because it depends on the named values and loot table created above.
            load();
        }
    }

    private void on_spawn_rewards_finished_listener(RewardedChestSource source, string chest_type, string rewards)
    {
        // One of three routes into on_rewards_claimed; its guard makes whichever route arrives
        // first the only one that counts.
        if (source == RewardedChestSource.DailyQuest)
        {
            this.on_rewards_claimed();
        }
    }


    /// <summary>
    /// The finish-now labels change only when the token count actually moves. This reads
    /// m_current_quests, and falls back to the default finish cost when no quests exist yet.
    /// </summary>
    private void on_player_resource_changed_listener(PlayerResourceType resource_type, int amount, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
    {
        if (resource_type == PlayerResourceType.QuestTokens && delta != 0)
        {
            m_quest_tokens.set_value(MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.QuestTokens));

            for (int i = 0; i < QUEST_COUNT; i++)
            {
                m_finish_now_cost[i].set_value(m_quest_tokens.get_value() > 0 ? "Free!" : (m_current_quests == null ? ABVariables.DAILY_QUEST_FINISH_COST.Value.ToString() : (m_current_quests[i]).FinishCost.ToString()));
            }
        }
    }

    /// <summary>
    /// Opens the quest dialog unless another screen holds the lock. HUD, shake, banner ads and
    /// popups are switched off here and back on in on_closed_reciever, so the two must stay paired.
    /// </summary>
    public void on_show_daily_quest_screen_receiver(int index = 0, GameObject button = null)
    {
        if (Menus.IsScreenLocked)
        {
            return;
        }
        
        Menus.IsScreenLocked = true;

        MonoBehaviourSingleton<RateUsSystem>.Instance.IsEnabled = false;
        MonoBehaviourSingleton<HUDManager>.Instance.hide_hud();
        MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeEnabled = false;
        MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.disable_banner();
        MonoBehaviourSingleton<PopupManager>.Instance.disable_popups();

        m_daily_quest_screen = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_daily_quest_screen_id);
        m_daily_quest_screen.GetComponent<DialogBase>().on_hidden_event += on_closed_reciever;

        // The timer exists only while the dialog is open; Update ticks it, and on_closed_reciever
        // unsubscribes and drops it. The interval argument evaluates to 24 / 24 = 1.0.
        m_expiration_timer = new Timer(null, null);
        this.m_expiration_timer.init_repeating_timer(QUEST_TIME_LIMIT_HOURS / 24.0f, on_timer_update_listener);
        // Generation comes before the refresh because update_quest_values reads every slot of
        // m_current_quests.
        if (this.IsNewQuestAvailable)
        {
            this.generate_random_quests();
        }
        this.update_quest_values();
    }

    public void on_hide_screen_receiver(int index = 0, GameObject button = null)
    {
        MonoBehaviourSingleton<DialogManager>.Instance.close(m_daily_quest_screen);
    }

    /// <summary>
    /// Undoes each change made by on_show_daily_quest_screen_receiver and tears down the timer
    /// before announcing the dismissal.
    /// </summary>
    private void on_closed_reciever(DialogBase dialog)
    {
        Menus.IsScreenLocked = false;

        MonoBehaviourSingleton<RateUsSystem>.Instance.IsEnabled = true;
        MonoBehaviourSingleton<HUDManager>.Instance.show_hud();
        MonoBehaviourSingleton<PopupManager>.Instance.enable_popups(false);
        MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeEnabled = true;
        MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner(true);

        m_daily_quest_screen = null;
        m_expiration_timer.unsubscribe_expiration_listener(on_timer_update_listener);
        m_expiration_timer = null;

        if (on_daily_quest_screen_dismissed_event != null)
        {
            on_daily_quest_screen_dismissed_event();
        }
    }

    /// <summary>
    /// Finishes the quest in slot index. A held quest token pays for it with no currency spent;
    /// otherwise the quest's FinishCost in premium currency is charged, or the not-enough-currency
    /// dialog opens and nothing else changes.
    /// </summary>
    private void on_force_quest_completion_receiver(int index = 0, GameObject button = null)
    {
        if (m_quest_tokens.get_value() > 0)
        {
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.QuestTokens, 1, PlayerResourceChangeType.DailyQuest, null, null);
            m_current_quests[index].force_completion();
            // Records m_num_quests_completed as it stands once force_completion returns.
            BonusTestDailyQuests.PriorQuestsCompleted = NumQuestsCompleted;
        }
        else
        {
            int cost = m_current_quests[index].FinishCost;
            if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.PremiumCurrency, cost))
            {
                MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PremiumCurrency, cost, PlayerResourceChangeType.DailyQuestFinishNow, m_current_quests[index].Difficulty.ToString(), m_current_quests[index].QuestType.ToString());
                m_current_quests[index].force_completion();
                BonusTestDailyQuests.PriorQuestsCompleted = NumQuestsCompleted;
            }
            else
            {
                MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, "DailyQuestFinishNow", cost, false, null);
            }
        }
        
    }

    /// <summary>
    /// Shows the chest for the current tier, e.g. Tier2, and marks the reward claimed; the chest
    /// events also call on_rewards_claimed, which ignores the repeats.
    /// </summary>
    private void on_claim_reward_receiver(int index = 0, GameObject button = null)
    {
        MonoBehaviourSingleton<RewardedChestManager>.Instance.show_rewarded_chest(RewardedChestSource.DailyQuest, REWARD_TIER_KEY + this.ActiveTier.ToString());
        this.on_rewards_claimed();
    }

    /// <summary>
    /// Acts once per quest set: m_are_rewards_claimed is cleared only by generate_random_quests or
    /// set by load, so a second call for the same set returns at once.
    /// </summary>
    private void on_rewards_claimed()
    {
        if (m_are_rewards_claimed)
        {
            return;
        }

        m_are_rewards_claimed = true;

        if (on_quest_rewards_granted_event != null)
        {
            // Listeners receive the tier just completed, before the increment below.
            on_quest_rewards_granted_event(this.ActiveTier);
        }

        // The tier stops at 6; e.g. tier 5 rises to 6, and a claim at 6 leaves it at 6.
        if (this.ActiveTier < 6) // max active tier
        {
            ++this.ActiveTier;
        }

        // Refreshes the waiting state and toast text, then saves so the claim survives a restart.
        this.update_quest_values();
        this.save();
    }

    private void on_open_chest_clicked_listener(RewardedChestSource source, string chest_type)
    {
        if (source != RewardedChestSource.DailyQuest)
        {
            return;
        }

        this.on_rewards_claimed();
    }

    private void on_claim_rewards_clicked_listener(RewardedChestSource source, string chest_type)
    {
        if (source != RewardedChestSource.DailyQuest)
        {
            return;
        }

        // Closes the quest dialog, which runs on_closed_reciever, then calls pause on the current
        // machine with false.
        MonoBehaviourSingleton<DialogManager>.Instance.close(m_daily_quest_screen);
        MachineProxy.CurrentMachine.pause(false, false, "DailyQuestClaimReward");
    }

    /// <summary>
    /// Pays premium currency to replace the current set early. m_start_date is set to now before
    /// generate_random_quests, so IsQuestExpired is false there and neither tier-reset condition
    /// holds; a paid unlock keeps the tier.
    /// </summary>
    private void on_unlock_next_receiver(int index = 0, GameObject button = null)
    {
        int cost = ABVariables.DAILY_QUEST_UNLOCK_COST.Value;

        if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.PremiumCurrency, cost))
        {
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PremiumCurrency, cost, PlayerResourceChangeType.DailyQuestUnlock, null, "DailyQuestUnlock");
            this.m_start_date = GCDateTime.Now;
            this.generate_random_quests();
            this.update_quest_values();
        }
        else
        {
            MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, "DailyQuestUnlock", cost, false, null);
        }
    }

    public void on_premium_currency_counter_button_pressed_receiver(int index_in, GameObject object_in)
    {
        DialogShop.open_shop(ShopDisplaySource.DailyQuestPremiumCounter);
    }


    private void on_before_save_listener()
    {
        save();
    }

    /// <summary>
    /// Writes the start date, tier, claim flag and each slot's type, progress and difficulty only
    /// once a set has been started; the history is written every time.
    /// </summary>
    private void save()
    {
        if (this.m_start_date != DateTime.MinValue)
        {
            SaveSystemHelper.set_date(DAILY_QUEST_START_DATE_SAVE_KEY, m_start_date);
            SaveSystemHelper.set_int(DAILY_QUEST_ACTIVE_TIER_SAVE_KEY, this.ActiveTier);
            SaveSystemHelper.save_bool(DAILY_QUEST_ARE_REWARDS_CLAIMED_SAVE_KEY, this.AreRewardsClaimed);

            for (int i = 0; i < QUEST_COUNT; i++)
            {
                SaveSystemHelper.set_int(string.Format(DAILY_QUEST_TYPE_SAVE_KEY, i), (int)(m_current_quests[i].QuestType));
                SaveSystemHelper.set_int(string.Format(DAILY_QUEST_CURRENT_VALUE_SAVE_KEY, i), (int)(m_current_quests[i].CurrentValue));
                SaveSystemHelper.set_int(string.Format(DAILY_QUEST_DIFFICULTY_SAVE_KEY, i), (int)(m_current_quests[i].Difficulty));
            }
        }

        // Rewrites the current set's history entry with its latest progress before the array is
        // joined.
        this.record_quest_history_data(false);
        // Entries are joined with | and split on it in load; null slots become empty segments,
        // which load skips.
        SaveSystemHelper.set_string(DAILY_QUEST_HISTORY_SAVE_KEY, string.Join("|", this.DailyQuestHistory));

        // the reason we are not saving rewards is so we can guarantee that a person doesn't re-roll rewards by restarting the game mid-session.
    }

    /// <summary>
    /// Linear search that returns the first entry with a matching type, or null when none matches.
    /// </summary>
    private QuestData get_quest_data(QuestType type)
    {
        foreach (QuestData data in m_quest_data)
        {
            if (data.QuestType == type)
            {
                return data;
            }
        }

        return null;
    }

    /// <summary>
    /// With no saved start date, nothing is rebuilt, m_current_quests stays null, and
    /// IsNewQuestAvailable is true when the screen first opens.
    /// </summary>
    private void load()
    {
        DailyQuestHistory = new string[MAX_NUM_HISTORY];
        if (SaveSystemHelper.has_key(DAILY_QUEST_START_DATE_SAVE_KEY))
        {
            this.m_start_date = SaveSystemHelper.get_date(DAILY_QUEST_START_DATE_SAVE_KEY, DateTime.MinValue);
            this.ActiveTier = SaveSystemHelper.get_int(DAILY_QUEST_ACTIVE_TIER_SAVE_KEY, 0);
            m_are_rewards_claimed = SaveSystemHelper.load_bool(DAILY_QUEST_ARE_REWARDS_CLAIMED_SAVE_KEY, false);

            m_current_quests = new QuestBase[QUEST_COUNT];

            for (int i = 0; i < QUEST_COUNT; i++)
            {
                // Missing keys read as 0, which is cast to the enum's zero value.
                QuestType type = (QuestType)SaveSystemHelper.get_int(string.Format(DAILY_QUEST_TYPE_SAVE_KEY, i), 0);
                int current_value = SaveSystemHelper.get_int(string.Format(DAILY_QUEST_CURRENT_VALUE_SAVE_KEY, i), 0);
                QuestDifficulty difficulty = (QuestDifficulty)SaveSystemHelper.get_int(string.Format(DAILY_QUEST_DIFFICULTY_SAVE_KEY, i), 0);

                QuestData data = get_quest_data(type);

                // Passing the saved progress restores the quest partway through, in the same slot
                // it was generated for.
                m_current_quests[i] = QuestBase.Create(data, difficulty, i, current_value);

                if (m_current_quests[i].IsComplete)
                {
                    // Adds each completed quest to the registered counter, which starts at 0 after
                    // registration.
                    m_num_quests_completed.set_value(m_num_quests_completed.get_value() + 1);
                }
            }

            var full_history = SaveSystem.get_string(DAILY_QUEST_HISTORY_SAVE_KEY, string.Empty);
            var history = full_history.Split('|');
            foreach(var h in history)
            {
                if (string.IsNullOrEmpty(h))
                {
                    continue;
                }
                // Leaves the current-set index on the last loaded entry and the next index one
                // past it; e.g. three saved entries give 2 and 3.
                this.m_current_quest_history_index = m_daily_quest_history_index;
                DailyQuestHistory[m_daily_quest_history_index++] = h;
            }

            // Loading rewards before the refresh lets AreRewardsGenerated see saved rewards, so
            // update_quest_values does not generate a second chest roll for a set already
            // completed.
            this.load_reward_data();
            this.update_quest_values();
        }
    }

    /// <summary>
    /// Reads the saved reward count and loads each reward by index; entries that load as null are
    /// dropped, so the list can be shorter than the saved count.
    /// </summary>
    private void load_reward_data()
    {
        this.m_current_random_rewards.Clear();

        m_current_coin_reward = SaveSystemHelper.get_int(GENERATED_COIN_REWARD_SAVE_KEY, 0);

        int rewards_generated = SaveSystemHelper.get_int(GENERATED_REWARDS_AMOUNT_SAVE_KEY, 0);
        for (int i = 0; i < rewards_generated; ++i)
        {
            SaveableRewardInfo loaded_info = SaveableRewardInfo.load_from_save_data(i, REWARD_SAVE_KEY_PREFIX);
            if (loaded_info == null)
            {
                continue; // skip invalid rewards
            }

            this.m_current_random_rewards.Add(loaded_info);
        }
    }

    /// <summary>
    /// Writes the coin reward, the count, then each reward under its index, matching the keys
    /// load_reward_data reads.
    /// </summary>
    private void save_reward_data()
    {
        SaveSystemHelper.set_int(GENERATED_COIN_REWARD_SAVE_KEY, m_current_coin_reward);
        SaveSystemHelper.set_int(GENERATED_REWARDS_AMOUNT_SAVE_KEY, this.m_current_random_rewards.Count);

        for (int i = 0; i < this.m_current_random_rewards.Count; ++i)
        {
            if (this.m_current_random_rewards.Count <= i)
            {
                continue; // ignore invalid rewards
            }

            this.m_current_random_rewards[i].save_reward_data(i);
        }
    }

    /// <summary>
    /// Replaces all three quests and starts a new 24-hour window from now. The screen opener checks
    /// IsNewQuestAvailable first, and the timer checks expiry first; on_unlock_next_receiver calls
    /// it after payment to skip the wait.
    /// </summary>
    private void generate_random_quests()
    {
        // Cases:
        // Previous quests expired without being completed.
        // Previous rewards claimed, but the reset window has passed.
        if ((this.IsQuestExpired && !this.AreQuestsCompleted)
                || 
            (this.ExpiryDate != DateTime.MinValue
                && this.AreRewardsClaimed
                && GCDateTime.Now > ExpiryDate.AddHours(QUEST_MAX_TIME_TO_RESET_HOURS)))
        {
            // The tier drops to 0 when a set expired unfinished, or when a claimed set was left
            // more than 48 hours past expiry; e.g. a start on day 0 at 09:00 expires on day 1 at
            // 09:00, and regenerating after day 3 at 09:00 resets the tier.
            this.ActiveTier = 0;
        }

        // The resets below start the new set unfinished and unclaimed, with the completed counter
        // back at 0.
        m_start_date = GCDateTime.Now;
        m_is_waiting.set_value(false);
        m_num_quests_completed.set_value(0);
        m_are_rewards_claimed = false;

        m_current_quests = new QuestBase[QUEST_COUNT];
        // The first set ever generated for a save is fixed: a Shake quest on the vanilla platform
        // or a Roll quest elsewhere, then CoinCollect and MysteryBoxCollect, all Easy.
        if (!SaveSystemHelper.load_bool(GENERATED_QUESTS_SAVE_KEY, false))
        {
            // Force this variation of quests to get generated

            QuestData q1 = Platforms.IsVanilla ? m_quest_data.FirstOrDefault(x => x.QuestType == QuestType.Shake) : m_quest_data.FirstOrDefault(x => x.QuestType == QuestType.Roll);
            m_current_quests[0] = QuestBase.Create(q1, QuestDifficulty.Easy, 0, 0);
            QuestData q2 = m_quest_data.FirstOrDefault(x => x.QuestType == QuestType.CoinCollect);
            m_current_quests[1] = QuestBase.Create(q2, QuestDifficulty.Easy, 1, 0);
            QuestData q3 = m_quest_data.FirstOrDefault(x => x.QuestType == QuestType.MysteryBoxCollect);
            m_current_quests[2] = QuestBase.Create(q3, QuestDifficulty.Easy, 2, 0);


            SaveSystemHelper.save_bool(GENERATED_QUESTS_SAVE_KEY, true);
        }
        else
        {
            // Takes pool entries in the order left by shuffle(), filling slots 0, 1 and 2 in turn
            // with the first entries that pass the filters below.
            m_quest_data.shuffle();

            int difficulty_index = 0;
            foreach (var data in m_quest_data)
            {
                // Skips entries whose QuestPlatform flags lack the bit of the running platform.
                if (Platforms.IsVanilla && ((data.QuestPlatform & QuestPlatform.Vanilla) == 0))
                {
                    continue;
                }

                if (Platforms.IsJackpot && ((data.QuestPlatform & QuestPlatform.Jackpot) == 0))
                {
                    continue;
                }

                if (Platforms.IsHaunted && ((data.QuestPlatform & QuestPlatform.Haunted) == 0))
                {
                    continue;
                }

                if (Platforms.IsPirates && ((data.QuestPlatform & QuestPlatform.Pirates) == 0))
                {
                    continue;
                }

                // Because && binds tighter than ||, PuzzleCollect is skipped for slot 0, for slot
                // 1 at tier 0, whenever puzzles are locked or all done, and for slot 2 when
                // exactly one piece remains to collect.
                if (data.QuestType == QuestType.PuzzleCollect && (difficulty_index == 0 || (difficulty_index == 1 && this.ActiveTier == 0) || (MonoBehaviourSingleton<PuzzleManager>.Instance.IsPuzzleSystemLocked || MonoBehaviourSingleton<PuzzleManager>.Instance.AreAllPuzzlesCompleted || difficulty_index == 2 && (MonoBehaviourSingleton<PuzzleManager>.Instance.CurrentMaxNumPieces - MonoBehaviourSingleton<PuzzleManager>.Instance.CurrentNumPiecesCollected) == 1)))
                {
                    continue;
                }

                if (data.QuestType == QuestType.CollectCraftingKeys && !MonoBehaviourSingleton<CraftingManager>.Instance.IsUnlocked)
                {
                    continue;
                }

                if (data.QuestType == QuestType.FortuneWheel && !MonoBehaviourSingleton<SpinWheelManager>.Instance.IsUnlocked)
                {
                    continue;
                }

                // At tier 0 the set is Easy, Easy, Medium; at higher tiers the difficulty is the
                // slot index cast to QuestDifficulty, so slots 0, 1 and 2 get values 0, 1 and 2.
                if (this.ActiveTier == 0)
                {
                    if (difficulty_index == 0 || difficulty_index == 1)
                    {
                        m_current_quests[difficulty_index] = QuestBase.Create(data, QuestDifficulty.Easy, difficulty_index, 0);
                    }
                    else
                    {
                        m_current_quests[difficulty_index] = QuestBase.Create(data, QuestDifficulty.Medium, difficulty_index, 0);
                    }
                }
                else
                {
                    m_current_quests[difficulty_index] = QuestBase.Create(data, (QuestDifficulty)difficulty_index, difficulty_index, 0);
                }

                difficulty_index++;
                // Stops once slot 2 is filled.
                if (difficulty_index > QUEST_COUNT - 1)
                {
                    break;
                }
            }
        }

        // Adds a new history entry for the set, then saves so the set and its history persist.
        this.record_quest_history_data(true);
        save();
    }

    /// <summary>
    /// Formats each quest as type-difficulty [current/complete], or Complete when done. A new set
    /// gets its own entry; otherwise the current set's entry is rewritten with fresh progress.
    /// </summary>
    private void record_quest_history_data(bool new_quests)
    {
        if (m_current_quests == null)
        {
            return;
        }

        StringBuilder quest_history = new StringBuilder();
        for(int i = 0; i < m_current_quests.Length; ++i)
        {
            var quest = m_current_quests[i];
            var progress = quest.IsComplete ? QUEST_COMPLETE : $"{quest.CurrentValue}/{quest.CompleteValue}";
            quest_history.AppendFormat(HISTORY_TEMPLATE, m_current_quests[i].QuestType, m_current_quests[i].Difficulty, progress);
        }

        if (new_quests)
        {
            m_daily_quest_history_index = Mathf.Clamp(m_daily_quest_history_index, 0, MAX_NUM_HISTORY - 1); // Important - if we optimize or remove this line you need to clamp this somewhere else. 
            m_current_quest_history_index = m_daily_quest_history_index;
            // Example: after loading 30 entries the next index is 30, clamped to 29, so the
            // entries shift down, the oldest is dropped, and the new set lands in slot 29, where
            // the index then stays.
            if (m_daily_quest_history_index == MAX_NUM_HISTORY - 1)
            {   // If we are at the max index then shift the old history down by one
                string[] new_array = new string[MAX_NUM_HISTORY];
                Array.Copy(DailyQuestHistory, 1, new_array, 0, MAX_NUM_HISTORY - 1);
                DailyQuestHistory = new_array;
                DailyQuestHistory[m_daily_quest_history_index] = quest_history.ToString();

            }
            else 
            { 
                DailyQuestHistory[m_daily_quest_history_index++] = quest_history.ToString();
            }
        }
        else
        {
            DailyQuestHistory[m_current_quest_history_index] = quest_history.ToString();
        }
    }

    /// <summary>
    /// Looks up the chest for the current tier key, e.g. Tier0, and hands it to the loot table
    /// view.
    /// </summary>
    private void update_loot_table_values()
    {
        var chest = MonoBehaviourSingleton<RewardedChestManager>.Instance.get_chest(RewardedChestSource.DailyQuest, REWARD_TIER_KEY + this.ActiveTier.ToString());
        this.m_loot_table.update_loot_table_values(chest);
    }

    /// <summary>
    /// Refreshes the token count first, because each per-slot update shows Free! instead of the
    /// finish cost while tokens are held; every slot of m_current_quests must exist.
    /// </summary>
    public void update_quest_values()
    {
        m_quest_tokens.set_value(MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.QuestTokens));
        for (int x = 0; x < QUEST_COUNT; x++)
        {
            update_quest_values(x);
            this.m_quest_description[x].set_value(m_current_quests[x].Description);
            this.m_quest_sprite_name[x].set_value(m_current_quests[x].SpriteName);
        }
    }

    /// <summary>
    /// Pushes one quest's state to its named values and raises the completion event when it
    /// changes.
    /// </summary>
    public void update_quest_values(int index)
    {
        QuestBase quest = m_current_quests[index];
        // Read before the overwrite so the change to complete can be detected below.
        bool was_complete = this.m_quest_complete[index].get_value();
        this.m_quest_complete[index].set_value(quest.IsComplete);
        this.m_quest_fill_value[index].set_value(quest.FillValue);
        this.m_quest_fill_string[index].set_value(quest.FillString);
        m_finish_now_cost[index].set_value(m_quest_tokens.get_value() > 0 ? "Free!" : (quest?.FinishCost).ToString());

        // Recounts completions across all slots, not just index, so the counter stays correct
        // whichever quest changed.
        int num_quests_completed = 0;
        for (int x = 0; x < QUEST_COUNT; x++)
        {
            if (m_current_quests[x].IsComplete)
            {
                ++num_quests_completed;
            }
        }

        // Chest rewards are generated only when the count moves from below 3 to 3 and none are
        // loaded; e.g. finishing the last quest with the counter at 2 triggers it, while later
        // refreshes at 3 do not.
        if (m_num_quests_completed.get_value() < QUEST_COUNT && num_quests_completed == QUEST_COUNT && !AreRewardsGenerated)
        {
            MonoBehaviourSingleton<RewardedChestManager>.Instance.generate_rewards(RewardedChestSource.DailyQuest, REWARD_TIER_KEY + this.ActiveTier.ToString(), false);
        }

        m_num_quests_completed.set_value(num_quests_completed);

        if (!was_complete && quest.IsComplete)
        {
            m_last_quest_completed.set_value(quest.SpriteName);

            if (on_quest_completed_event != null)
            {
                on_quest_completed_event(quest.QuestType, quest.Difficulty);
            }
        }

        // Waiting means the set is finished and claimed but its 24 hours are not over; the toast
        // points at the reward while a finished set is unclaimed.
        m_is_waiting.set_value(!this.IsQuestExpired && this.AreQuestsCompleted && this.AreRewardsClaimed);
        m_toast_string.set_value((this.AreQuestsCompleted && !this.AreRewardsClaimed) ? "REWARDS UNLOCKED" : "NEW QUEST AVAILABLE");
    }

    /// <summary>
    /// Ticks the timer only while the quest dialog is open, since m_expiration_timer is null
    /// otherwise.
    /// </summary>
    private void Update()
    {
        if (m_expiration_timer != null)
        {
            m_expiration_timer.update();
        }
    }

    /// <summary>
    /// Refreshes the countdown text on each tick. After expiry, a new set is generated unless all
    /// quests are done and the reward is still unclaimed, which keeps the chest claimable.
    /// </summary>
    private void on_timer_update_listener()
    {
        DateTime current_time = GCDateTime.Now;
        m_milliseconds_remaining = (int)(current_time - m_start_date.AddHours(QUEST_TIME_LIMIT_HOURS)).TotalMilliseconds;
        m_time_remaining.set_value( DateTimeUtilities.get_formatted_time_remaining(current_time, m_start_date.AddHours(QUEST_TIME_LIMIT_HOURS), false));
       
        if (this.IsQuestExpired)
        {
            if (m_are_rewards_claimed || !this.AreQuestsCompleted)
            {
                generate_random_quests();
                this.update_quest_values();
                if (on_new_quests_available_event != null)
                {
                    on_new_quests_available_event();
                }
            }
            
        }
    }

    /// <summary>
    /// Calls to these debug methods are dropped from builds that define neither UNITY_EDITOR nor
    /// DEBUG.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEBUG")]
    public void debug_skip_ftue_chest_reward()
    {
    }

    /// <summary>
    /// Moves the start back so expiry falls minutes_remaining from now: 1440 minutes is the 24-hour
    /// limit, so 30 gives a start 1410 minutes ago and expiry in 30 minutes. Does nothing before a
    /// set has started.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEBUG")]
    public void debug_set_expire_timer_to_remaining_minutes(int minutes_remaining)
    {
        if (m_start_date != DateTime.MinValue)
        {
            this.m_start_date = GCDateTime.Now.AddMinutes((-1440 + minutes_remaining));
        }
    }

    /// <summary>
    /// Sets tier 0 through the ActiveTier setter, which also refreshes the loot table.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEBUG")]
    public void debug_set_active_day_to_one()
    {
        this.ActiveTier = 0;
    }
}
