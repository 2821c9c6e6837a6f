/*
 * After activation, sets this transform's scale to m_scale_from and steps it toward m_scale_to
 * over m_duration seconds in FixedUpdate, then stops.
 */
using UnityEngine;

public class ActivatorScale : Activator
{
	[SerializeField] Vector3 m_scale_from = Vector3.one,
							 m_scale_to = Vector3.one;
	[SerializeField] float m_duration = 1.0f;

	private bool m_is_scaling;
	private float m_timespan;
	private Transform cached_transform;

	protected override void validity_checks()
	{

	}

	protected override void activate()
	{
		m_is_scaling = true;
		m_timespan = 0.0f;
		cached_transform = transform;
		cached_transform.localScale = m_scale_from;
	}

	void FixedUpdate()
	{
		if (m_is_scaling)
		{
			if (m_timespan < m_duration)
			{
				// The fraction uses the time before this step is added, so the first step applies
				// m_scale_from. With a duration of 1, a summed time of 0.5 gives the midpoint.
				cached_transform.localScale = Vector3.Lerp(m_scale_from, m_scale_to, m_timespan / m_duration);
				m_timespan += Time.deltaTime;
			}
			else
			{
				// The final step snaps exactly to m_scale_to; a duration of zero or less reaches
				// this branch on the first step.
				cached_transform.localScale = m_scale_to;
				m_timespan = 0.0f;
				m_is_scaling = false;
			}
		}
	}
}
