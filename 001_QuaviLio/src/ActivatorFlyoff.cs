/*
 * On activation, shows the configured flyoff through the FlyoffManager singleton with its
 * choreography options; returns early when no resource is assigned.
 */
using UnityEngine;

public class ActivatorFlyoff : Activator
{
	[SerializeField]private ResourceID m_flyoff;
	[SerializeField]private Choreography.Options m_choreography_options = new Choreography.Options();

	protected override void activate()
	{
		if (m_flyoff == null)
		{
			return;
		}
		
		MonoBehaviourSingleton<FlyoffManager>.Instance.show_flyoff(m_flyoff, m_choreography_options);
	}
}
