/*
 * Keeps a device clock and play-time counters in static properties. set_time snapshots UTC now at
 * login or unpause. Each Unity update, update_times advances DeviceDate and DeviceCurrentTime
 * (seconds since DEFAULT_DATE) by the ticks elapsed since s_ticks, and adds unscaled frame time to
 * the session, game and total counters. It also keeps Midnight at the next 04:00 UTC on the same
 * seconds scale. initialize must run first to hook the events and load the saved total, and save
 * writes that total back.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class TimeManager : Singleton<TimeManager>
{
    public const int MINUTES_IN_DAY = 1440;
    public const int SECONDS_IN_HOUR = 3600;
    public const int SECONDS_IN_DAY = 86400;
    public const int SECONDS_IN_WEEK = 604800;
    public const int SECONDS_IN_YEAR = 31536000;

    //SecondsPerTick = 1 / 10,000,000 (there are 10 million ticks per second)
    private const double SECONDS_PER_TICK = 0.0000001;

    public const string PLAY_TIME_SECONDS_SAVE_KEY = "TimeManager::PlayTimeSeconds";

    public static readonly DateTime DEFAULT_DATE = new DateTime(2016, 1, 1, 0, 0, 0);

    /** When the login date was set.*/
    private static DateTime s_login_date = new DateTime();

    /// <summary>
    /// Ticks from DEFAULT_DATE to the login snapshot; this is the base for DeviceCurrentTime.
    /// </summary>
    private static long s_login_ticks = 0;

    /** The last time the game evaluated the date, used for comparisons with device date.*/
    private static long s_ticks = 0;

    /// <summary>
    /// Next daily reset, in seconds on the DeviceCurrentTime scale, so the two can be subtracted
    /// directly.
    /// </summary>
    public static double Midnight { get; private set; }

    /** IN SECONDS */
    public static double SecondsCurrentSession { get; private set; }
    public static double SecondsInGame { get; private set; }
    public static double SecondsSinceInstall { get; private set; }
    public static double TotalSecondsInGame { get; private set; }
    public static double SecondsUntilMidnight { get; private set; }
    public static double DeviceCurrentTime { get; private set; }
    public static DateTime DeviceDate { get; private set; }
    public static DateTime InstallDate
    {
        get
        {
            // The stored install date, or the current time if none has been saved.
            return TimeUtility.get_date_from_key("install_time", GCDateTime.Now);
        }
        private set
        {
            TimeUtility.save_date_with_key("install_time", value);
        }
    }

    public void initialize()
    {
        StopwatchHelper.Start(string.Empty);
        UnityEventManager.Instance.on_unity_update_event += on_unity_update_listener;
        UnityEventManager.Instance.on_unity_pause_event += on_unity_pause_listener;
        SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
        TotalSecondsInGame = SaveSystem.get_double(PLAY_TIME_SECONDS_SAVE_KEY, 0);
        set_time();
        StopwatchHelper.Stop(string.Empty);
    }

    private void on_unity_update_listener(float delta_time)
    {
        update_times();
    }

    private void on_unity_pause_listener(bool resume)
    {
        // Only resuming takes a new snapshot; pausing changes nothing.
        if (resume)
        {
            set_time();
        }
    }

    private void on_application_resume_listener(bool new_session)
    {
        if (new_session)
        {
            SecondsCurrentSession = 0;
        }
    }

    public void set_time()
    {
        s_login_date = GCDateTime.UtcNow;
        // Taking the max keeps s_ticks from moving backward if the device clock is set back.
        s_ticks = Math.Max(s_ticks, s_login_date.Ticks);
        s_login_ticks = s_login_date.Ticks - DEFAULT_DATE.Ticks;

        // The install date is written once and kept after that.
        if (!TimeUtility.has_date_with_key("install_time"))
        {
            InstallDate = GCDateTime.Now;
        }

        update_times();
    }

    private void update_times()
    {
        // The clamp holds elapsed time at zero while the device clock is behind s_ticks.
        long ticks_delta = Math.Max(0, GCDateTime.UtcNow.Ticks - s_ticks);
        DeviceDate = s_login_date.AddTicks(ticks_delta);
        // Example: a login 1 day after DEFAULT_DATE plus 10 s elapsed gives (864000000000 +
        // 100000000) × 1e-7 = 86410 s.
        DeviceCurrentTime = (s_login_ticks + ticks_delta) * SECONDS_PER_TICK;

        float delta_time = Time.unscaledDeltaTime;
        SecondsCurrentSession += delta_time;
        SecondsInGame += delta_time;
        TotalSecondsInGame += delta_time;
        SecondsSinceInstall = (GCDateTime.Now - InstallDate).TotalSeconds;
        SecondsUntilMidnight = Midnight - DeviceCurrentTime;

        double seconds_until_midnight = Midnight - DeviceCurrentTime;
        // Recomputed when the reset has passed or lies more than a day ahead; this includes the
        // first call, when Midnight is still 0.
        if ((seconds_until_midnight < 0) || (seconds_until_midnight > TimeManager.SECONDS_IN_DAY))
        {
            // At 06:00 the 04:00 mark has passed, so the next day's 04:00 is used, 79200 s ahead.
            DateTime midnight = new DateTime(DeviceDate.Year, DeviceDate.Month, DeviceDate.Day, 4, 0, 0, 0, DateTimeKind.Utc);
            if (midnight < DeviceDate)
            {
                midnight = midnight.AddDays(1);
            }
            Midnight = DeviceCurrentTime + (midnight - DeviceDate).TotalSeconds;
        }
    }

    public void save()
    {
        SaveSystem.set_double(PLAY_TIME_SECONDS_SAVE_KEY, TotalSecondsInGame);
    }

    /// <summary>
    /// Calls are compiled away unless DEBUG or UNITY_EDITOR is defined.
    /// </summary>
    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    public void debug_set_seconds_in_game(double value)
    {
        if (value < 0)
        {
            return;
        }

        SecondsInGame = value;
    }

    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    public void debug_set_seconds_since_install(double value)
    {
        InstallDate = DeviceDate.AddSeconds(value);
        // Refreshes the derived values right away instead of waiting for the next frame.
        update_times();
    }
}
