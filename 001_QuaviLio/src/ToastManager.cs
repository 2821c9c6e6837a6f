/*
 * Singleton that arbitrates toast notifications on three sides (Left, Right, Bottom). Each side
 * has at most one active toast, a pending queue and a cooldown stopwatch, all indexed by
 * (int)Side. Awake creates the toasts resource and defers init, which collects the toasts, starts
 * a polling coroutine and subscribes to screen, dialog and dismiss events. request_toast is the
 * single gate that shows, queues or preempts a toast. When a toast's dismiss tweens finish, its
 * slot is freed and the queues are drained on a later call. The manager also keeps a request count
 * for a shared faded background.
 */
using System.Collections;
using System.Collections.Generic;
using CyleBex;
using UnityEngine;

public class ToastManager : MonoBehaviourSingleton<ToastManager>
{
    public enum Side
    {
        Invalid = -1,
        Left    = 0,
        Right,
        Bottom,
    }

    /// <summary>
    /// These zeros only set initial list capacities; the lists grow as init adds toasts.
    /// </summary>
    public const int NUM_TOAST_LEFT   = 0;
    public const int NUM_TOAST_RIGHT  = 0;
    public const int NUM_TOAST_BOTTOM = 0;

    /// <summary>
    /// Seconds between polling passes, and the extra wait after any toast is shown by polling.
    /// </summary>
    private const float POLL_RATE = 2.0f;

    [SerializeField] private ResourceID m_toasts_resource_id = default;
    [SerializeField] private TweenAlpha m_tween_alpha_background = default;
    [SerializeField] private UISprite   m_faded_background       = default;
    [SerializeField] private bool       m_is_toast_level_up_enabled = true;
    private GameObject m_toasts_object        = null;
    /// <summary>
    /// Number of outstanding faded_background_on calls not yet matched by faded_background_off.
    /// </summary>
    private int        m_faded_background_requests = 0;

    /// <summary>
    /// One toast per concrete type; a later component of the same type replaces the earlier entry
    /// here.
    /// </summary>
    private Dictionary<System.Type, ToastBase> m_toasts = new Dictionary<System.Type, ToastBase>();

    /// <summary>
    /// Slots 0 to 2 match Side.Left, Right and Bottom, so Side.Invalid (-1) must be rejected before
    /// any indexing.
    /// </summary>
    private List<ToastBase>[]                  m_toast_queues = new List<ToastBase>[] { new List<ToastBase>(3),
                                                                                        new List<ToastBase>(3),
                                                                                        new List<ToastBase>(3), };
    private List<ToastBase> m_toasts_left   = new List<ToastBase>(NUM_TOAST_LEFT);
    private List<ToastBase> m_toasts_right  = new List<ToastBase>(NUM_TOAST_RIGHT);
    private List<ToastBase> m_toasts_bottom = new List<ToastBase>(NUM_TOAST_BOTTOM);
    private ToastBase[]     m_active_toasts = new ToastBase[3];
    private TimerStopwatch[] m_toast_cooldowns = new TimerStopwatch[3];

    /// <summary>
    /// Whether level-up toasts (and the unlock toasts that follow the same setting) may show; set on
    /// the manager in the scene, on by default.
    /// </summary>
    public bool IsToastLevelUpEnabled
    {
        get { return m_is_toast_level_up_enabled; }
    }

    private void Awake()
    {
        Instance       = this;
        m_toasts_object = ResourceManager.Instance.create(m_toasts_resource_id, transform, true);
        // init reads m_toasts_object, so the resource has to be created first, on the line above.
        GameHelper.wait_to_call(this, init, 0, true);
    }

    private void init()
    {
        var components = new List<ToastBase>();
        foreach (Transform child in m_toasts_object.transform)
        {
            // Only children whose names contain "anchor" in any letter case are searched for
            // toasts, and only their direct children.
            if (child.name.ToLower().Contains("anchor"))
            {
                components.AddRange(GameHelper.get_components_in_direct_children<ToastBase>(child, true));
            }
        }

        for (int i = 0; i < components.Count; ++i)
        {
            ToastBase comp = components[i];
            comp.setup();

            m_toasts[comp.GetType()] = comp;

            switch (comp.Side)
            {
                case Side.Left:   m_toasts_left.Add(comp);   break;
                case Side.Right:  m_toasts_right.Add(comp);  break;
                case Side.Bottom: m_toasts_bottom.Add(comp); break;
            }
        }

        for (int i = 0; i < m_toast_cooldowns.Length; i++)
        {
            // One stopwatch per side, whose length comes from ABVariables.TOAST_GLOBAL_COOLDOWN.
            m_toast_cooldowns[i] = TimerManager.add_stopwatch_timer("ToastManager.Cooldown." + i,
                System.TimeSpan.FromSeconds(ABVariables.TOAST_GLOBAL_COOLDOWN.Value),
                isPaused: false,
                success_on_application_start: true);
        }

        // Descending priority, so each polling pass tries the most important toast on a side
        // first.
        m_toasts_left.Sort((x, y) => y.Priority.CompareTo(x.Priority));
        m_toasts_right.Sort((x, y) => y.Priority.CompareTo(x.Priority));
        m_toasts_bottom.Sort((x, y) => y.Priority.CompareTo(x.Priority));

        StartCoroutine(request_toast_coroutine());
        add_listeners();
    }

