using UnityEngine;

/// <summary>
/// Very simple class that will play a single SFX
/// </summary>
public class ActivatorSound : Activator
{
	/// <summary>
	/// Seconds to wait before the effect plays; handed to the sound system along with volume and
	/// pitch scale.
	/// </summary>
	[SerializeField] private float m_sound_delay_seconds;
	[SerializeField] private bool m_allow_overlap;
	[SerializeField] private Sound.SoundFX m_sound_to_play = Sound.SoundFX.None;
	[SerializeField] private float m_sound_volume_scale = 1f;
	[SerializeField] private float m_sound_pitch_scale = 1f;

	/// <summary>
	/// Call validity checks
	/// </summary>
	protected override void validity_checks()
	{
		if ( m_sound_to_play == Sound.SoundFX.None )
		{
		}
	}

	/// <summary>
	/// Activate sound
	/// </summary>
	protected override void activate()
	{
		// Overlap flag and pitch scale come from the inspector, so each placed instance can tune
		// them separately.
		MonoBehaviourSingleton<Sound>.Instance.play_sfx( m_sound_to_play, m_sound_delay_seconds, m_sound_volume_scale, false, m_allow_overlap, m_sound_pitch_scale);
	}
}
