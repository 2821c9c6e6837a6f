/*
 * On activation, calls activate on the JackpotEffect singleton.
 */
using UnityEngine;

public class ActivatorJackpotEffect : Activator
{
	protected override void activate()
	{
		MonoBehaviourSingleton<JackpotEffect>.Instance.activate();
	}
}
