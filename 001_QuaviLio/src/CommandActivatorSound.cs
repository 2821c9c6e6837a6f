using UnityEngine;

/// <summary>
/// Simple CommandActivator that plays a sound effect
/// </summary>
public class CommandActivatorSound : CommandActivator
{
	// defines the commands which will play sound effects.
	[System.Serializable]
	private class CASoundDesc
	{
		public string m_command = string.Empty;
		public Sound.SoundFX m_sound_effect = Sound.SoundFX.None;
	};

	[SerializeField] private CASoundDesc[] m_commands;

	/// <summary>
	/// Attempts to activate a command by playing a sound effect
	/// </summary>
	protected override void activate( string command )
	{
		for ( int i = 0; i < m_commands.Length; i++ )
		{
			if ( m_commands[ i ].m_command == command )
			{
				// Every matching entry plays its effect, so duplicate commands layer sounds.
				MonoBehaviourSingleton<Sound>.Instance.play_sfx( m_commands[ i ].m_sound_effect );
			}
		}
	}
}
