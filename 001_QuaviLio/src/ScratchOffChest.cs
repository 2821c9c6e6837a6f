/*
 * Plays chest animations picked by type from a serialized table, forward or reversed, with
 * optional sound effects, and returns the playing time so callers can wait on it. The last play
 * direction is remembered so that show_background and hide_background swap their tween direction
 * after a reversed animation. reset_chest_position snaps the chest to the first frame of its Spawn
 * clip, and on_anim_needs_updated_values forwards to subscribers of its event.
 */
using System;
using System.Linq;
using UnityEngine;

// Component intended for attaching to the chest gameobject
public class ScratchOffChest : MonoBehaviour 
{
	[SerializeField] UITweener m_background_tween;
	[SerializeField] ChestAnimationData[] m_chest_animation_data;
	[SerializeField] Animation m_chest_animation;

	// Specific for MIC
	public event System.Action on_anim_needs_updated_values_event;

	/// <summary>
	/// Set by each play_animation call that reaches Play, and read by the background tween methods.
	/// </summary>
	bool m_animation_reversing;

	[System.Serializable]
	class ChestAnimationData
	{
		public ScratchOffChestAnimationType AnimationType;
		public AnimationClip Clip;
		public Sound.SerializableSoundData[] SoundData;
		public float SpeedMultiplier = 1f;
	}

	// Plays one of the chest animations based on a chest animation type
	public float play_animation(ScratchOffChestAnimationType type, bool reverse = false, bool play_sounds = true)
	{
		ChestAnimationData animation_data = m_chest_animation_data.FirstOrDefault( x => x.AnimationType == type);
		if (animation_data == null)
		{
			return 0;
		}

		// A zero speed would freeze the clip and make the returned duration infinite, so nothing
		// is played.
		if (animation_data.SpeedMultiplier == 0)
		{
			return 0;
		}

		AnimationClip clip = m_chest_animation.GetClip(animation_data.Clip.name);
		if (clip == null)
		{
			return 0;
		}

		float speed_multiplier = Mathf.Abs(animation_data.SpeedMultiplier);
		// Reverse play uses a negative speed and starts at the clip's end, so it runs back to time
		// zero.
		m_chest_animation[animation_data.Clip.name].speed = reverse ? speed_multiplier * -1: speed_multiplier;
		m_chest_animation[animation_data.Clip.name].time = reverse ? m_chest_animation[animation_data.Clip.name].length : 0f;
		m_animation_reversing = reverse;
		m_chest_animation.Play(animation_data.Clip.name);

		// Play SFX if applicable
		if (play_sounds)
		{
			foreach(Sound.SerializableSoundData sound_data in animation_data.SoundData)
			{
				if (sound_data.IsValid)
				{
					MonoBehaviourSingleton<Sound>.Instance.play_sfx(sound_data);
				}
			}
		}

		// Duration in seconds at the absolute speed: a 2 s clip with multiplier -0.5 returns 4 s
		// in either direction.
		return clip.length / speed_multiplier;
	}

	public void reset_chest_position()
	{
		ChestAnimationData animation_data = m_chest_animation_data.FirstOrDefault( x => x.AnimationType == ScratchOffChestAnimationType.Spawn);
		if (animation_data == null)
		{
			return;
		}

		m_chest_animation[animation_data.Clip.name].clip.SampleAnimation(this.gameObject, 0f);
	}

	// Specific for MIC
	public void on_anim_needs_updated_values()
	{
		if (on_anim_needs_updated_values_event != null)
		{
			on_anim_needs_updated_values_event();
		}
	}

	public void show_background()
	{
		if (m_background_tween != null)
		{
			if (!m_animation_reversing)
			{
				m_background_tween.PlayForward();
			}
			else
			{
				m_background_tween.PlayReverse();
			}
		}
	}

	public void hide_background()
	{
		if (m_background_tween != null)
		{
			if (!m_animation_reversing)
			{
				m_background_tween.PlayReverse();
			}
			else
			{
				m_background_tween.PlayForward();
			}
		}
	}
}
