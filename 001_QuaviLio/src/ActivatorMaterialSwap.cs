/*
 * Assigns the configured material to the target renderer when activated.
 */
using UnityEngine;

public class ActivatorMaterialSwap : Activator
{
	[SerializeField]private Material m_new_material;
	[SerializeField]private Renderer m_target_renderer;

	protected override void validity_checks()
	{
		if (m_new_material == null)
		{

		}

		if (m_target_renderer == null)
		{

		}
	}

	protected override void activate()
	{
		// Setting sharedMaterial assigns the asset itself, with no per-renderer copy.
		m_target_renderer.sharedMaterial = m_new_material;
	}
}
