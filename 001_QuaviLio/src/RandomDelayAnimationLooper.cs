/*
 * Plays one clip in an endless loop, waiting a random time between m_min_delay and m_max_delay
 * before each play and the clip's length after it.
 */
using System.Collections;
using UnityEngine;

public class RandomDelayAnimationLooper : MonoBehaviour
{
	[SerializeField]
	private Animation m_animation;

	[SerializeField]
	private AnimationClip m_animation_clip;

	[SerializeField]
	private float m_min_delay;

	[SerializeField]
	private float m_max_delay = 5f;

	private IEnumerator animation_loop_coroutine()
	{
		while (true)
		{
			yield return new WaitForSeconds(Random.Range(m_min_delay, m_max_delay));
			m_animation.Play(m_animation_clip.name);
			yield return new WaitForSeconds(m_animation_clip.length);
		}
	}

	private void OnEnable()
	{
		// A negative minimum is raised to zero, and each enable starts a new loop.
		if (m_min_delay < 0f)
		{
			m_min_delay = 0f;
		}
		StartCoroutine(animation_loop_coroutine());
	}
}
