/*
 * Makes a GameObject blink by toggling its UIWidget and Renderer components when a bool named
 * value changes. Afterward it settles the object visible when the value is false and hidden when
 * it is true. Update polls the root registry for the named bool and subscribes to its events.
 * While a pulse runs, Update flips visibility at each interval until the duration ends. OnDisable
 * applies the settled state at once, and OnDestroy removes the subscriptions.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class VisibilityPulse : MonoBehaviour, INamedValueConsumer
{
    [SerializeField]
    public string m_named_value_trigger;
    [SerializeField]
    private float m_interval = 0.3f;
    [SerializeField]
    private float m_duration = 3.0f;
    [SerializeField]
    private bool m_toggle_children_only = false;




    private float m_start_time;

    private NamedValueBool m_trigger_value;

    /// <summary>
    /// m_current_visible_state records what was last applied, so each flip inverts it.
    /// m_last_interval is the half-cycle seen on the previous frame.
    /// </summary>
    private bool m_is_pulsing;
    private bool m_last_interval;
    private bool m_current_visible_state;

    /// <summary>
    /// Reports the single trigger name this consumer reads.
    /// </summary>
    public IEnumerable<string> NamedValues
    {
        get
        {
            yield return m_named_value_trigger;
        }
    }




    [Conditional("UNITY_EDITOR")]
    private void validity_checks()
    {
        if (string.IsNullOrEmpty(m_named_value_trigger))
        {
        }
        if (m_interval < 0.0f)
        {
        }
        if (m_duration < 0.0f)
        {
        }
    }




    private void Awake()
    {
    }

    private void OnDisable()
    {
        set_final_state();
    }

    private void OnDestroy()
    {
        disconnect_trigger();
    }




    private void set_final_state()
    {
        if (m_trigger_value != null)
        {
            // In the settled state the object is visible exactly when the trigger is false.
            set_visible(m_trigger_value.get_value() == false);
        }
    }

    // Event listeners
    private void on_value_changed_listener(NamedValueBase value_in)
    {
        if (m_trigger_value != null)
        {
            // A change restarts the pulse from now, even if one is already running.
            m_start_time = Time.time;
            m_is_pulsing = true;
            set_visible((value_in as NamedValueBool).get_value() == false);
        }
    }

    private void on_value_disconnect_listener(NamedValueBase value_in)
    {
        disconnect_trigger();
    }

    private void disconnect_trigger()
    {
        if (null != m_trigger_value)
        {
            m_trigger_value.on_changed_event -= on_value_changed_listener;
            m_trigger_value.on_disconnect_event -= on_value_disconnect_listener;

            m_trigger_value = null;
        }
    }

    private void set_visible(bool is_visible)
    {
        m_current_visible_state = is_visible;

        // Children-only mode leaves the root's own widgets and renderers untouched.
        if (m_toggle_children_only)
        {
            set_visible_in_children(gameObject, is_visible);
        }
        else
        {
            set_visible(gameObject, is_visible);
        }
    }

    private void set_visible(GameObject game_object, bool is_visible)
    {
        set_renderer_visible(game_object, is_visible);
        set_visible_in_children(game_object, is_visible);
    }

    private void set_visible_in_children(GameObject game_object, bool is_visible)
    {
        // Recurses through the whole hierarchy below the given object.
        for (int i = 0; i < game_object.transform.childCount; ++i)
        {
            set_visible(game_object.transform.GetChild(i).gameObject, is_visible);
        }
    }

    private static void set_renderer_visible(GameObject game_object, bool is_visible)
    {
        var components = game_object.GetComponents<UIWidget>();
        foreach (var component in components)
        {
            component.enabled = is_visible;
        }
        var renderers = game_object.GetComponents<Renderer>();
        foreach (var renderer in renderers)
        {
            renderer.enabled = is_visible;
        }
    }


    private void Update()
    {
        if (m_is_pulsing == true)
        {
            float current_time = Time.time - m_start_time;
            // A non-positive interval skips pulsing and settles at once.
            if (current_time >= m_duration || m_interval <= 0.0f)
            {
                set_final_state();
                m_is_pulsing = false;
                return;
            }

            // With m_interval 0.3, elapsed time mod 0.6 crosses 0.3 and 0.6 in turn, so visibility
            // flips about every 0.3 s.
            bool interval = (current_time % (m_interval * 2.0f)) > m_interval;
            if (m_last_interval != interval)
            {
                set_visible(!m_current_visible_state);
                m_last_interval = interval;
            }
            return;
        }

        // try to grab the value from the registry
        if (m_trigger_value == null)
        {
            m_trigger_value = NamedValueRegistry.Root.get_named_value(m_named_value_trigger) as NamedValueBool;
            if (m_trigger_value != null)
            {
                // A value that changed within the last second still gets its pulse, which begins
                // from the opposite of the settled state.
                if (m_trigger_value.SecondsSinceLastChange < 1.0f)
                {
                    // play it
                    m_start_time = Time.time;
                    m_is_pulsing = true;
                    set_visible(m_trigger_value.get_value() == true);
                }
                else
                {
                    set_visible(m_trigger_value.get_value() == false);
                }

                m_trigger_value.on_changed_event += on_value_changed_listener;
                m_trigger_value.on_disconnect_event += on_value_disconnect_listener;
            }
        }
    }
}
