using UnityEngine;


/// <summary>
/// An activator for a particle effect
/// </summary>
public class ActivatorVisualEffect : Activator
{
	[SerializeField] private ParticleSystem m_visual_effect;
	
	/// <summary>
	/// Check for valid fields
	/// </summary>
	protected override void validity_checks()
	{
	}

	/// <summary>
	/// Activates visual effect
	/// </summary>
	protected override void activate()
	{
		// A missing effect is tolerated, and activate and deactivate then do nothing.
		if( m_visual_effect != null )
		{
			// Turning the object on lets a particle system that plays on enable start again.
			m_visual_effect.gameObject.SetActive( true );
		}
	}

	/// <summary>
	/// Deactivate visual effect
	/// </summary>
	protected override void deactivate()
	{
		if( m_visual_effect != null )
		{
			m_visual_effect.gameObject.SetActive( false );
		}
	}
}
