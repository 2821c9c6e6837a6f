using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Component intended for attaching to the field/holder of the Scratch Off
public class ScratchOffField : MonoBehaviour, INamedValueProvider
{
	[SerializeField] string m_field_identifier = string.Empty;
	[SerializeField] Animation m_field_animation;
	[SerializeField] FieldAnimationData[] m_field_animation_data;
	[SerializeField] bool m_respawn_on_shuffle;
	[SerializeField] float m_shuffle_event_min_time_between_shakes = 0.2f;
	[SerializeField] float m_shuffle_event_max_time_between_shakes = 0.75f;
	[SerializeField] float m_shuffle_event_max_delay_before_respawn = 0.5f;
	[SerializeField] UITweener m_show_score_tween;
	[SerializeField] UITweener m_hide_score_tween;
	[SerializeField] float m_miss_reveal_event_max_delay = 0.5f;
	[SerializeField] bool m_miss_reveal_destroys_object;
	[SerializeField] MeshFilter m_display_object_mesh;
	[SerializeField] int m_multiplier_value = 2;

	NamedValueInt m_visual_field_value;
	NamedValue<ComparableColor> m_score_color_value;

	FieldAnimationData m_score_collection_anim_data;

	string m_idle_clip_name = "ScratchOffIdle";

	[System.Serializable]
	class FieldAnimationData
	{
		public ScratchOffFieldAnimationType AnimationType;
		public AnimationClip Clip;
		public Sound.SerializableSoundData[] SoundData;
		public float SpeedMultiplier = 1f;
	}

	public int FieldValue {get; private set;}
	public bool IsRevealed { get; private set;}
	public bool HasFieldObject { get; private set;}
	public bool IsValueShown { get; private set;}

	public AnimationClip ScoreCollectionAnimation 
	{
		get
		{
			if (m_score_collection_anim_data == null)
			{
				// The lookup is cached after the first time it finds an entry. If no
				// FieldObjectCollect entry exists, the lookup runs again on every access.
				m_score_collection_anim_data = m_field_animation_data.FirstOrDefault(x => x.AnimationType == ScratchOffFieldAnimationType.FieldObjectCollect);
				if (m_score_collection_anim_data == null)
				{
					return null;
				}
			}
			return m_score_collection_anim_data.Clip;
		} 
		
		set
		{
			if (m_score_collection_anim_data == null)
			{
				m_score_collection_anim_data = m_field_animation_data.FirstOrDefault(x => x.AnimationType == ScratchOffFieldAnimationType.FieldObjectCollect);
				if (m_score_collection_anim_data == null)
				{
					// Without a FieldObjectCollect entry the assigned clip is discarded.
					return;
				}
			}
			m_score_collection_anim_data.Clip = value;
		}
	}

	public Mesh DisplayObjectMesh
	{
		get
		{
			if (m_display_object_mesh == null)
			{
				return null;
			}
			// Reading MeshFilter.mesh gives an instance of the mesh for this filter, so changes to
			// it do not affect the shared asset.
			return m_display_object_mesh.mesh;
		}

		set
		{
			if (m_display_object_mesh == null)
			{
				return;
			}
			m_display_object_mesh.mesh = value;
		}
	}

	public void register_named_values()
	{
		// The name includes m_field_identifier, so each field needs its own identifier or two
		// fields would share the same named value.
		m_visual_field_value = NamedValueRegistry.Root.set_int(string.Format("ScratchOff.Field_{0}.FieldValue", m_field_identifier), 0);
		m_score_color_value = NamedValueRegistry.Root.set_named_value<ComparableColor>(string.Format("ScratchOff.Field_{0}.ScoreColorValue", m_field_identifier));
	}

	void Awake()
	{
		register_named_values();

		FieldAnimationData animation_data = m_field_animation_data.FirstOrDefault(x => x.AnimationType == ScratchOffFieldAnimationType.FieldObjectIdle);
		if (animation_data != null)
		{
			// Idle detection in play_animation relies on this name; without an idle entry it falls
			// back to "ScratchOffIdle".
			m_idle_clip_name = animation_data.Clip.name;
		}
	}

	// Set field value. Multiplier will be applied if the multiplier_active input variable is true
	public void set_field_value(int field_value, bool multiplier_active)
	{
		// The gameplay value includes the multiplier while the visual value is set without it. For
		// example, a value of 5 with a multiplier of 2 gives a FieldValue of 10 while the display
		// shows 5, until activate_multiplier updates the display.
		FieldValue = multiplier_active ? field_value * m_multiplier_value : field_value;
		m_visual_field_value.set_value(field_value);
	}

	// Scratch off a field on a miss, and play the field reveal animation, but do not show the display (value or object)
	public void scratch_and_show_points_from_miss()
	{
		// Mark that field has been revealed, so that it can no longer be clicked
		IsRevealed = true;

		// Adds a delay to the animation for each field so that every field doesn't show its respective animation immediately
		float delay = UnityEngine.Random.Range(0, m_miss_reveal_event_max_delay);
		// IsRevealed is set straight away, but IsValueShown only becomes true after the random
		// delay.
		GameHelper.wait_to_call(this, () =>
		{
			play_animation(ScratchOffFieldAnimationType.FieldRevealMiss);
			IsValueShown = true;

			// Some animation designs have the field disappearing on a miss
			if (m_miss_reveal_destroys_object)
			{
				HasFieldObject = false;
			}
		}, delay);
	}

