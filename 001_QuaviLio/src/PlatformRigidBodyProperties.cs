/*
 * Applies per-platform mass, drag and angular drag to the Rigidbody on the same object, once, in
 * Awake, and then removes itself.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PlatformRigidBodyProperties : MonoBehaviour
{
	[SerializeField]
	private PlatformFloat m_platform_mass;

	[SerializeField]
	private PlatformFloat m_platform_drag;

	[SerializeField]
	private PlatformFloat m_platform_angular_drag;

	private void Awake()
	{
		GetComponent<Rigidbody>().mass = m_platform_mass.Value;
		GetComponent<Rigidbody>().drag = m_platform_drag.Value;
		GetComponent<Rigidbody>().angularDrag = m_platform_angular_drag.Value;
		// Because the component is removed after this single write, it never overwrites later
		// changes made to the Rigidbody.
		Object.Destroy(this);
	}

	/// <summary>
	/// The Conditional attribute drops calls to this method in builds other than the editor.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_platform_mass == null)
		{
			Debug.LogError("m_platform_mass not hooked up", this);
		}
		if (m_platform_drag == null)
		{
			Debug.LogError("m_platform_drag not hooked up", this);
		}
		if (m_platform_angular_drag == null)
		{
			Debug.LogError("m_platform_angular_drag not hooked up", this);
		}
	}
}
