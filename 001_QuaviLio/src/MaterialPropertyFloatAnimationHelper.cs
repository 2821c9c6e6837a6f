/*
 * At play start, gives each renderer under this object, inactive ones included, its own copy of
 * its material. Each LateUpdate then writes m_value into the float property named by
 * m_property_name on those copies, so animating m_value drives the shader without editing shared
 * assets. In edit mode both methods return at once.
 */
using System.Collections.Generic;
using UnityEngine;

/**
* Helper class to pipe update values to a given material/shader properties.
*/
[ExecuteInEditMode]
public class MaterialPropertyFloatAnimationHelper : MonoBehaviour
{
	[SerializeField]
	private string m_property_name;
	[SerializeField]
	private float m_value;
	private List<Material> m_materials = new List<Material>();

	/// <summary>
	/// if the renderer has an instanced material (in the editor or runtime)
	/// use that material instead
	/// </summary>
	[SerializeField]
	private bool m_use_instance_material;

	public string PropertyName { get { return m_property_name; } }

	private void LateUpdate()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		bool would_have_to_remove_materials = false;
		for (int i = 0; i < m_materials.Count; i++)
		{
			if (m_materials[i] == null)
			{
				would_have_to_remove_materials = true;
			}
			else
			{
				m_materials[i].SetFloat(PropertyName, m_value);
			}
		}

		// Destroyed materials are pruned after the loop rather than during it, so indices stay
		// valid while iterating.
		if (would_have_to_remove_materials)
		{
			m_materials.RemoveAll(x => x == null);
		}
	}

	private void Awake()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			Material new_material;

			// A renderer with no shared material also takes the instance-material path.
			if (m_use_instance_material || renderers[i].sharedMaterial == null)
			{
				new_material = new Material(renderers[i].material);
				renderers[i].material = new_material;
			}
			else
			{
				new_material = new Material(renderers[i].sharedMaterial);
				renderers[i].sharedMaterial = new_material;
			}
			m_materials.Add(new_material);
		}
	}
}
