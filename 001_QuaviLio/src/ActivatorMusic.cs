/*
 * Starts the music data through the Sound singleton on activation and stops it on deactivation,
 * skipping both when the data is not valid. When m_is_singular is set, all instances share a
 * static reference count per track. Overlapping activators for the same track then start it once
 * and stop it only when the last one deactivates.
 */
using UnityEngine;
using System.Collections.Generic;

// Plays music when an Activator is activated.
public class ActivatorMusic : Activator
{
	[SerializeField][HideInInspector]private Sound.SerializableMusicData m_music_data;
	[SerializeField]private bool m_is_singular;// Only increment/decrement music play counter if needed

	/// <summary>
	/// Static, so shared by every ActivatorMusic instance, and keyed by the track.
	/// </summary>
	private static Dictionary<Sound.SoundFX, int> s_singular_music_ref_counts = new Dictionary<Sound.SoundFX, int>();

	protected override void validity_checks()
	{
		if (!m_music_data.IsValid)
		{

		}
	}

	protected override void activate()
	{
		// check that we're not supposed to be silent
		if (!m_music_data.IsValid)
		{
			return;
		}

		if (m_is_singular)
		{
			int music_ref_count;
			s_singular_music_ref_counts.TryGetValue(m_music_data.Music, out music_ref_count);
			// For example, the first activation finds no entry (0), stores 1 and plays; a second
			// sees 1, stores 2 and returns without playing again.
			if (music_ref_count < 1)
			{
				s_singular_music_ref_counts[m_music_data.Music] = 1;
			}
			else
			{
				s_singular_music_ref_counts[m_music_data.Music] = music_ref_count + 1;
				return;
			}
		}

		MonoBehaviourSingleton<Sound>.Instance.play_music(m_music_data);
	}

	protected override void deactivate()
	{
		// check that we're not supposed to be silent
		if (!m_music_data.IsValid)
		{
			return;
		}

		if (m_is_singular)
		{
			int music_ref_count;
			if (!s_singular_music_ref_counts.TryGetValue(m_music_data.Music, out music_ref_count))
			{
				return;
			}

			// A count below one is reset to 0 without stopping. From 2, deactivation stores 1 and
			// returns; from 1 it stores 0 and falls through to stop the music.
			if (music_ref_count < 1)
			{
				s_singular_music_ref_counts[m_music_data.Music] = 0;
				return;
			}

			int new_music_ref_count = music_ref_count - 1;
			s_singular_music_ref_counts[m_music_data.Music] = new_music_ref_count;
			if (new_music_ref_count > 0)
			{
				return;
			}
		}

		// Only deactivation checks that the Sound singleton exists before using it.
		if (MonoBehaviourSingleton<Sound>.Instance != null)
		{
			MonoBehaviourSingleton<Sound>.Instance.stop_music(m_music_data);
		}
	}
}
