using System;
using UnityEngine;

/// <summary>
/// 28-jan-2017 created
/// Functionality that was previously stored in individual scripts has now been consolidated here.  
/// 
/// Note that the Timer works based on internal time that was summed based on delta time.  One-shot timers do not
/// expire immediately upon calling the update() function as soon as they exceed the timer, so code will actually
/// run this timers expiration code the next time it calls update, even if that could be slightly longer than the
/// timers' specified duration.  
/// </summary>
public class Timer
{
    /// <summary>
    /// Each init_* call replaces this list, so listeners subscribed before an init are dropped.
    /// </summary>
    private System.Action expiration_event;
    private Action post_update_event;

    /// <summary>
    /// When null, update() advances by UnityEngine.Time.deltaTime instead.
    /// </summary>
    private Clock m_clock;

    private string m_save_key;

    private float m_duration;

    /// <summary>
    /// Create a Timer object.
    /// </summary>
    /// <param name="clock">Existing clock object.  Passing null sets the Timer to use UnityEngine.Time.deltaTime for timing.</param>
    /// <param name="save_key">save system key</param>
    public Timer(Clock clock = null, string save_key = null)
    {
        // A stopwatch has no post-update listener, so it only counts up. With a zero duration,
        // is_expired() is true once any time has passed.
        this.TimerType = Type.Stopwatch;
        m_clock = clock;
        m_save_key = save_key;
    }

    /// <summary>
    /// Time Counter
    /// </summary>
    public float TimeCounter { get; private set; }

    /// <summary>
    /// Timer type.  Timer will act differently based on type.
    /// </summary>
    public Type TimerType { get; private set; }

    /// <summary>
    /// stopwatch functionality - counts up till the Limit property value is exceeded (if > 0).
    /// </summary>
    public void init_stopwatch_timer()
    {
        this.TimerType = Type.Stopwatch;
        post_update_event = null;
        expiration_event = null;
        m_duration = 0f;
        this.TimeCounter = 0f;
    }

    /// <summary>
    /// One-shot functionality - counts up to specified limit, then fires the expiration event.  This timer count does not reset on its
    /// own.  It will either have to be reset manually, or via the save/load functions below.
    /// </summary>
    /// <param name="duration_seconds">Seconds the timer should run before expiring.</param>
    /// <param name="expiration_listener">Function that will be called when the one-shot expires.</param>
    public void init_one_shot_timer(float duration_seconds, System.Action expiration_listener = null)
    {
        // Non-positive durations become 0. The timer then expires on the first update that adds
        // any positive time.
        if (duration_seconds <= 0f)
        {
            duration_seconds = 0f;
        }

        this.TimerType = Type.OneShot;
        // This is an assignment rather than +=, so re-initialising never stacks the countdown
        // check.
        post_update_event = one_shot_countdown_post_update_listener;
        expiration_event = expiration_listener;
        m_duration = duration_seconds;
        this.TimeCounter = 0f;
    }
    
    /// <summary>
    /// Repeating Timer functionality - Expiration event fires whenever the duration is exceeded, then the timer resets.  This will
    /// repeat for as long as the timer is updated.
    /// </summary>
    /// <param name="repeat_interval_seconds">Seconds allowed before the expiration event fires and timer resets</param>
    /// <param name="expiration_listener">Function that will be called whenever the timer expires.</param>
    public void init_repeating_timer(float repeat_interval_seconds, System.Action expiration_listener = null)
    {
        if (repeat_interval_seconds <= 0)
        {
            repeat_interval_seconds = 0;
        }

        this.TimerType = Type.Repeating;
        post_update_event = repeating_timer_post_update_listener;
        expiration_event = expiration_listener;
        m_duration = repeat_interval_seconds;
        this.TimeCounter = 0f;
    }

    /// <summary>
    /// Subscribe listener on the timer's expiration.
    /// 
    /// Note this does not actually fire until the timer is updated, so there will be a delay between the time passes and this fires.
    /// </summary>
    /// <param name="expiration_listener"></param>
    public void subscribe_expiration_listener(System.Action expiration_listener)
    {
        expiration_event += expiration_listener;
    }

    /// <summary>
    /// unsubscribe listener on the timer's expiration.
    /// 
    /// Note this does not actually fire until the timer is updated, so there will be a delay between the time passes and this fires.
    /// </summary>
    /// <param name="expiration_listener"></param>
    public void unsubscribe_expiration_listener(System.Action expiration_listener)
    {
        expiration_event -= expiration_listener;
    }

    /// <summary>
    /// Save this timer based on the save key.
    /// </summary>
    public void save()
    {
        if (string.IsNullOrEmpty(m_save_key))
        {
            return;
        }

        // Only the elapsed count is stored. Type, duration and listeners must be set up again
        // before load().
        SaveSystemHelper.set_float(m_save_key, TimeCounter);
    }

