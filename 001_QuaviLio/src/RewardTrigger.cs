/*
 * Holds per-level reward tables for coins, XP and dozer dollars on a GameObject, plus static
 * methods that grant or describe those rewards. set_reward_handlers has to run before give_reward,
 * which passes the static managers along and calls the static coin manager. give_reward applies
 * every enabled RewardTrigger on the object, while get_rewards and get_reward_display_text use
 * only the first enabled one. Those getters return null when the object is null or has no enabled
 * trigger. Reward levels are clamped into each array's range.
 */
using System.Collections.Generic;
using UnityEngine;

public class RewardTrigger : MonoBehaviour {

    public const string REWARD_TYPE_COIN = "CoinReward";
    public const string REWARD_TYPE_XP = "XpReward";
    public const string REWARD_TYPE_DOZER_DOLLAR = "DozerDollarReward";

    [SerializeField]
    string              m_reward_name               = string.Empty;

    /// <summary>
    /// Indexed by reward level. With m_coins = {10, 20, 50}, level 5 gives 50 and level -1 gives
    /// 10.
    /// </summary>
    [SerializeField]
    int []              m_coins                     = new int[1];

    [SerializeField]
    int []              m_xp                        = new int[1];

    [SerializeField]
    int []              m_dozer_dollars             = new int[1];

    /// <summary>
    /// DebugCheat stays the earn type unless it is changed in the inspector.
    /// </summary>
    [SerializeField]
    DozerDollarManager.EarnType
                        m_dozer_dollar_earn_type    = DozerDollarManager.EarnType.DebugCheat;

    [SerializeField]
    string              m_metrics_event_name;

    /// <summary>
    /// Shared by every instance and filled only through set_reward_handlers.
    /// </summary>
    static DozerDollarManager   s_dozer_dollar_manager  = null;
    static Progression          s_progression           = null;
    static CoinManager          m_coin_manager          = null;

    public string Name {
        get {
            return m_reward_name;
        }
    }

    /// <summary>
    /// Because of the Conditional attribute, calls to this method are left out of builds where
    /// UNITY_EDITOR isn't defined.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    void validity_checks() {
        if (!Utility.validity_check_array(m_coins, 0, this, true)) {
            Debug.LogError("Coins failed the validity_check.", this);
        }

        if (!Utility.validity_check_array(m_xp, 0, this, true)) {
            Debug.LogError("Xp failed the validity_check.", this);
        }

        if (!Utility.validity_check_array(m_dozer_dollars, 0, this, true)) {
            Debug.LogError("DozerDollars failed the validity_check.", this);
        }

