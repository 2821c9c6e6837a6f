using UnityEngine;

/* This script will instantiate the provided particle system prefab after the initial delays with the provided interval.
Example use would be for adding a bodyfire effect to a character or an object.
 */
public class FXScheduler : MonoBehaviour
{
	// =========================================================================================
	// Member Data...
	// =========================================================================================
	[SerializeField] private float[] m_fx_initial_delays;
	[SerializeField] private float m_fx_repeat_interval;
	[SerializeField] private GameObject m_fx_prefab;

	private GameObject m_instatiated_fx_object = null;
	private Transform m_cached_transform = null;

	private Timer m_fx_delay_timer;

	private int m_current_delay_index = 0;

	// =========================================================================================
	// System Overrides...
	// =========================================================================================
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_fx_prefab == null)
		{
		}

		// Negative delays and a negative interval are clamped to zero, so the timer fires straight
		// away.
		for (int i = 1; i < m_fx_initial_delays.Length; i++)
		{
			if (m_fx_initial_delays[i] <= 0.0f)
			{
				m_fx_initial_delays[i] = 0.0f;
			}
		}

		if (m_fx_repeat_interval <= 0.0f)
		{
			m_fx_repeat_interval = 0.0f;
		}

	}

	// =========================================================================================
	// System Overrides...
	// =========================================================================================
	void Awake()
	{
		m_cached_transform = gameObject.transform;
		m_fx_delay_timer = new Timer(null, null);
		// Starts the first one-shot delay. With no delays configured it goes straight to the
		// repeating interval.
		start_next_timer();
	}

	void Update()
	{
		// The timer advances only here, so delays count down only while this component is enabled.
		m_fx_delay_timer.update();
	}

	private void start_next_timer()
	{
		// Each delay starts when the previous one fires, and the repeating timer takes over after
		// the last. For example, delays {1,2} and interval 3 fire at 1 s, 3 s, then every 3 s.
		if (m_current_delay_index < m_fx_initial_delays.Length)
		{
			m_fx_delay_timer.init_one_shot_timer(m_fx_initial_delays[m_current_delay_index], delayed_effect_creation_listener);
			m_current_delay_index++;
		}
		else
		{
			m_fx_delay_timer.init_repeating_timer(m_fx_repeat_interval, create_effect);
		}
	}

	private void delayed_effect_creation_listener()
	{
		create_effect();
		start_next_timer();
	}

	private void create_effect()
	{
		// For Now only Allow One Effect to be active at a time.
		if (m_instatiated_fx_object != null)
			return;

		// While an instance exists, later firings do nothing. Destroying it makes the null check
		// above pass again.
		m_instatiated_fx_object = GameObject.Instantiate(m_fx_prefab) as GameObject;

		if (m_instatiated_fx_object != null)
		{
			// Parenting before zeroing localPosition puts the effect at this object's origin, and
			// it then follows the object.
			m_instatiated_fx_object.transform.parent = m_cached_transform;
			m_instatiated_fx_object.transform.localPosition = MathHelper.VECTOR3_ZERO;
		}
	}

}
