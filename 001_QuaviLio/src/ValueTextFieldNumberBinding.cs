/*
 * Shows an integer named value in a UILabel as prefix, formatted number and postfix. Changes are
 * animated by counting toward the new value and by blinking the label color. Update polls the base
 * class's value registry until it finds a NamedValueInt with the configured name, then subscribes
 * to its change and disconnect events. Each change goes through the TargetValue setter, which
 * records where the count starts and then calls apply_blinking and apply_counting. Each of those
 * starts at most one coroutine, guarded by its own flag. OnDisable settles both animations, and
 * OnDestroy removes the subscriptions.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

[RequireComponent(typeof(UILabel))]
public class ValueTextFieldNumberBinding : ValueBindingBase
{
    /// <summary>
    /// The prefix and postfix wrap the number. A non-empty formatting option is a composite format
    /// string for string.Format, such as "{0:N0}" to group digits.
    /// </summary>
    [SerializeField] private string m_prefix;
    [SerializeField] private string m_postfix;
    [SerializeField] private string m_number_formatting_options = string.Empty;
    [SerializeField] private bool m_enable_count_up = true;
    [SerializeField] private bool m_enable_count_down = true;
    [SerializeField] private float m_counting_timespan_in_seconds = 3.0f;
    [SerializeField] private AnimationCurve m_counting_curve;
    [SerializeField] private float m_blinks_per_second = 2.0f;
    [SerializeField] private float m_blinks_timespan_in_seconds = 3.0f;
    [SerializeField] private bool m_enable_blinks_up;
    [SerializeField] private bool m_enable_blinks_down;
    [SerializeField] private Color m_blink_color_up = Color.green;
    [SerializeField] private Color m_blink_color_down = Color.red;
    [SerializeField] private bool m_enable_tween_scale;




    /// <summary>
    /// Kept as ints, so each counting step is the lerp between them rounded to a whole number.
    /// </summary>
    private int m_starting_value;
    private int m_target_value;
    private int m_current_value;

    private float m_counting_time_counter;
    private float m_blink_time_counter;

    private bool m_is_counting;
    private bool m_is_blinking;

    /// <summary>
    /// The blink alternates m_current_blink_color with m_original_color. Awake reads the original
    /// color from the label, and every blink sequence ends on it.
    /// </summary>
    private Color m_current_blink_color = Color.white;
    private Color m_original_color = Color.white;
    private UILabel m_numeric_label;

    private NamedValueInt m_int_value;
    /// <summary>
    /// Looked up only when m_enable_tween_scale is set. The tween runs during a count and is reset
    /// to its from value afterward.
    /// </summary>
    private TweenScale m_tween_scale;




    public int TargetValue
    {
        get { return m_target_value; }
        set
        {
            // An inactive object cannot run coroutines, so the label jumps straight to the new
            // value.
            if (gameObject.activeInHierarchy == false)
            {
                m_target_value = value;
                m_current_value = value;

                set_text();

                return;
            }

            // The displayed value becomes the start for both the blink direction check and the
            // count.
            m_starting_value = m_current_value;
            m_target_value = value;

            apply_blinking();
            apply_counting();
        }
    }




    /// <summary>
    /// Calls are compiled only when UNITY_EDITOR is defined. Of the checks, only an empty
    /// m_named_value logs an error.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    private void validity_checks()
    {
        if (m_enable_count_up == false && m_enable_count_down == true)
        {
        }

        if (m_enable_blinks_up == false && m_enable_blinks_down == true)
        {
        }

        if (string.IsNullOrEmpty(m_named_value))
        {
            Debug.LogError("ValueTextFieldNumberBinding: Invalid m_named_value!", this);
        }
    }




    private void Awake()
    {
        m_numeric_label = this.GetComponent<UILabel>();

        m_original_color = m_numeric_label.color;
        m_current_blink_color = m_original_color;

        if (m_enable_tween_scale)
        {
            // Stays null if no TweenScale is attached, and every use checks for null.
            m_tween_scale = this.GetComponent<TweenScale>();
        }
    }

    private void OnDestroy()
    {
        if (m_int_value != null)
        {
            // Unsubscribing keeps the named value from calling a destroyed component.
            m_int_value.on_changed_event -= on_value_changed_listener;
            m_int_value.on_disconnect_event -= on_int_value_disconnect_listener;
        }
    }

    // Value event listeners
    private void on_value_changed_listener(NamedValueBase value_in)
    {
        TargetValue = (value_in as NamedValueInt).get_value();
    }

    /// <summary>
    /// After a disconnect, m_int_value is cleared, so Update looks the name up again on later
    /// frames.
    /// </summary>
    private void on_int_value_disconnect_listener(NamedValueBase value_in)
    {
        value_in.on_changed_event -= on_value_changed_listener;
        value_in.on_disconnect_event -= on_int_value_disconnect_listener;
        m_int_value = null;
    }

    private void apply_blinking()
    {
        // Each new value restarts the blink window from zero, which extends a blink already
        // running.
        m_blink_time_counter = 0.0f;

        if (m_blinks_per_second > 0.0f &&
            m_blinks_timespan_in_seconds > 0.0f)
        {
            // Up and down pick their own color. If the value is unchanged or that direction is
            // off, the previous color stays, and blinking still starts.
            if (m_target_value > m_starting_value && m_enable_blinks_up == true)
            {
                m_current_blink_color = m_blink_color_up;
            }
            else if (m_target_value < m_starting_value && m_enable_blinks_down == true)
            {
                m_current_blink_color = m_blink_color_down;
            }

            if (m_is_blinking == false)
            {
                StartCoroutine(update_color_coroutine());
            }
        }
    }

    private System.Collections.IEnumerator update_color_coroutine()
    {
        m_is_blinking = true;

        bool color_on = true;

        // Each toggle waits 1 / blinks per second. With 2 per second and a 3 s window, the label
        // switches every 0.5 s, six times, and then returns to the original color.
        float percentage_of_max_time = m_blink_time_counter / m_blinks_timespan_in_seconds;
        while (percentage_of_max_time < 1.0f)
        {
            m_numeric_label.color = color_on ? m_current_blink_color : m_original_color;
            color_on = !color_on;

            float wait = 1.0f / m_blinks_per_second;
            yield return new WaitForSeconds(wait);

            m_blink_time_counter += wait;

            percentage_of_max_time = (m_blink_time_counter / m_blinks_timespan_in_seconds);
        }

        // make sure we always end on the original color
        m_numeric_label.color = m_original_color;

        m_blink_time_counter = 0.0f;
        m_is_blinking = false;

        yield return null;
    }

    private void apply_counting()
    {
        m_counting_time_counter = 0.0f;

        // A switched-off direction snaps. For example, with count up disabled, going from 10 to 25
        // shows 25 at once.
        if ((m_enable_count_up == false && m_current_value < m_target_value) ||
            (m_enable_count_down == false && m_current_value > m_target_value))
        {
            m_current_value = m_target_value;
            set_text();
            return;
        }

        if (m_enable_count_up == true || m_enable_count_down == true && m_counting_timespan_in_seconds > 0.0f)
        {
            if (m_is_counting == false)
            {
                StartCoroutine(update_number_coroutine());
            }
        }
        else
        {
            m_current_value = m_target_value;
            set_text();
        }
    }

    private System.Collections.IEnumerator update_number_coroutine()
    {
        m_is_counting = true;

        if (m_tween_scale != null)
        {
            m_tween_scale.enabled = true;
        }

        // The counter advances a fixed 0.04 s per step. With a 3 s span that is about 75 steps
        // before the value snaps to the target.
        float percentage_of_max_time = 0.0f;
        while (m_current_value != m_target_value)
        {
            if (percentage_of_max_time < 1.0f)
            {
                float percentage_toward_target = 0.0f;
                if (m_counting_curve != null &&
                    m_counting_curve.keys.Length > 0)
                {
                    percentage_toward_target = m_counting_curve.Evaluate(percentage_of_max_time);
                }
                else
                {
                    percentage_toward_target = percentage_of_max_time;
                }
                // Lerps by the curve value, or by raw progress when there is no curve. The label
                // is rebuilt only when the rounded number changes.
                int new_number = Mathf.RoundToInt((float)Mathf.Lerp(m_starting_value, m_target_value, percentage_toward_target));
                if (new_number != m_current_value)
                {
                    m_current_value = new_number;
                    set_text();
                }
            }
            else
            {
                m_current_value = m_target_value;
                set_text();
            }

            yield return new WaitForSeconds(0.04f);

            m_counting_time_counter += 0.04f;

            percentage_of_max_time = (m_counting_time_counter / m_counting_timespan_in_seconds);
        }

        // Reset so the next count starts from the shown value. The tween stops and goes back to
        // its from state.
        m_starting_value = m_current_value;
        m_counting_time_counter = 0.0f;
        m_is_counting = false;

        if (m_tween_scale != null)
        {
            m_tween_scale.enabled = false;
            m_tween_scale.value = m_tween_scale.from;
        }

        yield return null;
    }

    private void set_text()
    {
        // Until the registry value is found, the number part is empty and only the prefix and
        // postfix show.
        string formatted_string = string.Empty;
        if (m_int_value != null)
        {
            if (string.IsNullOrEmpty(m_number_formatting_options) == true)
            {
                formatted_string = m_current_value.ToString();
            }
            else
            {
                formatted_string = string.Format(m_number_formatting_options, m_current_value);
            }
        }

        m_numeric_label.text = string.Format("{0}{1}{2}", m_prefix, formatted_string, m_postfix);

    }




    private void Update()
    {
        // Once subscribed, nothing is polled, and changes arrive through the listeners.
        if (m_int_value != null)
        {
            return;
        }

        // While cache_value_registry returns false, the lookup is retried on later frames.
        if (cache_value_registry() == false)
        {
            return;
        }

        NamedValueBase value_found = m_value_registry.get_named_value(m_named_value);

        // A value of another type casts to null, so the lookup repeats every frame.
        m_int_value = (value_found as NamedValueInt);
        if (m_int_value != null)
        {
            m_int_value.on_changed_event += on_value_changed_listener;
            m_int_value.on_disconnect_event += on_int_value_disconnect_listener;

            // The first value is shown directly, with no count or blink.
            m_current_value = m_int_value.get_value();
            set_text();
        }
    }

    void OnDisable()
    {
        // Coroutines stop when the GameObject is deactivated. Clearing the flags and settling the
        // label lets the next value start fresh coroutines.
        if (m_is_counting == true)
        {
            m_is_counting = false;
            m_current_value = m_target_value;

            set_text();
        }

        if (m_is_blinking == true)
        {
            m_is_blinking = false;
            m_blink_time_counter = 0.0f;

            m_numeric_label.color = m_original_color;
        }
    }
}
