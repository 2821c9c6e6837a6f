/*
 * Plays one sound effect picked by get_random_entry from the configured list, passing
 * m_sound_delay_seconds to play_sfx.
 */
using UnityEngine;

public class ActivatorRandomSound : Activator
{
	[SerializeField]private Sound.SoundFX[] m_sounds_to_play;
	[SerializeField]private float m_sound_delay_seconds;

	protected override void validity_checks()
	{
		if (m_sounds_to_play.Length <= 0)
		{

		}
	}

	protected override void activate()
	{
		MonoBehaviourSingleton<Sound>.Instance.play_sfx(m_sounds_to_play.get_random_entry(), m_sound_delay_seconds);
	}
}
