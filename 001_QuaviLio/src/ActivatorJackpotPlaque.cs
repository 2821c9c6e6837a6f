/*
 * On activation, asks the JackpotPlaque singleton to show the configured index.
 */
using UnityEngine;

public class ActivatorJackpotPlaque : Activator
{
	[SerializeField]private int m_index;

	protected override void activate()
	{
		MonoBehaviourSingleton<JackpotPlaque>.Instance.show(m_index);
	}
}