        if (string.IsNullOrEmpty(m_metrics_event_name)) {
            Debug.LogError("MetricsEventName is empty or null", this);
        }
    }

    void Awake() {
        init();
    }

    void OnEnable() {

    }

    void init() {

    }

    public static void set_reward_handlers(DozerDollarManager dozer_dollar_manager, Progression progression, CoinManager coin_manager) {
        s_dozer_dollar_manager = dozer_dollar_manager;
        s_progression = progression;
        m_coin_manager = coin_manager;
    }

    /// <summary>
    /// Amounts of zero or less are skipped. Coins go through the static coin manager, while XP and
    /// dozer dollars use the managers passed in.
    /// </summary>
    void give_rewards_internal(DozerDollarManager dozer_dollar_manager, Progression progression, DozerDollarManager.EarnType dozer_dollar_earn_type, string dozer_dollar_metric_event_display_name, int reward_level) {
        int coin_reward = get_reward(m_coins, reward_level);
        if (coin_reward > 0) {
            m_coin_manager.add_coin_to_player(coin_reward, null);
        }

        int xp_reward = get_reward(m_xp, reward_level);
        if (xp_reward > 0) {
            progression.add_xp(xp_reward, true);
        }

        int dozer_dollar_reward = get_reward(m_dozer_dollars, reward_level);
        if (dozer_dollar_reward > 0) {
            dozer_dollar_manager.add_dozer_dollars(dozer_dollar_reward, dozer_dollar_earn_type, dozer_dollar_metric_event_display_name);
        }
    }

    /// <summary>
    /// Each enabled trigger on the object grants its own rewards, so two enabled triggers pay out
    /// twice.
    /// </summary>
    public static void give_reward(GameObject game_object, int reward_level) {

        if (game_object == null) {
            return;
        }

        RewardTrigger[] components = game_object.GetComponents<RewardTrigger>();

        for (int i = 0; i < components.Length; i++) {

            if (components[i] == null) {
                continue;
            }

            if (!components[i].enabled) {
                continue;
            }

            components[i].give_rewards_internal(s_dozer_dollar_manager, s_progression, components[i].m_dozer_dollar_earn_type, components[i].m_metrics_event_name, reward_level);
        }
    }

    /// <summary>
    /// Returns the first enabled trigger's amounts, zeros included, under the REWARD_TYPE keys.
    /// </summary>
    public static Dictionary<string, int> get_rewards(GameObject game_object, int reward_level) {

        if (game_object == null) {
            return null;
        }

        RewardTrigger[] components = game_object.GetComponents<RewardTrigger>();

        for (int i = 0; i < components.Length; i++) {

            if (components[i] == null) {
                continue;
            }

            if (!components[i].enabled) {
                continue;
            }

            Dictionary<string, int> rewards = new Dictionary<string, int>();

            rewards.Add(REWARD_TYPE_COIN, get_reward(components[i].m_coins, reward_level));
            rewards.Add(REWARD_TYPE_XP, get_reward(components[i].m_xp, reward_level));
            rewards.Add(REWARD_TYPE_DOZER_DOLLAR, get_reward(components[i].m_dozer_dollars, reward_level));

            return rewards;
        }

        return null;
    }

    /// <summary>
    /// Uses the same first-enabled rule as get_rewards; a negative amount shows as an empty string.
    /// </summary>
    public static Dictionary<string, string> get_reward_display_text(GameObject game_object, int reward_level) {

        if (game_object == null) {
            return null;
        }

        RewardTrigger[] components = game_object.GetComponents<RewardTrigger>();

        for (int i = 0; i < components.Length; i++) {

            if (components[i] == null) {
                continue;
            }

            if (!components[i].enabled) {
                continue;
            }

            Dictionary<string, string> display_text = new Dictionary<string, string>();

            display_text.Add(REWARD_TYPE_COIN, components[i].get_coins_display_text(reward_level));
            display_text.Add(REWARD_TYPE_XP, components[i].get_xp_display_text(reward_level));
            display_text.Add(REWARD_TYPE_DOZER_DOLLAR, components[i].get_dozer_dollars_display_text(reward_level));

            return display_text;
        }

        return null;
    }

    /// <summary>
    /// The arrays need at least one entry. Clamping ties levels below 0 to the first entry and
    /// levels past the end to the last.
    /// </summary>
    static int get_reward(int [] reward_array, int reward_level) {
        return reward_array[Mathf.Clamp(reward_level, 0, reward_array.Length - 1)];
    }

    /// <summary>
    /// Zero shows as "0 Coins", one as "1 Coin", and a negative amount as an empty string.
    /// </summary>
    string get_coins_display_text(int reward_level) {
        int coin_reward = get_reward(m_coins, reward_level);
        if (coin_reward < 0) {
            return string.Empty;
        }

        string reward_text = coin_reward.ToString() + " Coin";
        if (coin_reward != 1) {
            reward_text += "s";
        }

        return reward_text;
    }

    string get_xp_display_text(int reward_level) {
        int xp_reward = get_reward(m_xp, reward_level);
        if (xp_reward < 0) {
            return string.Empty;
        }

        return xp_reward.ToString() + " XP";
    }

    /// <summary>
    /// Uses the same plural rule as the coin text: every amount except 1 gets an "s".
    /// </summary>
    string get_dozer_dollars_display_text(int reward_level) {
        int dozer_dollar_reward = get_reward(m_dozer_dollars, reward_level);
        if (dozer_dollar_reward < 0) {
            return string.Empty;
        }

        string reward_text = dozer_dollar_reward.ToString() + " Dozer Dollar";
        if (dozer_dollar_reward != 1) {
            reward_text += "s";
        }

        return reward_text;
    }
}
