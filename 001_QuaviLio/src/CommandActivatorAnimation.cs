using UnityEngine;


/// <summary>
/// Provides an activator which calls animations
/// </summary>
public class CommandActivatorAnimation : CommandActivator
{
	[SerializeField] private Animator m_animator_script;

	// defines properties of an activatable animation
	[System.Serializable]
	private class CAAnimDesc
	{
		/// <summary>
		/// Not serialized; it is filled from the name in Awake.
		/// </summary>
		[System.NonSerialized] 		public int m_animation_hash;
		public string m_command = string.Empty;
		public string m_animation_name = string.Empty;
	};

	[SerializeField] private CAAnimDesc[] m_commands;

	/// <summary>
	/// Is called before Start()
	/// </summary>
	private void Awake()
	{		
		// if animator not set in the editor, attempt to grab it from the gameobject
		if ( m_animator_script == null )
		{
			// Falls back to an Animator on the same object when none was set in the inspector.
			m_animator_script = gameObject.GetComponent<Animator>();

			if ( m_animator_script == null )
			{
			}
		}

		// cache the animator hash
		for ( int i=0; i < m_commands.Length; i++ )
		{
			// Hashes are worked out once, so renaming an animation at runtime has no effect.
			m_commands[i].m_animation_hash = Animator.StringToHash( m_commands[i].m_animation_name );
		}
	}

	/// <summary>
	/// Validity checking
	/// </summary>
	protected override void validity_checks()
	{
		
	}

	/// <summary>
	/// Attempts to activate a command which will call an animation trigger
	/// </summary>
	protected override void activate( string command )
	{

		for ( int i=0; i < m_commands.Length; i++ )
		{
			if ( m_commands[i].m_command == command )
			{
				// Every entry whose command matches sets its trigger, and several triggers can be
				// set from one command.
				m_animator_script.SetTrigger( m_commands[i].m_animation_hash );
			}
		}
	}
	
}
