/*
 * Animates a popup in and out by changing its local scale and position every frame in coroutines.
 * animate_in starts at m_start_position at m_minimum_scale and grows toward the scale captured by
 * init while moving toward the local origin. animate_out starts at m_end_position at full scale,
 * shrinks while moving toward m_start_position, and then destroys the GameObject. Both share
 * m_animation_coroutine_active, so a request made while an animation runs does not animate:
 * animate_in snaps to the original size and animate_out destroys at once. Call init before
 * animating so the original scale is captured.
 */
using UnityEngine;
using System.Collections;

public class TransitionAnimation : MonoBehaviour
{
	[SerializeField]private Vector3 m_start_position = MathHelper.VECTOR3_ZERO;
	[SerializeField]private Vector3 m_end_position = MathHelper.VECTOR3_ZERO;
	[SerializeField]private Vector3 m_minimum_scale = new Vector3(0.01f, 0.01f, 0.01f);
	[SerializeField]private float m_time_modifer = 0.15f;

	private bool m_animation_coroutine_active = false;
	private Vector3 m_original_scale = MathHelper.VECTOR3_ONE;
	private Vector3 m_original_position = MathHelper.VECTOR3_ZERO;

	public void init()
	{
		m_original_scale = transform.localScale;
		// The resting position is always the local origin, wherever the transform currently is.
		m_original_position = MathHelper.VECTOR3_ZERO;
	}

	public void set_start_position(Vector3 position)
	{
		m_start_position = position;
	}

	public void set_end_position(Vector3 position)
	{
		m_end_position = position;
	}

	// is the popup actively animating
	public bool is_popup_animating()
	{
		return m_animation_coroutine_active;
	}
	
	// animate the popup in
	public void animate_in()
	{
		StartCoroutine(animate_in_coroutine(m_start_position));
	}
	
	private IEnumerator animate_in_coroutine(Vector3 start_position)
	{
		if (m_animation_coroutine_active == false)
		{
			m_animation_coroutine_active = true;

			transform.localPosition = start_position;
			transform.localScale = m_minimum_scale;

			// Offset from the start position to the origin in x and y; z is left alone.
			Vector3 distance_to_center = new Vector3(-transform.localPosition.x, -transform.localPosition.y, 0.0f);

			// Guards the division below; a zero modifier skips the animation and snaps straight to
			// the final size.
			if (MathHelper.is_zero(m_time_modifer))
			{
				m_animation_coroutine_active = false;
				restore_original_size();
				yield break;
			}

			while (m_animation_coroutine_active == true)
			{
				yield return new WaitForEndOfFrame();

				if (m_animation_coroutine_active == false)
				{
					m_animation_coroutine_active = false;
					restore_original_size();
					yield break;
				}

				// Each frame, scale and position advance by deltaTime / m_time_modifer of their
				// full travel, so the animation lasts about m_time_modifer seconds. For example,
				// 0.15 at 60 fps gives about 0.11 per frame, or roughly nine frames.
				float time_delta_ratio = Time.deltaTime / m_time_modifer;

				transform.localScale += m_original_scale * time_delta_ratio;
				transform.localPosition += distance_to_center * time_delta_ratio;

				// Stops as soon as any axis reaches its original value; restore_original_size then
				// snaps to the exact scale and the origin, removing any overshoot.
				if (transform.localScale.x >= m_original_scale.x
					|| transform.localScale.y >= m_original_scale.y
					|| transform.localScale.z >= m_original_scale.z)
				{
					m_animation_coroutine_active = false;
				}
			}
		}
		
		restore_original_size();
	}
	
	// animate the popup out
	public void animate_out()
	{
		StartCoroutine(animate_out_coroutine(m_start_position, m_end_position));
	}
	
	private IEnumerator animate_out_coroutine(Vector3 start_position, Vector3 end_position)
	{
		if (m_animation_coroutine_active == false)
		{
			transform.localPosition = end_position;
			transform.localScale = m_original_scale;

			// Movement runs from the end position toward start_position in x and y only.
			Vector3 distance_to_center = start_position - transform.localPosition;
			distance_to_center.z = 0.0f;

			m_animation_coroutine_active = true;

			// A zero modifier destroys the object at once rather than divide by it.
			if (MathHelper.is_zero(m_time_modifer))
			{
				GameObject.Destroy(gameObject);
				yield break;
			}

			while (m_animation_coroutine_active == true)
			{
				float time_delta_ratio = Time.deltaTime / m_time_modifer;
				
				transform.localScale -= m_original_scale * time_delta_ratio;
				transform.localPosition += distance_to_center * time_delta_ratio;
				
				// Ends when any axis shrinks to its minimum; the whole GameObject is then
				// destroyed, so animate_out cannot be reversed.
				if (transform.localScale.x <= m_minimum_scale.x
					|| transform.localScale.y <= m_minimum_scale.y
					|| transform.localScale.z <= m_minimum_scale.z)
				{
					m_animation_coroutine_active = false;
				}
				
				yield return new WaitForEndOfFrame();
			}
		}
		
		GameObject.Destroy(gameObject);
	}
	
	// restore the original GameObject's size
	public void restore_original_size()
	{
		transform.localScale = m_original_scale;
		transform.localPosition = m_original_position;
	}
}
