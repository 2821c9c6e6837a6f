using UnityEngine;

/// <summary>
/// Simple CommandActivator that triggers a BroadcastMessage of the "on_command"
/// function with the chained command on the given gameobject
/// </summary>
public class CommandActivatorChain : CommandActivator
{
	// defines properties of a chainable gameobject
	[System.Serializable]
	private class CAChainDesc
	{
		public GameObject m_chained_gameobject;
		public string m_command = string.Empty;
	};

	[SerializeField] private CAChainDesc[] m_commands;

	/// <summary>
	/// Attempts to activate a command by broadcasting it to the chained gameobject
	/// </summary>
	protected override void activate( string command )
	{
		for ( int i = 0; i < m_commands.Length; i++ )
		{
			if ( m_commands[ i ].m_command == command )
			{
				// BroadcastMessage sends the same command to the target and all of its children,
				// so any CommandActivator below it receives the command.
				m_commands[ i ].m_chained_gameobject.BroadcastMessage( "on_command", command );
			}
		}
	}
}
