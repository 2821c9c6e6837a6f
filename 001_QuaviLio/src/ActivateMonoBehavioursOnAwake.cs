/*
 * Turns on each component in the serialized list once, when this object wakes.
 */
using UnityEngine;

public class ActivateMonoBehavioursOnAwake : MonoBehaviour
{
	[SerializeField] private MonoBehaviour[] m_monobehaviours = null;

	private void Awake ()
	{
		for (int i = 0; i < m_monobehaviours.Length; ++i)
		{
			m_monobehaviours [i].enabled = true;
		}
	}
}
