/*
 * Runs a daily mystery box that unlocks once a saved UTC time passes and then gives one random
 * reward. Awake registers the singleton and loads the unlock time. init stores the DialogManager
 * and, when the test flag allows, listens for NetworkHelper to report the date and connectivity.
 * The static EZData properties publish the countdown text, unlocked flag and opening state, and
 * update_time_remaining refreshes them. Opening waits a short delay, grants and announces the
 * reward, then relocks the box for HOURS_TO_OPEN hours and saves the new time under the key that
 * init_countdown reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyMysteryBoxManager : MonoBehaviourSingleton<DailyMysteryBoxManager>
{
    private const double HOURS_TO_OPEN = 24.0;
    private const float MYSTERY_BOX_OPEN_DELAY = 0.5f;
    private static DialogManager s_dialog_manager;
    /// <summary>
    /// Used when on_date_set_listener reported online, and also as the fallback when the offline
    /// pool is empty.
    /// </summary>
    [SerializeField] private RewardBase[] m_online_rewards;

    [SerializeField] private RewardBase[] m_offline_rewards;

    private DateTime m_unlock_time;

    private bool m_online;

    private bool m_date_initialized;
    private static readonly EZData.Property<string> _privateBoxUnlockTimeRemainingProperty = new EZData.Property<string>();
    public static EZData.Property<string> BoxUnlockTimeRemainingProperty {
        get { return _privateBoxUnlockTimeRemainingProperty; }
    }
    public static string BoxUnlockTimeRemaining {
        get { return BoxUnlockTimeRemainingProperty.GetValue(); }
        private set { BoxUnlockTimeRemainingProperty.SetValue(value); }
    }
    private static readonly EZData.Property<bool> _privateBoxUnlockedProperty = new EZData.Property<bool>();
    public static EZData.Property<bool> BoxUnlockedProperty {
        get { return _privateBoxUnlockedProperty; }
    }
    public static bool BoxUnlocked {
        get { return BoxUnlockedProperty.GetValue(); }
        private set { BoxUnlockedProperty.SetValue(value); }
    }
    private static readonly EZData.Property<bool> _privateBoxOpenedProperty = new EZData.Property<bool>();
    public static EZData.Property<bool> BoxOpenedProperty {
        get { return _privateBoxOpenedProperty; }
    }
    public static bool BoxOpened {
        get { return BoxOpenedProperty.GetValue(); }
        private set { BoxOpenedProperty.SetValue(value); }
    }

    /// <summary>
    /// Clamped to zero once the unlock time has passed, so callers never see a negative span.
    /// </summary>
    public TimeSpan TimeRemaining
    {
        get
        {
            if (DateTime.UtcNow >= m_unlock_time)
            {
                return TimeSpan.Zero;
            }
            return m_unlock_time - DateTime.UtcNow;
        }
    }

    private void Awake()
    {
        MonoBehaviourSingleton<DailyMysteryBoxManager>.Instance = this;
        init_countdown();
        BoxOpened = false;
    }

    public void init(DialogManager dialog_manager)
    {
        s_dialog_manager = dialog_manager;
        if (MultivariativeTestManager.DailyMysteryBoxEnabled)
        {
            NetworkHelper.on_date_set_event += on_date_set_listener;
        }
    }

    public void update_time_remaining()
    {
        TimeSpan timeRemaining = TimeRemaining;
        // Uses the Hours, Minutes and Seconds components, so 5 h 3 min 9 s shows as 05:03:09; any
        // whole days are not part of the text.
        BoxUnlockTimeRemaining = string.Format(
            "{0:D2}:{1:D2}:{2:D2}",
            timeRemaining.Hours,
            timeRemaining.Minutes,
            timeRemaining.Seconds);
        BoxUnlocked = (timeRemaining <= TimeSpan.Zero);
    }

    public void on_mystery_box_clicked()
    {
        StartCoroutine(open_mystery_box_coroutine());
    }

    private void lock_mystery_box()
    {
        DateTime utcNow = DateTime.UtcNow;
        // The next unlock is HOURS_TO_OPEN hours from now, and it is saved so it survives a
        // restart.
        m_unlock_time = utcNow.AddHours(HOURS_TO_OPEN);
        TimeUtility.save_date_with_key("DailyMysteryBox::OpenTime", m_unlock_time);
        update_time_remaining();
        BoxOpened = false;
    }

    private IEnumerator open_mystery_box_coroutine()
    {
        BoxOpened = true;
        yield return new WaitForSeconds(MYSTERY_BOX_OPEN_DELAY);
        RewardBase reward = null;
        RewardBase[] reward_list = null;
        DateTime now = DateTime.UtcNow;
        // Only a strictly past unlock time grants a reward; otherwise the coroutine ends after the
        // delay without giving anything.
        if (m_unlock_time.CompareTo(now) < 0)
        {
            if (m_online)
            {
                reward_list = m_online_rewards;
            }
            else
            {
                reward_list = m_offline_rewards;
            }
            if (reward_list == null || reward_list.Length == 0)
            {
                reward_list = m_online_rewards;
            }
            // Uniform pick: Random.Range with int bounds excludes the upper bound, so every index
            // from 0 to Length-1 can come up.
            var index = UnityEngine.Random.Range(0, reward_list.Length);
            reward = reward_list[index];
            reward.give_reward(0);

            // The grammar follows the amount: 1 gives "has" and more gives "have".
            string description = reward.get_reward_text(0) + (reward.get_reward_amount(0) > 1 ? " have" : " has") + "\nbeen added to your total!";

            GameObject dialog = s_dialog_manager.open_from_id(ResourceManager.ResourceId.DAILY_MYSTERY_BOX_WIN, new Dictionary
                <DialogParamType, object>
            {
                {DialogParamType.Title, reward.get_reward_text(0) + "!"},
                {DialogParamType.Description, description},
                {DialogParamType.IconName, reward.IconName}
            });

            lock_mystery_box();
        }
    }

    private void init_countdown()
    {
        // With no saved time, the first unlock is 60 seconds after this call.
        var todayDefault = DateTime.UtcNow.AddSeconds(60.0);
        m_unlock_time = TimeUtility.get_date_from_key("DailyMysteryBox::OpenTime", todayDefault);
    }

    private void on_date_set_listener(DateTime date, bool online)
    {
        // Only the first date report counts: it records connectivity and reloads the saved unlock
        // time, and later reports change nothing.
        if (!m_date_initialized)
        {
            m_online = online;
            init_countdown();
        }
        m_date_initialized = true;
    }
}
