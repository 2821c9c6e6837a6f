/*
 * Applies the level material from Friction to this object's BoxCollider, cached in Awake,
 * assigning it only when the shared material differs.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]

public class FloorFriction : Friction
{
	private BoxCollider m_cached_collider;

	private void Awake()
	{
		m_cached_collider = GetComponent<BoxCollider>();
	}
    
	protected override void set_physic_material(PhysicMaterial physic_material)
    {
        if (m_cached_collider.sharedMaterial != physic_material)
        {
            m_cached_collider.material = physic_material;
        }
    }
}
