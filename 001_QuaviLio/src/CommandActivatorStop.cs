using UnityEngine;

/// <summary>
/// Simple CommandActivator that stops coroutines
/// NOTE: should be the last if not only coroutine in the gameobject, this will stop all execution of
/// any coroutine.
/// </summary>
public class CommandActivatorStop : CommandActivator
{
	[SerializeField]
	private string[] m_commands;

	protected override void validity_checks()
	{
	}

	/// <summary>
	/// Attempts to activate a command by stopping all coroutine events
	/// </summary>
	protected override void activate( string command )
	{
		for ( int i = 0; i < m_commands.Length; i++ )
		{
			if ( m_commands[i] == command )
			{
				// Stops coroutines on every CommandActivator on this object, which cancels delayed
				// activations already queued by other activators.
				CommandActivator[] cas = gameObject.GetComponents<CommandActivator>();
				foreach ( var ca in cas )
				{
					ca.StopAllCoroutines();
				}
			}
		}
	}
}
