/*
 * Plays one chosen sound effect through the shared State sound script, after a set delay, when the
 * object is enabled or disabled, as the trigger selects.
 */
using UnityEngine;

public class ActivationSound : MonoBehaviour {
	
	private enum PlayTrigger
	{
		PlayOnEnable,
		PlayOnDisable,
	};
	[SerializeField] private PlayTrigger m_play_trigger;

	[SerializeField] private float m_sound_delay_seconds;
	/// <summary>
	/// If left unchanged in the Inspector, this stays CannotActivate.
	/// </summary>
	[SerializeField] private Sound.SoundFX m_sound_to_play = Sound.SoundFX.CannotActivate;

	void OnEnable()
	{
		if (m_play_trigger == PlayTrigger.PlayOnEnable)
		{
			State.s_sound_script.play_sfx(m_sound_to_play, m_sound_delay_seconds);
		}
	}

	void OnDisable()
	{
		if (m_play_trigger == PlayTrigger.PlayOnDisable)
		{
			State.s_sound_script.play_sfx(m_sound_to_play, m_sound_delay_seconds);
		}
	}

}
