using UnityEngine;

/// <summary>
/// Simple CommandActivator that activates a scroll
/// </summary>
public class CommandActivatorScroll : CommandActivator
{
	// defines the commands which will activate scrolls
	[System.Serializable]
	private class CAScrollDesc
	{
		public ScrollingPanel.SeekMode m_seek_mode;
		public string m_command = string.Empty;
		public string m_scroll_target = string.Empty;
	};

	[SerializeField] private ScrollingPanel m_scroll_panel;
	[SerializeField] private CAScrollDesc[] m_commands;

	/// <summary>
	/// Attempts to activate a command by seeking to a target
	/// </summary>
	protected override void activate( string command )
	{
		for ( int i = 0; i < m_commands.Length; i++ )
		{
			if ( m_commands[ i ].m_command == command )
			{
				// The target is a string that the panel resolves. Every matching entry seeks in
				// order, so the last one decides where the panel ends up.
				m_scroll_panel.seek_to_target( m_commands[ i ].m_scroll_target, m_commands[ i ].m_seek_mode );
			}
		}
	}
}
