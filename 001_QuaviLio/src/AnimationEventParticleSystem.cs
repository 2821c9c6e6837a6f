using UnityEngine;

/// <summary>
/// Super simple class designed to be used in Animations to enable a particle system.
/// </summary>
public class AnimationEventParticleSystem : MonoBehaviour 
{
	[SerializeField] private ParticleSystem m_particle_system;
	
	private void Awake()
	{

	}

	/// <summary>
	/// Converts a particle system gameobject to active
	/// and plays it.
	/// </summary>
	public void play_particle_system()
	{
		// The object is activated before Play so that a particle system which starts inactive can
		// run.
		m_particle_system.gameObject.SetActive( true );
		m_particle_system.Play();
	}
}