	// Click on a field, and play the field reveal animation + trigger other effects, and show the display (value or object)
	public float scratch_and_show_points_from_click()
	{
		// Mark that field has been revealed, so that it can no longer be clicked
		IsRevealed = true;
		// Clearing HasFieldObject before playing the animation makes play_animation schedule the
		// idle animation after the reveal.
		HasFieldObject = false;

		float clip_length = play_animation(ScratchOffFieldAnimationType.FieldReveal);
		// The value counts as shown only once the reveal clip has finished.
		GameHelper.wait_to_call(this, () =>
		{
			IsValueShown = true;
		}, clip_length);

		return clip_length;
	}

	public void reset()
	{
		IsRevealed = false;
		IsValueShown = false;
		HasFieldObject = true;
		// The color comes from ScratchOffManager, so that singleton must already exist when a
		// field is reset.
		m_visual_field_value.set_value(0);
		m_score_color_value.set_value(MonoBehaviourSingleton<ScratchOffManager>.Instance.ScoreColorNormal);
	}

	public void spawn_field_object()
	{
		// If not revealed and does not respawn on shuffle, show the Field object
		if (!HasFieldObject && !m_respawn_on_shuffle)
		{
			HasFieldObject = true;
			play_animation(ScratchOffFieldAnimationType.FieldSpawnObject);
		}
	}

	public void start_shuffle(float shuffle_time)
	{
		StartCoroutine(shuffle_animations(shuffle_time));
	}

	IEnumerator shuffle_animations(float shuffle_time)
	{
		float clip_length = 0f;
		float delay = 0;

		// Hide current field object
		clip_length = play_animation(ScratchOffFieldAnimationType.FieldHide);
		yield return new WaitForSeconds(clip_length);

		// Respawn field object if the field object can respawn on shuffle
		if (m_respawn_on_shuffle)
		{
			// Adds a delay so the fields don't respawn exactly in sync
			delay = UnityEngine.Random.Range(0, m_shuffle_event_max_delay_before_respawn);
			yield return new WaitForSeconds(delay);

			// Spawn and wait for the clip length of this animation
			clip_length = play_animation(ScratchOffFieldAnimationType.FieldSpawnObject);
			yield return new WaitForSeconds(clip_length);
		}

		// Keep playing shuffle animation until shuffle time is reached
		// No need to adjust for timer animation as it is not in this call
		float time = 0f;
		while (time < shuffle_time)
		{
			// Adds a delay so the fields don't shake exactly in sync
			delay = UnityEngine.Random.Range(m_shuffle_event_min_time_between_shakes, m_shuffle_event_max_time_between_shakes);
			// Shake time and clip length both count toward shuffle_time, so the loop can run past
			// it by up to one delay plus one clip.
			time += delay;
			yield return new WaitForSeconds(delay);

			// Shake and wait for the clip length of this animation
			time += play_animation(ScratchOffFieldAnimationType.FieldShudder, false, false);
		}
	}

	// Plays one of the field animations based on a field animation type
	public float play_animation(ScratchOffFieldAnimationType type, bool play_sounds = true, bool override_animation = true)
	{
		// If unable to override current animation, but a non-idle animation is playing, ignore the call and return clip length 0
		if (!override_animation && m_field_animation.isPlaying && !m_field_animation.IsPlaying(m_idle_clip_name))
		{
			return 0;
		}

		FieldAnimationData animation_data = m_field_animation_data.FirstOrDefault(x => x.AnimationType == type);
		if (animation_data == null || animation_data.Clip == null)
		{
			return 0;
		}

		if (animation_data.SpeedMultiplier == 0)
		{
			return 0;
		}

		AnimationClip clip = m_field_animation.GetClip(animation_data.Clip.name);
		if (clip == null)
		{
			return 0;
		}

		float speed_multiplier = Mathf.Abs(animation_data.SpeedMultiplier);
		// The absolute value of the speed is used, so a negative multiplier still plays forward.
		m_field_animation[animation_data.Clip.name].speed = speed_multiplier;
		m_field_animation.Play(animation_data.Clip.name);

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

		float clip_length = clip.length / speed_multiplier;

		// After the animation is completed, if is revealed and there is no object, play idle animation
		if (IsRevealed && !HasFieldObject && type != ScratchOffFieldAnimationType.FieldObjectIdle)
		{
			GameHelper.wait_to_call(this, () =>
			{
				// The idle animation does not override other animations, so any newer non-idle
				// clip keeps playing instead of being cut off.
				play_animation(ScratchOffFieldAnimationType.FieldObjectIdle, true, false);
			}, clip_length, true);
		}
		
		return clip_length;
	}

	// "Upgrades" a field by changing the field value and changing the color of the display
	public void activate_multiplier()
	{
		// Multiplies the value currently displayed. Calling this twice multiplies the display
		// twice, while FieldValue is not changed here.
		m_visual_field_value.set_value(m_visual_field_value.get_value() * m_multiplier_value);
		m_score_color_value.set_value(MonoBehaviourSingleton<ScratchOffManager>.Instance.ScoreColorMultiplied);
	}

	public void show_score_receiver()
	{
		// Tweens on inactive objects are not started.
		if (m_show_score_tween != null && m_show_score_tween.gameObject.activeInHierarchy)
		{
			m_show_score_tween.PlayForward();
		}
	}

	public void hide_score_receiver()
	{
		if (m_hide_score_tween != null && m_hide_score_tween.gameObject.activeInHierarchy)
		{
			m_hide_score_tween.PlayForward();
		}
	}
}
