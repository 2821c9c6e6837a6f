/**
This class controls the display of all tutorials in the game.
*/

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton that queues TutorialPrompts and shows them one at a time. Each prompt's resource stays
/// up until it is dismissed by the "ButtonClicked" callback, the hardware back button or a direct
/// call. init must run before other calls, because it creates the queue and the in-memory shown
/// list and turns tutorials on. add_tutorial only queues a prompt; show_tutorial flags it and
/// starts process_tutorial_prompts, which waits until the prompt is flagged and the player is
/// ready. While shown, a prompt can pause time and block popups, the ad banner and hardware
/// buttons, and dismissal undoes these.
/// </summary>
public class TutorialManager : MonoBehaviourSingleton<TutorialManager>, ICallbackRegistry
{
    public static bool TutorialsEnabled { get; set; }
    public static bool IgnorePlayerRedirects { get; set; }

    public bool IsTutorialShowing
    {
        // A tutorial counts as showing only while its instantiated resource exists.
        get { return m_tutorial_object != null; }
    }

    private const float SHOW_NEXT_TUTORIAL_DELAY       = 0.1f;
    private Queue<TutorialPrompt> m_tutorial_prompts;
    private TutorialPrompt        m_current_tutorial;
    private bool                  m_coroutine_running;
    private YieldInstruction      m_yield_wait;
    private GameObject            m_tutorial_object;
    private List<ResourceID>      m_shown_tutorial_ids;

    public TutorialPrompt CurrentTutorial
    {
        get { return m_current_tutorial; }
    }

    public int NumPendingTutorials
    {
        get { return m_tutorial_prompts.Count; }
    }

    private CallbackRegistry m_callbacks = new CallbackRegistry();

