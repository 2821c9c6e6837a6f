/*
 * Drives a UISprite's fill amount from a float value, and animates each change as a timed count
 * that can follow a curve. Values arrive through trigger_binding and the TargetValue setter. The
 * setter either snaps the fill or starts a single coroutine that steps the value and calls
 * set_fill. It snaps when the object is inactive, for the first value with prefill on, for a
 * disabled direction, or for a zero timespan. set_fill clamps the current value to the min/max
 * range and maps it onto 0..1 for the main sprite and the optional glow sprite. The glow is
 * switched on while a count runs.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class ValueSpriteFillCountingBinding : ValueFloatBinding
{
    /// <summary>
    /// Bounds of the range that maps onto fill 0..1. With the int-range defaults, a value of 0
    /// gives a fill of about 0.5.
    /// </summary>
    [SerializeField] private float m_min_value = int.MinValue;
    [SerializeField] private float m_max_value = int.MaxValue;
    [SerializeField] private float m_counting_timespan_in_seconds = 3.0f;
    [SerializeField] private AnimationCurve m_counting_curve;
    [SerializeField] private float m_time_between_updates = 0.04f;
    [SerializeField] private bool m_enable_count_up = true;
    [SerializeField] private bool m_enable_count_down = true;
    [SerializeField] private bool m_prefill_initial_value = false;
    [SerializeField] private UI2DSprite m_filled_sprite_glow = null;




    /// <summary>
    /// The coroutine lerps from m_starting_value toward m_target_value, and m_current_value holds
    /// what is displayed now.
    /// </summary>
    private float m_starting_value;
    private float m_target_value;
    private float m_current_value;
    private float m_counting_time_counter;
    private bool m_is_counting;
    private bool m_prefill_applied;
    /// <summary>
    /// Set at the end of Awake. Until then the setter drops values while the object is active.
    /// </summary>
    private bool m_awake_complete;




    private UISprite m_filled_sprite;




    public float TargetValue
    {
        get { return m_target_value; }
        set
        {
            // An inactive GameObject cannot start coroutines, so the fill snaps straight to the
            // value.
            if (gameObject.activeInHierarchy == false)
            {
                instant_fill(value);
                return;
            }

            if (m_awake_complete == false)
            {
                return;
            }

            // With prefill on, the first value after Awake snaps instead of counting up from zero.
            if (m_prefill_initial_value == true && m_prefill_applied == false)
            {
                m_prefill_applied = true;
                instant_fill(value);
                return;
            }

            // Retargeting during a count restarts it from the value on screen. apply_counting
            // resets the timer, and the running coroutine reads the new start and target.
            m_starting_value = m_current_value;
            m_target_value = Mathf.Clamp(value, m_min_value, m_max_value);

            apply_counting();
        }
    }




    public override void Awake()
    {
        base.Awake();

        m_filled_sprite = GetComponent<UISprite>();

        m_awake_complete = true;
    }

    private void instant_fill(float amount)
    {
        m_target_value = amount;
        m_current_value = amount;

        set_fill();
    }

    private void apply_counting()
    {
        m_counting_time_counter = 0.0f;

        // A switched-off direction jumps without animation. For example, with count down disabled,
        // going from 80 to 30 shows 30 at once.
        if ((m_enable_count_up == false && m_current_value < m_target_value) ||
            (m_enable_count_down == false && m_current_value > m_target_value))
        {
            m_current_value = m_target_value;
            set_fill();
            return;
        }

        if (m_counting_timespan_in_seconds > 0.0f)
        {
            // Only one coroutine runs, guarded by m_is_counting. A later value just changes the
            // fields it reads.
            if (m_is_counting == false)
            {
                StartCoroutine(update_number_coroutine());
            }
        }
        else
        {
            m_current_value = m_target_value;
            set_fill();
        }
    }

    private System.Collections.IEnumerator update_number_coroutine()
    {
        m_is_counting = true;

        if (m_filled_sprite_glow != null)
        {
            m_filled_sprite_glow.gameObject.SetActive(true);
        }

        // Progress is elapsed time over the timespan. With 3 s and 0.04 s steps, 38 steps give
        // 1.52 / 3 ≈ 0.51, so a linear count from 0 to 100 shows 51.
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
                // Rounded to a whole number, so the fill moves in integer steps. A non-integer
                // target is reached only by the snap once progress reaches 1.
                int new_number = Mathf.RoundToInt(Mathf.Lerp(m_starting_value, m_target_value, percentage_toward_target));
                if (new_number != m_current_value)
                {
                    m_current_value = new_number;
                    set_fill();
                }
            }
            else
            {
                m_current_value = m_target_value;
                set_fill();
            }

            yield return new WaitForSeconds(m_time_between_updates);

            m_counting_time_counter += m_time_between_updates;

            percentage_of_max_time = (m_counting_time_counter / m_counting_timespan_in_seconds);
        }

        if (m_filled_sprite_glow != null)
        {
            m_filled_sprite_glow.gameObject.SetActive(false);
        }

        m_starting_value = m_current_value;
        m_counting_time_counter = 0.0f;
        m_is_counting = false;

        yield return null;
    }

    private void set_fill()
    {
        if (m_current_value < m_min_value)
        {
            m_current_value = m_min_value;
        }

        if (m_current_value > m_max_value)
        {
            m_current_value = m_max_value;
        }

        float percentage = get_percentage_conversion(m_current_value);
        if (m_filled_sprite != null)
        {
            m_filled_sprite.fillAmount = percentage;
        }
        if (m_filled_sprite_glow != null)
        {
            m_filled_sprite_glow.fillAmount = percentage;
        }
    }

    private float get_percentage_conversion(float data)
    {
        // Equal bounds would divide by zero, so the fill is 0. Otherwise, min 0, max 200 and value
        // 50 give 0.25.
        if (System.Math.Abs(m_max_value - m_min_value) < float.Epsilon)
        {
            return 0.0f;
        }

        float result = (data - m_min_value) / (m_max_value - m_min_value);
        return result;
    }

    /// <summary>
    /// Values from the ValueFloatBinding base all go through the TargetValue setter.
    /// </summary>
    protected override void trigger_binding(GameObject game_object, float value)
    {
        TargetValue = value;
    }

    void OnDisable()
    {
        // Coroutines stop when the GameObject is deactivated. Clearing the flag, snapping the fill
        // and hiding the glow keep m_is_counting from blocking every later count.
        if (m_is_counting == true)
        {
            m_is_counting = false;
            m_current_value = m_target_value;

            set_fill();

            if (m_filled_sprite_glow != null)
            {
                m_filled_sprite_glow.gameObject.SetActive(false);
            }
        }
    }
}
