/*
 * Sweeps a material's texture offset to make a periodic shine. Awake gives the renderer
 * m_shine_material and keeps the instance read back. A coroutine started in OnEnable slides the x
 * offset during the first m_shine_duration seconds of every m_shine_interval-second cycle.
 * OnDisable stops it and restores the initial offset, and OnDestroy destroys the kept material.
 */
using System.Collections;
using System.Diagnostics;
using UnityEngine;

[RequireComponent(typeof(Renderer))]

public class LockedShine : MonoBehaviour
{
	[SerializeField]
	private Material m_shine_material = null; // This will be cloned into m_renderer_material;
	[SerializeField]
	private float	m_shine_interval = 5.0f;
	[SerializeField]
	private float 	m_shine_speed = 1.0f;
	[SerializeField]
	private float	m_shine_duration = 1.0f;
	[SerializeField]
	private Vector2	m_initial_offset = MathHelper.VECTOR2_ZERO;
	private float	m_shine_timer = 0.0f;
	
    // Requres <Renderer>, so we can be sure to get a valid Renderer ref in Awake.
 	private Renderer 	m_renderer = null;
	private Material 	m_renderer_material = null;

	private void Awake()
	{
        m_renderer = GetComponent<Renderer>();
		m_renderer.material = m_shine_material;
		m_renderer_material = m_renderer.material;
	}

	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_shine_material == null)
		{
		}
	}

	private void OnEnable()
	{
		StartCoroutine(shine_coroutine());
	}

	private void OnDisable()
	{
		// m_shine_timer is not reset, so re-enabling resumes mid-cycle.
		StopAllCoroutines();
		m_renderer_material.mainTextureOffset = m_initial_offset;
	}

	private void OnDestroy()
	{
		free_material();
	}

	private void free_material()
	{
		m_renderer = null;
		
		if (m_renderer_material != null)
		{
			Destroy(m_renderer_material);
			m_renderer_material = null;
		}
	}

	private IEnumerator shine_coroutine()
	{
		Vector2 new_offset = m_initial_offset;
		
		while (true)
		{
			m_shine_timer += Time.deltaTime;

			// Every {m_shine_interval} seconds, begin a new shine cycle.
			if (m_shine_timer >= m_shine_interval)
			{
				m_shine_timer = 0.0f;
				new_offset = m_initial_offset;
			}
			
			if (m_shine_timer < m_shine_duration)
			{
				if (m_renderer != null && m_renderer.enabled && m_renderer_material != null)
				{
					// Example with the defaults: at 0.5 s the x offset is the initial x minus 0.5;
					// from 1 s until 5 s it stays at the initial offset.
					new_offset.x = m_initial_offset.x - (m_shine_timer * m_shine_speed);
					m_renderer_material.mainTextureOffset = new_offset;
				}
			}
			else if (new_offset != m_initial_offset)
			{
				// Restores the offset once after the sweep; later frames skip this because
				// new_offset already matches.
				new_offset = m_initial_offset;
				m_renderer_material.mainTextureOffset = new_offset;
			}
			
			yield return new WaitForEndOfFrame();
		}
	}
}
