/*
 * On activation, plays the configured light type, but only when Platforms.IsJackpot is true.
 */
using UnityEngine;

public class ActivatorJackpotLights : Activator
{
	[SerializeField]private SlotMachineLightsType m_light_type;

	protected override void activate()
	{
		if (Platforms.IsJackpot)
		{
			MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(m_light_type);
		}
	}
}