    /// <summary>
    /// Load and process this timer based on the save key.
    /// </summary>
    /// <param name="legacy_save_key">Legacy save key to load from if the primary key (const string m_save_key) doesn't exist.</param>
    public void load(string legacy_save_key)
    {
        if (string.IsNullOrEmpty(m_save_key))
        {
            return;
        }

        // The primary key wins over the legacy key. If neither key exists, the current count is
        // left as it is.
        if (SaveSystemHelper.has_key(m_save_key))
        {
            TimeCounter = SaveSystemHelper.get_float(m_save_key, 0.0f);
        }
        else if (
            !string.IsNullOrEmpty(legacy_save_key) &&
            SaveSystemHelper.has_key(legacy_save_key)
        )
        {
            // The legacy value is read as an int, so only whole seconds come back.
            TimeCounter = SaveSystemHelper.get_int(legacy_save_key, 0);
        }
    }

    /// <summary>
    /// Update function to drive the timer.
    /// </summary>
    public void update()
    {
        // The counter advances before the post-update check, so expiry is judged against this
        // frame's total.
        if (m_clock != null)
        {
            TimeCounter += m_clock.DeltaTime;
        }
        else
        {
            TimeCounter += UnityEngine.Time.deltaTime;
        }

        if (post_update_event != null)
        {
            post_update_event.Invoke();
        }
    }

    /// <summary>
    /// Private function that runs the countdown
    /// </summary>
    private void one_shot_countdown_post_update_listener()
    {
        // The comparison is strict. With a duration of 1.0 and steps of 0.5, the counter equals
        // 1.0 after two updates and the timer fires on the third, at 1.5.
        if (TimeCounter > m_duration)
        {
            // The check unhooks itself before the listeners run. This makes it fire once, and lets
            // a listener call reset() to re-arm without its new hook being removed. The counter
            // keeps growing afterwards.
            post_update_event -= one_shot_countdown_post_update_listener;
            if (expiration_event != null)
            {
                expiration_event.Invoke();
            }
        }
    }

    /// <summary>
    /// Private function that runs a repeat-cycle.
    /// </summary>
    private void repeating_timer_post_update_listener()
    {
        if (TimeCounter > m_duration)
        {
            // The counter is zeroed rather than reduced by the interval, so overshoot is lost.
            // With an interval of 1 and steps of 0.3, it fires at 1.2 and then every 1.2. It fires
            // at most once per update.
            TimeCounter = 0f;
            if (expiration_event != null)
            {
                expiration_event.Invoke();
            }
        }
    }

    /// <summary>
    /// Simulate timer speedup (for debugging?)
    /// </summary>
    /// <param name="time_to_add">Seconds to add to internal counter</param>
    public void add_to_time_counter(float time_to_add)
    {
        TimeCounter += time_to_add;
    }

    /// <summary>
    /// withdrawn from Heal Button Scroll, which was using a timer for animation purposes
    /// hopefully how this gets used applies... it's basically specified as one of the known issues of this iteration of the timer
    /// Autoheal is using this to test if it's ready to fire - however, since this doesn't actually run the timer, there is a chance that
    /// it tells us it's expired based on timing for the NEXT update, even if the update policy doesn't actually run until some point in the
    /// future.  this problem currently does NOT manifest itself as an issue with Auto-Heal, which should run tick-by-tick anyway, but we should
    /// consolidate on a single timing policy so this is known.
    /// 
    /// Generally the way to use timers is to update them and then check whether it is expired, because Input() is the first thing to run each frmae
    /// </summary>
    /// <returns></returns>
    public bool is_expired()
    {
        // This does not advance the counter. It uses the same strict comparison as the countdown.
        return TimeCounter > m_duration;
    }

    /// <summary>
    /// AutohealTimer
    /// </summary>
    /// <returns></returns>
    public float get_remaining_time()
    {
        // The result is not clamped and goes negative once the count passes the duration.
        return m_duration - this.TimeCounter;
    }

    /// <summary>
    /// Force process for one-shot timers.
    /// </summary>
    /// <param name="new_duration"></param>
    public void force_expiration_of_one_shot_timer(float new_duration = 0f)
    {
        if (this.TimerType != Type.OneShot)
        {
            return;
        }

        // The counter and duration stay as they are, so is_expired() may still return false.
        // Calling this again fires the listeners again.
        post_update_event -= one_shot_countdown_post_update_listener;

        if (expiration_event != null)
        {
            expiration_event.Invoke();
        }
    }

    /// <summary>
    /// Reset the internal timer to 0, with options to also set a new duration and to reset eligibility to count down - so you can call this function
    /// on an initialized timer to reuse it later without the need to reinitialize.
    /// </summary>
    /// <param name="new_duration">optionally set a new duration (default left unchanged).</param>
    public void reset(float new_duration = 0f)
    {
        // Zero or negative values keep the current duration.
        if (new_duration > 0f)
        {
            m_duration = new_duration;
        }

        this.TimeCounter = 0f;

        if (TimerType == Type.OneShot)
        {
            // This re-arms a one-shot. A repeating timer keeps its listener and a stopwatch has
            // none.
            post_update_event = one_shot_countdown_post_update_listener;
        }
    }

    public enum Type : byte
    {
        Stopwatch,
        OneShot,
        Repeating
    }
}
