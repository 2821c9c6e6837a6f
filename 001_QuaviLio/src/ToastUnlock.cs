/*
 * An unlock toast driven by a static queue of unlocked systems: enable_unlock appends a system,
 * the head of the queue is the one shown, and dismiss removes it. Show writes the head's enum
 * index and its text into named values and plays the tweens after a delay. The displayed event
 * fires once per showing, either a delay after the show tweens finish or on dismiss.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ToastUnlock : ToastBase {
    [SerializeField] private float m_display_delay;
    [SerializeField] private float m_display_completed_delay = 1f;
    [SerializeField] private float m_dismiss_delay = 5f;

    [SerializeField] private string[] m_unlocked_system_text = new string[0];

    private NamedValueString m_unlock_text;
    private NamedValueInt m_unlock_type_index;

    private bool m_has_fired_displayed_event;

    /// <summary>
    /// Shared by all instances; systems are shown in the order they were first enabled, and
    /// enabling a system already queued does nothing.
    /// </summary>
    private static List<UnlockSystem> s_pending_unlocked_systems = new List<UnlockSystem>();

    public UnlockSystem CurrentPendingSystem {
        // Returns Invalid when the queue is empty.
        get { return s_pending_unlocked_systems.Count > 0 ? s_pending_unlocked_systems[0] : UnlockSystem.Invalid;  }
    }

    public static event Action<UnlockSystem> on_toast_displayed_event = null;

    public static void enable_unlock(UnlockSystem system) {
        if (!s_pending_unlocked_systems.Contains(system)) {
            s_pending_unlocked_systems.Add(system);
        }
    }

    public override void setup() {
        base.setup();

        DefaultCallbackRegistry.Instance.register_callback(
            "ToastUnlock.OnClick", new CallbackRegistryDelegate(on_click_listener));

        m_unlock_type_index = NamedValueRegistry.Root.set_int("ToastUnlock.UnlockTypeIndex", (int)UnlockSystem.Invalid);
        m_unlock_text  = NamedValueRegistry.Root.set_string("ToastUnlock.UnlockText", string.Empty);
    }

    public override void show(float wait_duration = -1f) {
        if (Side == ToastManager.Side.Bottom) {
            MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.disable_banner();
        }

        UnlockSystem system = CurrentPendingSystem;
        int unlock_type_index = (int) system;
        m_unlock_type_index.Value = unlock_type_index;
        // Uses the generic text when the array has no entry for the index; for example, with two
        // entries SpinWheel at index 3 gets the generic text.
        m_unlock_text.Value = m_unlocked_system_text.Length <= unlock_type_index ? 
            "New System Unlocked" : m_unlocked_system_text[unlock_type_index];

        m_remaining_wait = m_dismiss_delay;

        StopAllCoroutines();
        NGUITools.SetActive(gameObject, true);

        GameHelper.wait_to_call(this, play_tweens, m_display_delay, false);
    }

    public override bool is_relevant() {
        return MonoBehaviourSingleton<ToastManager>.Instance.IsToastLevelUpEnabled
            && s_pending_unlocked_systems.Count > 0;
    }

    protected override void on_show_tweens_finished() {
        base.on_show_tweens_finished();

        GameHelper.wait_to_call(this, () => {
            fire_display_alert();
        }, m_display_completed_delay, false);
    }

    /// <summary>
    /// Both callback arguments are ignored.
    /// </summary>
    public void on_click_listener(int parameter, GameObject game_object) {
        on_click();
    }

    public override void dismiss() {
        // Stops the delayed alert, which would otherwise fire again after the flag is reset.
        StopAllCoroutines();
        // Fires before the removal below, so listeners receive the system that is still at the
        // head.
        fire_display_alert();
        m_has_fired_displayed_event = false;

        // List.Remove returns false without throwing when the queue is empty and the head is
        // Invalid.
        s_pending_unlocked_systems.Remove(CurrentPendingSystem);

        base.dismiss();
    }

    private void fire_display_alert() {
        if (!m_has_fired_displayed_event) {
            m_has_fired_displayed_event = true;
            if (on_toast_displayed_event != null) {
                on_toast_displayed_event(CurrentPendingSystem);
            }
        }
    }

    public enum UnlockSystem {
        Invalid = -1,
        NewMachine,
        MysteryBox,
        Puzzles,
        SpinWheel
    }
}
