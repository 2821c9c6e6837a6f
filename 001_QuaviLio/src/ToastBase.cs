/*
 * Base behaviour for toasts: intro tweens, a timed hold, then dismissal. show stops any running
 * coroutines, activates the object and plays m_tweens. When they finish, on_show_tweens_finished
 * starts waiting_coroutine, which counts m_remaining_wait down in WAIT_INTERVAL steps, holds while
 * pause requests are outstanding, and then calls dismiss. dismiss plays the outro tweens if there
 * are any, otherwise m_tweens. When those finish, the object is deactivated and the static dismiss
 * event is raised. Toasts on the bottom side disable the ad banner when shown and enable it again
 * after dismissal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ToastBase : MonoBehaviour
{
    protected const float WAIT_INTERVAL = 0.25f;

    [SerializeField] private string m_identifier = "Unknown"; //identifier to help debug
    [SerializeField] private int m_priority;
    [SerializeField] private ToastManager.Side m_side = ToastManager.Side.Invalid;
    [SerializeField] private bool m_dismiss_by_popup = true; //if true this toast will be automatically dismissed on the next popup
    [SerializeField] private bool m_dismiss_on_click = true;
    [SerializeField] private bool m_ignore_cooldown;

    [SerializeField] protected UITweener[] m_tweens;
    [SerializeField] protected UITweener[] m_outro_tweens;
    [SerializeField] protected UI2DSprite m_flash_timer;

    protected Transform m_transform;
    protected float m_remaining_wait;
    /// <summary>
    /// Outstanding pause() calls minus unpause() calls; waiting_coroutine holds while this is
    /// positive.
    /// </summary>
    protected int m_pause_requests;

    /// <summary>
    /// Zero until setup copies in fetch_priority's result.
    /// </summary>
    public int Priority { get; private set; }
    public bool IsTweening { get; private set; }
    public string Identifier { get { return m_identifier; } }
    public bool DismissByPopup { get { return m_dismiss_by_popup; } }
    public bool IgnoreCooldown { get { return m_ignore_cooldown; } }
    public ToastManager.Side Side { get { return m_side; } }
    public static event Action<ToastBase> on_show_tweens_finished_event;
    public static event Action<ToastBase> on_dismiss_tweens_finished_event;
    public static event Action<ToastBase> on_toast_click_event;

    public virtual void setup()
    {
        Priority = fetch_priority();
    }

    protected virtual int fetch_priority()
    {
        return m_priority;
    }

    /// <summary>
    /// The base toast is never relevant; subclasses override this.
    /// </summary>
    public virtual bool is_relevant()
    {
        return false;
    }

    public void pause()
    {
        m_pause_requests = Mathf.Max(0, m_pause_requests + 1);
    }

    public void unpause()
    {
        // Extra unpause calls stop at zero instead of going negative.
        m_pause_requests = Mathf.Max(0, m_pause_requests - 1);
    }

    //regardless of the state, we can dismiss the toast
    public virtual void dismiss()
    {
        // Drops every pause so nothing is held waiting for a matching unpause.
        m_pause_requests = 0;
        //make sure whatever state we're currently in is handled
        refresh_tweens();

        UITweener tween = null;
        if (m_outro_tweens != null && m_outro_tweens.Length > 0)
        {
            tween = TweenHelper.play_tweens(m_outro_tweens, true, false);
        }
        else
        {
            tween = TweenHelper.play_tweens(m_tweens, false, false);
        }

        if (tween != null)
        {
            //ensure we don't double cache a listener when this is dismissed early during the show tweens.
            EventDelegate.Remove(tween.onFinished, on_show_tweens_finished);
            // The same tween's finish now leads to deactivation instead of the wait.
            EventDelegate.Add(tween.onFinished, on_dismiss_tweens_finished);
        }
    }

    public virtual void on_click()
    {
        if (on_toast_click_event != null)
        {
            on_toast_click_event(this);
        }

        if (m_dismiss_on_click)
        {
            dismiss();
        }
    }

    protected virtual void on_show_tweens_finished()
    {
        // The wait starts before IsTweening clears and before listeners are told.
        StartCoroutine(waiting_coroutine());
        if (on_show_tweens_finished_event != null)
        {
            on_show_tweens_finished_event(this);
        }
        IsTweening = false;
    }

    /// <summary>
    /// The default -1 skips the timed loop, so the toast dismisses as soon as no pauses are
    /// outstanding.
    /// </summary>
    public virtual void show(float wait_duration = -1)
    {
        if (Side == ToastManager.Side.Bottom)
        {
            AdSystemCoinDozer.Instance.disable_banner();
        }

        m_remaining_wait = wait_duration;
        // Cancels a waiting coroutine from an earlier show so it cannot dismiss this one.
        StopAllCoroutines();
        NGUITools.SetActive(gameObject, true);
        play_tweens();
    }

    public void hide()
    {
        dismiss();
    }

    protected virtual void on_dismiss_tweens_finished()
    {
        NGUITools.SetActive(gameObject, false);


        //Coins toasts have different outro tweens then the intro
        if (m_outro_tweens != null && m_outro_tweens.Length > 0)
        {
            // Resets both sets and disables the outro tweens so the next show starts from the
            // intro's start state.
            TweenHelper.reset_tweens(m_outro_tweens);
            TweenHelper.reset_tweens(m_tweens);
            TweenHelper.set_tweens_enabled(m_outro_tweens, false);
        }

        if (on_dismiss_tweens_finished_event != null)
        {
            on_dismiss_tweens_finished_event(this);
        }
        if (Side == ToastManager.Side.Bottom)
        {
            AdSystemCoinDozer.Instance.enable_banner(false);
        }
    }

    protected virtual void on_wait()
    {
    }

    protected virtual void refresh_tweens()
    {
    }

    protected void play_tweens()
    {
        IsTweening = true;
        NGUITools.SetActive(gameObject, true);
        // The flash timer starts hidden on every show.
        if (m_flash_timer != null)
        {
            m_flash_timer.alpha = 0f;
        }
        TweenHelper.reset_tweens(m_tweens);
        UITweener tween = TweenHelper.play_tweens(m_tweens);

        if (tween != null)
        {
            //ensure we don't double cache a listener when this has been dismissed early.
            EventDelegate.Remove(tween.onFinished, on_dismiss_tweens_finished);
            EventDelegate.Add(tween.onFinished, on_show_tweens_finished);
        }
    }

    protected IEnumerator waiting_coroutine()
    {
        while (m_pause_requests > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        while (m_remaining_wait > 0)
        {
            yield return new WaitForSeconds(WAIT_INTERVAL);
            while (m_pause_requests > 0)
            {
                yield return new WaitForEndOfFrame();
            }
            // Durations that are not multiples of 0.25 round up: 0.6 runs three steps (0.35, 0.1,
            // -0.15), which is 0.75 s and three on_wait calls.
            m_remaining_wait -= WAIT_INTERVAL;
            on_wait();
        }
        dismiss();
    }

    /// <summary>
    /// The transform is cached, and the toast starts hidden until show is called.
    /// </summary>
    protected virtual void Awake()
    {
        m_transform = transform;
        NGUITools.SetActive(gameObject, false);
    }
}
