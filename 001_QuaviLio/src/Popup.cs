/*
 * Shows a popup for a set time and reports its end through events. Each enable starts two
 * coroutines. popup_timer marks the popup active, waits m_popup_display_time seconds and, if still
 * active, clears the flag and raises on_popup_complete_event with the popup id. animation_timer
 * waits for the length of the child Animation clip and raises
 * on_popup_default_animation_done_event if the popup is still active. Disabling clears the flag.
 */
using UnityEngine;
using System;
using System.Collections;

[RequireComponent(typeof(UITweener))]
public class Popup : MonoBehaviour
{
    [SerializeField]
    private float m_cooldown_time;
    [SerializeField]
    private float m_popup_display_time = 4f;
    [SerializeField]
    private string m_popup_id = string.Empty;
    [SerializeField]
    private bool m_always_animate_from_beginning;
    [SerializeField]
    private int m_override_priority;

    private bool m_popup_active = false;

    public event Action<string> on_popup_complete_event;
    public event Action<string> on_popup_default_animation_done_event;

    public string PopupId { get { return m_popup_id; } }
    public float CooldownTime { get { return m_cooldown_time; } }
    public bool AlwaysAnimateFromBeginning { get { return m_always_animate_from_beginning; } }
    public int OverridePriority { get { return m_override_priority; } }

    private void OnEnable()
    {
        StartCoroutine(popup_timer());
        StartCoroutine(animation_timer());
    }

    private void OnDisable()
    {
        m_popup_active = false;
    }

    private IEnumerator animation_timer()
    {
        var animation = GetComponentInChildren<Animation>();
        // This is skipped when there is no child Animation or its clip has zero length. A clip
        // longer than the display time never raises the event: with a 5 s clip and the 4 s
        // default, the flag is already cleared.
        if (animation != null && animation.clip.length > 0f)
        {
            yield return new WaitForSeconds(animation.clip.length);
            if (m_popup_active)
            {
                // if it gets it dinged, send event
                if (on_popup_default_animation_done_event != null)
                    on_popup_default_animation_done_event(m_popup_id);
            }
        }
    }

    private IEnumerator popup_timer()
    {
        if (m_popup_active)
            yield break;

        m_popup_active = true;

        yield return new WaitForSeconds(m_popup_display_time);

        if (m_popup_active)
        {
            m_popup_active = false;
            // if it gets it dinged, send event
            if (on_popup_complete_event != null)
                on_popup_complete_event(m_popup_id);
        }
    }
}
