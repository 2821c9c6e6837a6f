/*
 * Switches a set of UI tweens between forward (shown) and reversed (hidden) on each click, and
 * m_displaying_tweens records which direction played last. When m_play_reverse_time is positive, a
 * one-shot Timer, ticked in Update, plays the tweens in reverse after that time. Instances that
 * share a group id are linked through a static event, so opening one reverses every other enabled
 * member of that group. Disabling an open instance resets its tweens instead of animating them.
 */
using UnityEngine;
using System;

/// <summary>
/// Plays tweens
/// </summary>
public class OnClickPlayTweens : OnClickBase
{
    [SerializeField]
    private UITweener[] m_tweens;
    [SerializeField]
    private int m_play_reverse_time;
    [SerializeField]
    private string m_force_reverse_tweens_group_id;

    /// <summary>
    /// Start creates this only when m_play_reverse_time is positive, so every use sits behind that
    /// same check.
    /// </summary>
    private Timer m_auto_reverse_timer;
    private bool m_displaying_tweens;

    /// <summary>
    /// Static, so one delegate is shared by all instances; each instance subscribes only while
    /// enabled.
    /// </summary>
    private static Action<OnClickPlayTweens> on_play_tween_opened = null;

    public string ForceReverseTweenGroupId { get { return m_force_reverse_tweens_group_id; } }

    // -----------------------------------------------
    // unity methods
    // -----------------------------------------------
    private void Start()
    {
        if (m_play_reverse_time > 0)
        {
            m_auto_reverse_timer = new Timer();
        }
    }

    private void Update()
    {
        if (m_auto_reverse_timer != null)
        {
            m_auto_reverse_timer.update();
        }
    }

    void OnEnable()
    {
        on_play_tween_opened += on_play_tween_opened_listener;
    }

    void OnDisable()
    {
        if (m_displaying_tweens)
        {
            // The flag is cleared before the timer is expired, so if that expiry runs
            // on_auto_reverse_timer_expired, the callback has nothing left to reverse.
            m_displaying_tweens = false;

            if (m_play_reverse_time > 0)
            {
                m_auto_reverse_timer.force_expiration_of_one_shot_timer();
            }

            TweenHelper.reset_tweens(m_tweens);
        }

        on_play_tween_opened -= on_play_tween_opened_listener;
    }

    private void OnDestroy()
    {
        on_play_tween_opened -= on_play_tween_opened_listener;
    }

    private void on_play_tween_opened_listener(OnClickPlayTweens tween)
    {
        // An instance ignores its own broadcast. String == compares values, so two members with
        // empty or null group ids also count as one group.
        if (tween != this && tween.ForceReverseTweenGroupId == m_force_reverse_tweens_group_id)
        {
            force_reverse_tweens();
        }
    }

    // forces the tweens to play in the reverse direction. Needed for those tweens that don't play automatically
    public void force_reverse_tweens()
    {
        if (m_displaying_tweens)
        {
            if (m_play_reverse_time > 0 && m_auto_reverse_timer != null)
            {
                m_auto_reverse_timer.force_expiration_of_one_shot_timer();
            }

            if (m_displaying_tweens)
            {
                m_displaying_tweens = false;

                TweenHelper.play_tweens(m_tweens, false);
            }
        }
    }

    // -----------------------------------------------
    // input events
    // -----------------------------------------------

    /// <summary>
    /// Plays tweens forward if the tweens were previously playing in reverse, or vice versa
    /// </summary>
    private void OnClick()
    {
        if (m_displaying_tweens == false)
        {
            // Set before the broadcast. The broadcast reverses only other members, so this
            // instance stays open.
            m_displaying_tweens = true;

            if (on_play_tween_opened != null)
            {
                on_play_tween_opened(this);
            }

            TweenHelper.play_tweens(m_tweens);

            // start the reverse timer
            if (m_play_reverse_time > 0)
            {
                // Reset before the timer is set up again, so every open starts a full countdown of
                // m_play_reverse_time.
                m_auto_reverse_timer.reset();
                m_auto_reverse_timer.init_one_shot_timer(m_play_reverse_time, on_auto_reverse_timer_expired);
            }
        }
        else
        {
            m_displaying_tweens = false;

            TweenHelper.play_tweens(m_tweens, false);

            if (m_play_reverse_time > 0)
            {
                m_auto_reverse_timer.force_expiration_of_one_shot_timer();
            }
        }
    }

    /// <summary>
    /// If the tweens were already closed by a click, by the group or by a disable, the flag is
    /// false and this does nothing.
    /// </summary>
    private void on_auto_reverse_timer_expired()
    {
        // reverse the tween if needed
        if (m_displaying_tweens)
        {
            m_displaying_tweens = false;

            TweenHelper.play_tweens(m_tweens, false);
        }
    }
}