    /// <summary>
    /// Null until the first read, which loads the saved value once.
    /// </summary>
    private static bool? s_tutorials_skipped;
    public static bool TutorialsSkipped
    {
        get
        {
            if (!s_tutorials_skipped.HasValue)
            {
                s_tutorials_skipped = SaveSystemHelper.load_bool("TutorialManager.tutorials_skipped", false);
            }
            return s_tutorials_skipped.Value;
        }
        set
        {
            s_tutorials_skipped = value;
            // The setter writes to the save system at once as well as updating the cache.
            SaveSystemHelper.save_bool("TutorialManager.tutorials_skipped", s_tutorials_skipped.Value);
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    public void init()
    {
        StopwatchHelper.Start("");

        m_tutorial_prompts   = new Queue<TutorialPrompt>();
        m_shown_tutorial_ids = new List<ResourceID>();
        m_yield_wait         = new WaitForSeconds(SHOW_NEXT_TUTORIAL_DELAY);
        m_callbacks.register_callback("ButtonClicked", button_clicked);
        // Tutorials are turned on only here, so add_tutorial and show_tutorial do nothing before
        // init.
        TutorialsEnabled = true;

        StopwatchHelper.Stop("");
    }

    public void add_tutorial(TutorialPrompt tutorial, Action on_tutorial_dismissed_callback = null)
    {
        if (!TutorialsEnabled)
        {
            return;
        }

        // Replaces any callback stored on the prompt, even when the prompt is then skipped as
        // already shown.
        tutorial.on_dismiss_callback = on_tutorial_dismissed_callback;
        if (!get_has_been_shown(tutorial))
        {
            m_tutorial_prompts.Enqueue(tutorial);
        }
    }

    public void show_tutorial(TutorialPrompt tutorial)
    {
        if (!TutorialsEnabled)
        {
            return;
        }

        // show_tutorial does not queue anything; the loop only reaches prompts passed to
        // add_tutorial.
        tutorial.ShowIfReady = true;
        if (!m_coroutine_running)
        {
            StartCoroutine(process_tutorial_prompts());
        }
    }

    /// <summary>
    /// The player is not ready if certain states are met that may or may not potentially block the in-game tutorials.
    /// <para/>
    /// Current business logic:
    /// "In-app tutorial can only be displayed when the meta-game is as displayed histotically on Main screen - no overlapping popup, no in-progress major state (ex. mini games, bonus)."
    /// </summary>
    private bool IsPlayerReadyForTutorial
    {
        get
        {
            if (Platforms.IsJackpot)
            {
                if (JackpotCameraAnimation.Instance.IsViewingSlotMachine ||
                    JackpotCameraAnimation.Instance.IsAnimating ||
                    JackpotPlaque.Instance.IsPlaying)
                {
                    return false;
                }
            }

            if (IgnorePlayerRedirects)
            {
                return false;
            }

            if (IncentiveManager.Instance.IsVideoLoadingScreenDisplayed)
            {
                return false;
            }

            // The Main-screen rule applies only to prompts that ask for it.
            if (m_current_tutorial != null && m_current_tutorial.MainScreenNoDialogsOnly)
            {
                if (Menus.CurrentScreen != ScreenType.Main ||
                    DialogManager.Instance.NumDialogs > 0 ||
                    Menus.IsScreenLocked)
                {
                    return false;
                }
            }

            return true;
        }
    }

    private IEnumerator process_tutorial_prompts()
    {
        m_coroutine_running = true;

        // The loop ends once the queue is empty, even while the last prompt is still displayed.
        // That prompt stays up until it is dismissed, and a later show_tutorial starts a new loop.
        while (m_tutorial_prompts.Count > 0)
        {
            if (m_current_tutorial == null)
            {
                m_current_tutorial = m_tutorial_prompts.Dequeue();
            }

            if (m_current_tutorial == null)
            {
                continue;
            }

            if (!m_current_tutorial.ResourceId.IsValid)
            {
                m_current_tutorial = null;
                continue;
            }

            // Polls every 0.1 s. dismiss_all_tutorials may clear the current prompt during the
            // wait, which is why null is checked after it.
            while ((m_current_tutorial != null && !m_current_tutorial.ShowIfReady) ||
                   !IsPlayerReadyForTutorial)
            {
                yield return m_yield_wait;
            }

            if (m_current_tutorial == null)
            {
                continue;
            }

            // Checked after waiting because the prompt may have been marked shown in the meantime.
            if (get_has_been_shown(m_current_tutorial))
            {
                m_current_tutorial = null;
                continue;
            }
            else
            {
                // While a prompt is displayed, each pass only waits. After dismissal the current
                // prompt is null, so the next pass dequeues the next prompt.
                if (m_tutorial_object == null)
                {
                    load_and_display_tutorial_resource();
                }

                yield return m_yield_wait;
            }
        }

        m_coroutine_running = false;
    }

    private void load_and_display_tutorial_resource()
    {
        if (m_current_tutorial.ClearAndDisablePopups)
        {
            PopupManager.Instance.disable_popups();
        }

        if (m_current_tutorial.TurnOffAdsWhileShown)
        {
            AdSystemCoinDozer.Instance.disable_banner();
        }

        if (m_current_tutorial.Pause)
        {
            // Dismissal restores the default game speed rather than the scale in effect before the
            // pause.
            Time.timeScale = 0;
        }

        if (!m_current_tutorial.AllowHardwareButtonsWhenShown)
        {
            HardwareButtonInputManager.Instance.AreHardwareButtonsEnabled = false;
        }

        m_tutorial_object = ResourceManager.Instance.create(m_current_tutorial.ResourceId, transform, false);
        // The prompt's offset is added to the local position the resource was created with.
        m_tutorial_object.transform.localPosition += m_current_tutorial.DisplayPositionOffset;
        m_tutorial_object.SetActive(true);
    }

    public void dismiss_current_tutorial()
    {
        if (m_tutorial_object != null)
        {
            m_tutorial_object.SetActive(false);
            GameObject.Destroy(m_tutorial_object);
            m_tutorial_object = null;
        }

        if (m_current_tutorial != null)
        {
            ResourceManager.Instance.unload_unused_assets_next_frame();
            // The prompt is recorded as shown before its callback runs.
            set_has_been_shown(m_current_tutorial, true);

            if (m_current_tutorial.Pause)
            {
                GameSpeed.resume_default_game_speed();
            }

            if (m_current_tutorial.ClearAndDisablePopups)
            {
                PopupManager.Instance.enable_popups(false);
            }

            if (m_current_tutorial.TurnOffAdsWhileShown)
            {
                AdSystemCoinDozer.Instance.enable_banner(false);
            }

            if (!m_current_tutorial.AllowHardwareButtonsWhenShown)
            {
                HardwareButtonInputManager.Instance.AreHardwareButtonsEnabled = true;
            }

            // The callback is taken and the current prompt cleared first, so the callback can
            // queue or show another tutorial without it being treated as current.
            Action on_dismiss_callback = m_current_tutorial.on_dismiss_callback;
            m_current_tutorial = null;
            if (on_dismiss_callback != null)
            {
                on_dismiss_callback();
            }
        }
    }

    public void dismiss_all_tutorials()
    {
        // When nothing is displayed, the current prompt is dropped without cleanup, since
        // load_and_display_tutorial_resource applies no side effects until a prompt is displayed.
        m_tutorial_prompts.Clear();
        if (IsTutorialShowing)
        {
            dismiss_current_tutorial();
        }
        else
        {
            m_current_tutorial = null;
        }
    }

    public bool get_has_been_shown(TutorialPrompt tutorial)
    {
        // The skip flag makes every prompt count as shown, so nothing is queued or displayed.
        if (TutorialsSkipped)
        {
            return true;
        }

        if (tutorial == null || !tutorial.ResourceId.IsValid)
        {
            return false;
        }

        // Without a SaveKey the record lives only in memory for this manager's lifetime.
        if (string.IsNullOrEmpty(tutorial.SaveKey))
        {
            return m_shown_tutorial_ids.Contains(tutorial.ResourceId);
        }

        return SaveSystemHelper.load_bool(tutorial.SaveKey, false);
    }

    public void set_has_been_shown(TutorialPrompt tutorial, bool value = true)
    {
        if (tutorial == null || !tutorial.ResourceId.IsValid)
        {
            return;
        }

        if (!string.IsNullOrEmpty(tutorial.SaveKey))
        {
            SaveSystemHelper.save_bool(tutorial.SaveKey, value);
        }
        else if (value)
        {
            m_shown_tutorial_ids.Add(tutorial.ResourceId);
        }
        else if (m_shown_tutorial_ids.Contains(tutorial.ResourceId))
        {
            m_shown_tutorial_ids.Remove(tutorial.ResourceId);
        }

        if (value)
        {
            // Setting ShowIfReady lets a loop waiting on this prompt move on, find it shown, and
            // drop it.
            tutorial.ShowIfReady = true;
        }
    }

    public void hardware_back_button_up()
    {
        dismiss_current_tutorial();
    }

    private void button_clicked(int index, GameObject button)
    {
        dismiss_current_tutorial();
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
        m_coroutine_running = false;
    }

    IEnumerable<string> ICallbackRegistry.get_callbacks()
    {
        return m_callbacks.get_callbacks();
    }

    void ICallbackRegistry.register_callback(string name, CallbackRegistryDelegate callback)
    {
        m_callbacks.register_callback(name, callback);
    }

    /// <summary>
    /// Returns whether the internal registry handled the name, which lets callers walking a
    /// registry chain stop.
    /// </summary>
    bool ICallbackRegistry.call(string name, int index, GameObject game_object)
    {
        return m_callbacks.call(name, index, game_object);
    }
}
