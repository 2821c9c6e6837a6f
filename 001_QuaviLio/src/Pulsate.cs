/*
 * Scales the object up and down in a repeating cycle, between m_min_size and m_max_size times the
 * scale it had at Awake.
 */
using System.Diagnostics;
using UnityEngine;

public class Pulsate : MonoBehaviour
{
	private Transform m_cached_transform;

	[SerializeField]
	private float m_pulse_interval = 1.75f;

	[SerializeField]
	private float m_min_size = 1f;

	[SerializeField]
	private float m_max_size = 1.5f;

	private Vector3 m_original_scale = MathHelper.VECTOR3_ONE;

	private void Awake()
	{
		m_cached_transform = base.transform;
		m_original_scale = m_cached_transform.localScale;
	}

	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_pulse_interval <= 0f)
		{
			UnityEngine.Debug.LogError("m_pulse_interval is invalid!", this);
		}
	}

	private void Update()
	{
		// A triangle wave going 1 to 0 to 1 over each interval. With 1.75 s, at 0.875 s it is 0,
		// which gives m_min_size.
		float value = Mathf.Abs((Time.time % m_pulse_interval / m_pulse_interval - 0.5f) * 2f);
		float d = Mathf.Lerp(m_min_size, m_max_size, value);
		m_cached_transform.localScale = m_original_scale * d;
	}
}
