/*
 * Switches on the Renderer of an assigned GameObject each time the callback fires; in the editor,
 * Awake logs an error if that object is unassigned or has no Renderer.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine;


public class OverscrollCallbackShowObject : GenericCallback 
{
	[SerializeField] GameObject m_object = null;

	void Awake()
	{
		validity_checks();
	}
	/// <summary>
	/// The Conditional attribute removes calls to this check from builds where UNITY_EDITOR is not
	/// defined.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	void validity_checks()
	{
		if (m_object == null) {
			Debug.LogError("m_object not hooked up!", this);
		} else if (m_object.GetComponent<Renderer>() == null) {
			Debug.LogError("m_object does not have a renderer!", this);
		}
	}

	public override void call()
	{
		if (m_object != null && m_object.GetComponent<Renderer>() != null) {
			m_object.GetComponent<Renderer>().enabled = true;
		}
	}
}
