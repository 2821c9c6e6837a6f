using UnityEngine;
using System.Collections;
using System.Diagnostics;

/// <summary>
/// An activator which uses command string instead of enabling/disabling gameobject
/// The args <Command> <Delay> <Command> <Delay> can be passed in via the OnEnable event, component must be enabled or found via
/// GetComponentsInChildren(include inactive)
/// </summary>
public abstract class CommandActivator : MonoBehaviour
{
	// defines what command to call and what delay it should have before calling the command
	[System.Serializable]
	protected class CommandDelayPair : Utility.Pair<string, float>
	{
		public CommandDelayPair()
		{
			First = string.Empty;
			Second = 0f;
		}
	};

	/// <summary>
	/// Each entry maps a command to a delay. A command may appear more than once.
	/// </summary>
	[SerializeField] protected CommandDelayPair[] m_command_delays;

	/// <summary>
	/// Call the command
	/// </summary>
	public void on_command( string command )
	{
		// A disabled activator drops commands, including ones that arrive through
		// BroadcastMessage.
		if ( enabled == false ) // CommandActivator must be enabled to call commands
		{
			return;
		}

		// check if commands match any command delay pairs from member variable list
		bool activated = false;
		// Every matching pair fires, so duplicate entries activate more than once. A delay above
		// zero runs through a coroutine; zero or less runs at once.
		for ( int i = 0; i < m_command_delays.Length; i++ )
		{
			// layout is command / delay
			if ( m_command_delays[ i ].First == command )
			{
				if ( m_command_delays[ i ].Second > 0.0f )
				{
					StartCoroutine( delayed_activate( command, m_command_delays[ i ].Second ) );
				}
				else
				{
					activate( command );
				}
				activated = true;
			}
		}
		
		// Commands with no pair still reach activate, so each subclass filters them against its
		// own table.
		if ( activated == false ) // if not a delayed command call activate instead
		{
			activate( command );
		}
	}

	/// <summary>
	/// Delayed activation call
	/// </summary>
	private IEnumerator delayed_activate( string command, float delay )
	{
		// WaitForSeconds counts scaled time, so with timeScale at 0 delayed commands wait until
		// play resumes. CommandActivatorStop cancels them.
		yield return new WaitForSeconds( delay );
		activate( command );
	}

	/// <summary>
	/// Validity checking, null checks serialized fields
	/// </summary>
	[Conditional( "UNITY_EDITOR" )]
	protected virtual void validity_checks()
	{
		Utility.serialized_field_null_check( this );
	}

	private void OnEnable()
	{
	}

	/// <summary>
	/// Abstract activation, needs to be implemented by subclasses as does not know
	/// how to execute the command
	/// </summary>
	protected abstract void activate( string command );
}
