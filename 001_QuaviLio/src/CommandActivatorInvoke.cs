using UnityEngine;

/// <summary>
/// Provides an activator which invokes methods on scripts
/// </summary>
public class CommandActivatorInvoke : CommandActivator
{
	// defines properties of an invokable method
	[System.Serializable]
	private class CAInvokeDesc
	{
		public MonoBehaviour m_invoke_script;
		public string m_command = string.Empty;
		public string m_invoke_method = string.Empty;
	};

	[SerializeField] private CAInvokeDesc[] m_commands;

	/// <summary>
	/// Attempts to activate a command which will invoke a method on a script
	/// </summary>
	protected override void activate( string command )
	{

		for ( int i = 0; i < m_commands.Length; i++ )
		{
			if ( m_commands[ i ].m_command == command )
			{
				// The method is looked up by name at call time, so renaming the method silently
				// stops it from being invoked.
				m_commands[ i ].m_invoke_script.Invoke( m_commands[ i ].m_invoke_method, 0f );
			}
		}
	}

}
