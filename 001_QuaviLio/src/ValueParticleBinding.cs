/*
 * Starts or stops a group of particle systems according to the bool passed to trigger_binding.
 * Awake collects them from the object of the ParticleSystem exposed by a UIParticleHandler on this
 * object, or waits for that handler's creation event if it has none yet; with no handler it takes
 * the systems on this object. When m_force_enable_disable is set, each system's object is also
 * activated or deactivated.
 */
using UnityEngine;


public class ValueParticleBinding : ValueBoolBinding
{

	ParticleSystem[]			m_particle_systems			= null;
	UIParticleHandler			m_particle_handler			= null;

	[SerializeField]
	bool m_force_enable_disable = false;


	//==========================================================================
	#region UnityOverrides
	//==========================================================================

	public override void Awake ()
	{
		m_particle_handler = GetComponent<UIParticleHandler>();
		if ( m_particle_handler != null )
		{
			if (m_particle_handler.ParticleSystem != null)
				m_particle_systems = m_particle_handler.ParticleSystem.gameObject.GetComponents<ParticleSystem>();
			else
				m_particle_handler.on_particle_system_created_event += on_particle_system_created_listener;
		}
		else
		{
			m_particle_systems = GetComponents<ParticleSystem>();
		}

		base.Awake ();
	}

	void on_particle_system_created_listener ( ParticleSystem particle_system )
	{
		if ( particle_system != null )
			m_particle_systems = particle_system.gameObject.GetComponents<ParticleSystem>();
	}

	#endregion  //UnityOverrides

	protected override void trigger_binding ( GameObject game_object, bool new_value )
	{
		// Null only while a handler exists whose system has not been created yet, so the warning
		// is limited to that case.
		if ( m_particle_systems == null )
		{
			if ( m_particle_handler != null )
				UnityEngine.Debug.LogWarning ( "m_particle_systems is null", this );
			return;
		}

		for ( int index = 0; index < m_particle_systems.Length; index++ )
		{
			if ( new_value == true )
			{
				// Activation comes before Play, and deactivation after Stop.
				if (m_force_enable_disable == true)
					m_particle_systems[index].gameObject.SetActive(true);

				m_particle_systems[index].Play();
			}
			else
			{
				m_particle_systems[index].Stop();

				if (m_force_enable_disable == true)
					m_particle_systems[index].gameObject.SetActive(false);

			}
		}	// end for()
	}	// end trigger_binding()

}	// end ValueParticleBinding
