/*
 * In Start, sets the render queue of this object's renderer material to the inspector value.
 * Objects without a Renderer or material are left alone.
 */
using UnityEngine;

public class RenderQueueSetter : MonoBehaviour
{
	[SerializeField]
	private int m_my_renderqueue = 2000;

	private void Start()
	{
		if (GetComponent<Renderer>() != null && GetComponent<Renderer>().material != null)
		{
			GetComponent<Renderer>().material.renderQueue = m_my_renderqueue;
		}
	}
}