    public bool is_active<T>() where T : ToastBase
    {
        var toast = get<T>();
        if (toast == null || toast.Side == Side.Invalid)
        {
            return false;
        }
        // Counts as active only while it holds its side's slot, is not tweening and still reports
        // itself relevant.
        return m_active_toasts[(int)toast.Side] == toast && !toast.IsTweening && toast.is_relevant();
    }

    public T get<T>() where T : ToastBase
    {
        ToastBase toast = null;
        m_toasts.TryGetValue(typeof(T), out toast);
        return toast as T;
    }

    /// <summary>
    /// The count makes nested requests safe: on, on, off leaves the background shown, and only the
    /// second off fades it out.
    /// </summary>
    public void faded_background_on()
    {
        m_faded_background_requests++;
        if (m_faded_background_requests == 1)
        {
            NGUITools.SetActive(m_faded_background, true);
            m_tween_alpha_background.ResetToBeginning();
            m_tween_alpha_background.PlayForward();
        }
    }

    public void faded_background_off()
    {
        // Extra off calls are ignored so the count never goes below zero.
        if (m_faded_background_requests == 0)
        {
            return;
        }

        m_faded_background_requests--;
        if (m_faded_background_requests == 0)
        {
            m_tween_alpha_background.PlayReverse();
            // The object is deactivated only after the tween's duration, so the reverse fade is
            // visible first.
            GameHelper.wait_to_call(this, () =>
            {
                NGUITools.SetActive(m_faded_background, false);
            },
                m_tween_alpha_background.duration,
                isRealtime: false);
        }
    }

    private void add_listeners()
    {
        Menus.on_after_screen_change_event += on_screen_change_listener;
        DialogManager.on_dialog_opened_event += on_dialog_opened_listener;
        DialogManager.on_dialog_closed_event += on_dialog_closed_listener;
        ToastBase.on_dismiss_tweens_finished_event += on_dismiss_tweens_finished_listener;
    }

    private void enqueue_toast(ToastBase toast)
    {
        if (toast.Side == Side.Invalid)
        {
            return;
        }

        IList<ToastBase> toast_queue = m_toast_queues[(int)toast.Side];
        toast_queue.add_unique(toast, false);
    }

    private bool dequeue_toast(Side side)
    {
        if (side == Side.Invalid)
        {
            return false;
        }

        List<ToastBase> toast_queue = m_toast_queues[(int)side];
        // Toasts that are no longer relevant are dropped before picking one.
        toast_queue.RemoveAll(x => !x.is_relevant());
        if (toast_queue.Count == 0)
        {
            return false;
        }

        // Sorted ascending by priority before pop. The popped toast goes back through
        // request_toast, so it faces every check again and may be queued again.
        toast_queue.Sort((x, y) => x.Priority.CompareTo(y.Priority));
        return request_toast(toast_queue.pop());
    }

    private bool can_show_toast(ToastBase toast)
    {
        if (toast == null)
        {
            return false;
        }

        if (toast.Side == Side.Invalid)
        {
            return false;
        }

        var active_toast = m_active_toasts[(int)toast.Side];
        // Only a strictly higher priority can displace the active toast; an equal priority waits.
        if (active_toast != null && active_toast.Priority >= toast.Priority)
        {
            return false;
        }

        if (!toast.IgnoreCooldown)
        {
            // The side's cooldown restarts when a toast is shown and when the active toast
            // finishes dismissing.
            if (m_toast_cooldowns[(int)toast.Side].TimeRemaining.TotalSeconds > 0)
            {
                return false;
            }
        }

        // Toasts show only on the Main screen, with no tutorial, dialog, mini game or scratch-off
        // game up.
        if (Menus.CurrentScreen != ScreenType.Main || MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing)
        {
            return false;
        }

        if (DialogManager.Instance.NumDialogs > 0 || MiniGameManager.Instance.IsMiniGameShowing || ScratchOffManager.IsGameShowing)
        {
            return false;
        }

        return toast.is_relevant();
    }

