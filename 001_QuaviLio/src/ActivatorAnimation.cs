/*
 * Plays the configured clip by name on the referenced Animation component when activated.
 */
using UnityEngine;

public class ActivatorAnimation : Activator
{
	[SerializeField]private AnimationClip m_animation_clip;
	[SerializeField]private Animation m_animation;

	protected override void activate()
	{
		m_animation.Play(m_animation_clip.name);
	}
}
