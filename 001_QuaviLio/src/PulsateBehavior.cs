/*
 * Every frame, sets the object's y position on a repeating path between two amplitudes, as long as
 * the interval is not near zero.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine;

public class PulsateBehavior : MonoBehaviour
{
	[SerializeField]
	private float m_min_amplitude;

	[SerializeField]
	private float m_pulse_interval = 1.75f;

	[SerializeField]
	private float m_max_amplitude = 0.5f;

	private Transform m_transform;

	private void Awake()
	{
		m_transform = base.transform;
	}

	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (MathHelper.is_zero(m_pulse_interval, 1E-07f))
		{
			Debug.LogError("m_pulse_interval is zero!", this);
		}
	}

	private void Update()
	{
		if (!MathHelper.is_zero(m_pulse_interval, 1E-07f))
		{
			// This is a triangle wave over each interval: phase 0 gives a factor of 1 and phase
			// 0.5 gives 0. Example: with the default interval of 1.75, time 1.3125 has phase 0.75,
			// so the factor is 0.5. With min 0 and max 0.5, y is then 0.25.
			float pulse_factor = Mathf.Abs((Time.time % m_pulse_interval / m_pulse_interval - 0.5f) * 2f);
			TransformUtil.set_y_pos(m_transform, m_min_amplitude + (m_max_amplitude - m_min_amplitude) * pulse_factor);
		}
	}
}