    private bool request_toast<T>() where T : ToastBase
    {
        return request_toast(get<T>());
    }

    private bool request_toast(ToastBase toast)
    {
        if (toast == null)
        {
            return false;
        }

        if (toast.Side == Side.Invalid)
        {
            return false;
        }

        ToastBase active_toast = m_active_toasts[(int)toast.Side];
        // Asking again for the toast already showing only records it as pending.
        if (toast == active_toast)
        {
            enqueue_toast(toast);
            return false;
        }

        if (!can_show_toast(toast))
        {
            enqueue_toast(toast);
            return false;
        }

        IList<ToastBase> toast_queue = m_toast_queues[(int)toast.Side];
        if (active_toast != null)
        {
            // can_show_toast has already required a higher priority here, so an active toast
            // always leads this way. The newcomer is queued and shows once the old toast's dismiss
            // tweens finish.
            if (active_toast.Priority < toast.Priority || !active_toast.is_relevant())
            {
                enqueue_toast(toast);
                active_toast.dismiss();
                return false;
            }
        }

        // A toast already in the queue is shown through the dequeue path, so its queued entry is
        // handled there rather than left behind.
        if (toast_queue.Contains(toast))
        {
            return dequeue_toast(toast.Side);
        }

        m_active_toasts[(int)toast.Side] = toast;
        toast.show(-1f);
        m_toast_cooldowns[(int)toast.Side].reset();
        return true;
    }

    private void on_ui_show()
    {
        for (int i = 0; i < m_active_toasts.Length; i++)
        {
            // Toasts flagged DismissByPopup are queued before they are dismissed, so they can come
            // back when the UI closes.
            if (m_active_toasts[i] != null && m_active_toasts[i].DismissByPopup)
            {
                enqueue_toast(m_active_toasts[i]);
                m_active_toasts[i].dismiss();
            }
        }
    }

    private void on_ui_dismiss()
    {
        foreach (Side side in System.Enum.GetValues(typeof(Side)))
        {
            if (side == Side.Invalid)
            {
                continue;
            }

            if (m_active_toasts[(int)side] == null)
            {
                // foreach gives each iteration its own side variable, so every deferred call
                // drains the intended side.
                GameHelper.wait_to_call(this, () => { dequeue_toast(side); }, 0f, false);
            }
        }
    }

    private IEnumerator request_toast_coroutine()
    {
        // Side counts are read once, after init has filled and sorted the lists.
        yield return new WaitForSeconds(POLL_RATE);
        int length_left   = m_toasts_left.Count;
        int length_right  = m_toasts_right.Count;
        int length_bottom = m_toasts_bottom.Count;
        while (true)
        {
            yield return new WaitForSeconds(POLL_RATE);

            for (int i = 0; i < length_left; ++i)
            {
                // At most one toast per side is shown in each pass, followed by another POLL_RATE
                // wait.
                if (request_toast(m_toasts_left[i]))
                {
                    yield return new WaitForSeconds(POLL_RATE);
                    break;
                }
            }

            for (int i = 0; i < length_right; ++i)
            {
                if (request_toast(m_toasts_right[i]))
                {
                    yield return new WaitForSeconds(POLL_RATE);
                    break;
                }
            }

            for (int i = 0; i < length_bottom; ++i)
            {
                if (request_toast(m_toasts_bottom[i]))
                {
                    yield return new WaitForSeconds(POLL_RATE);
                    break;
                }
            }
        }
    }

    private void on_dismiss_tweens_finished_listener(ToastBase toast)
    {
        if (toast.Side == Side.Invalid)
        {
            return;
        }

        // The slot is cleared only if the finished toast still owns it, so a toast dismissed after
        // losing its slot frees nothing.
        if (toast == m_active_toasts[(int)toast.Side])
        {
            m_active_toasts[(int)toast.Side] = null;
            m_toast_cooldowns[(int)toast.Side].reset();
        }

        foreach (Side side in System.Enum.GetValues(typeof(Side)))
        {
            if (side == Side.Invalid)
            {
                continue;
            }

            if (m_active_toasts[(int)side] == null)
            {
                GameHelper.wait_to_call(this, () => { dequeue_toast(side); }, 0f, false);
            }
        }
    }

    private void on_dialog_opened_listener(string dialog_name)
    {
        on_ui_show();
    }

    private void on_dialog_closed_listener()
    {
        on_ui_dismiss();
    }

    /// <summary>
    /// Reaching Main counts as the UI closing, and any other screen counts as UI opening.
    /// </summary>
    private void on_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed)
    {
        if (new_screen == ScreenType.Main)
        {
            on_ui_dismiss();
        }
        else
        {
            on_ui_show();
        }
    }
}
