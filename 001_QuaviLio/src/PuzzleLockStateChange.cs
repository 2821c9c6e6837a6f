/*
 * Tints a puzzle object while this component is enabled. Enabling applies the lock color to the
 * main renderer and each extra part and deactivates their child particle systems; disabling
 * applies the unlock color and reactivates them. Each renderer's material is cached on first use
 * and destroyed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleLockStateChange : MonoBehaviour
{
	// Editor Inspector Properties
	[SerializeField]
	private Renderer m_mesh_render;

	[SerializeField]
	private Renderer[] m_multiple_part_mesh_render;

	[SerializeField]
	private Color m_unlock_shader_color = new Color32(127,127,127,255);

	[SerializeField]
	private Color m_lock_shader_color = new Color32(45,45,45,255);

	/// <summary>
	/// Renderer.material returns an instance material, so each one cached here is destroyed in
	/// OnDestroy whatever color it was left with.
	/// </summary>
	private Dictionary<Renderer, Material> m_material_mapping = new Dictionary<Renderer, Material>();

	private void OnEnable()
	{
		apply_material_color(m_mesh_render, m_lock_shader_color);
		toggle_particle_systems(m_mesh_render, false);

		// Both helpers skip null renderers, so empty slots in the parts array are ignored.
		foreach( Renderer mesh_render in m_multiple_part_mesh_render )
		{
			apply_material_color(mesh_render, m_lock_shader_color);
			toggle_particle_systems(mesh_render, false);
		}
	}

	private void OnDisable()
	{
		apply_material_color(m_mesh_render, m_unlock_shader_color);
		toggle_particle_systems(m_mesh_render, true);

		foreach (Renderer mesh_render in m_multiple_part_mesh_render)
		{
			apply_material_color(mesh_render, m_unlock_shader_color);
			toggle_particle_systems(mesh_render, true);
		}
	}

	private void OnDestroy()
	{
		foreach( KeyValuePair<Renderer, Material> pair in m_material_mapping )
		{
			Destroy( pair.Value );
		}
	}


	/// <summary>
	/// Applies the color of the material for the object.
	/// Stores a copy of the material so when this gets destroyed,
	/// we can clean up the memory no matter what state(locked/unlocked) the puzzle was left in.
	/// </summary>
	private void apply_material_color(Renderer the_object, Color to_this_color)
	{
		if( null != the_object )
		{
			Material mat = null;
			if (false == m_material_mapping.TryGetValue( the_object, out mat))
			{
				mat = the_object.material;
			}
			mat.color = to_this_color;

			m_material_mapping[the_object] = mat;
		}
	}

	private void toggle_particle_systems(Renderer the_object, bool active_particles)
	{
		if( null != the_object )
		{
			// Passing true includes inactive children, so particles deactivated by OnEnable are
			// found again by OnDisable.
			ParticleSystem[] particle_children = the_object.GetComponentsInChildren<ParticleSystem>(true);
			foreach( ParticleSystem particles in particle_children )
			{
				particles.gameObject.SetActive( active_particles );
			}
		}
	}
}
