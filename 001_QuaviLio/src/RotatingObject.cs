/*
 * Shows a single 3D display object as a child and spins this transform about
 * MathHelper.VECTOR3_UP. The three create_display_object overloads get a GameObject from a
 * collectable ID, a ResourceID or a prefab and pass it to setup_display_object. That method
 * replaces any previous child, parents and positions the new one, and applies its
 * DisplayTransformModifiers for m_transform_type. It then strips the object down to its visual
 * parts.
 */
using UnityEngine;
using System;

// Handles final instantiation of collectable prefabs on popups.
public class RotatingObject : MonoBehaviour
{
	[SerializeField]private DisplayTransformType m_transform_type = DisplayTransformType.Inactive;

	private GameObject m_child_3d_object = null;
	private Transform m_cached_transform = null;
	/// <summary>
	/// Fetches the transform once and reuses it.
	/// </summary>
	public Transform CachedTransform
	{
		get
		{
			if (m_cached_transform == null)
			{
				m_cached_transform = this.transform;
			}
			return m_cached_transform;
		}
	}

	private const float ROTATION_DEGREES_PER_SECOND = 20f;

	private void FixedUpdate()
	{
		// At 20 degrees per second a full turn takes 18 seconds; inside FixedUpdate,
		// Time.deltaTime is the fixed step.
		CachedTransform.Rotate(MathHelper.VECTOR3_UP, ROTATION_DEGREES_PER_SECOND * Time.deltaTime);
	}
	
	public void create_display_object(ItemCollectableID item_collectable_id)
	{
		// Puzzle IDs go through PuzzleManager, and every other system ID goes through
		// ItemCollector.
		if (item_collectable_id.SystemID == "Puzzle")
		{
			// Puzzle pieces are not unique so the instance would break things if it were directly referenced. Instantiate a copy.
			GameObject puzzle_piece = MonoBehaviourSingleton<PuzzleManager>.Instance.create_item(item_collectable_id.GroupID, item_collectable_id.ItemID, true).gameObject;
			// Only the copy is shown; the piece's prefab is not passed on.
			setup_display_object(GameObject.Instantiate(puzzle_piece));
		}
		else
		{
			// The item from ItemCollector stays as it is; only its instantiated copy becomes the
			// displayed child.
			GameObject game_object = Singleton<ItemCollector>.Instance.create_item(item_collectable_id, true).gameObject;
			GameObject copy = GameObject.Instantiate(game_object);
			setup_display_object(copy, null, game_object);
		}
	}

	public void create_display_object(ResourceID resource_id)
	{
		setup_display_object(MonoBehaviourSingleton<ResourceManager>.Instance.create(resource_id), resource_id);
	}
	
	public void create_display_object(GameObject prefab)
	{
		// A null prefab returns before setup, so the current child is kept.
		if (prefab == null)
		{
			return;
		}
		GameObject game_object = GameObject.Instantiate(prefab);
		setup_display_object(game_object, null, prefab);
	}
	
	private void setup_display_object(GameObject game_object, ResourceID resource_id = null, GameObject prefab = null)
	{
		// The previous child is destroyed even when the new object is null, so a null input clears
		// the display.
		if (m_child_3d_object != null)
		{
			GameObject.Destroy(m_child_3d_object);
		}
		
		m_child_3d_object = game_object;
		
		if (game_object == null)
		{
			return;
		}
		
		UnityHelper.set_parent_preserve_scale(m_child_3d_object.transform, CachedTransform);
		// Moved onto this object's world position after parenting.
		m_child_3d_object.transform.position = CachedTransform.position;
		
		DisplayTransformModifiers transform_modifiers = m_child_3d_object.GetComponent<DisplayTransformModifiers>();
		if (transform_modifiers != null)
		{
			// Applied before the strip below, which keeps DisplayTransformModifiers only when
			// running in the editor.
			transform_modifiers.apply_transform_modifiers(m_transform_type);
		}

		Type[] components_to_skip_destroy = Application.isEditor ? new Type[] { typeof(DisplayTransformModifiers) } : null;
		UnityHelper.destroy_non_visual_components_recursive(m_child_3d_object, components_to_skip_destroy);
		
		// Only direct children are checked: those with a MeshRenderer move to layer 9 and the rest
		// are destroyed. Destroy is deferred until after the current update, so removing children
		// here does not disturb the loop.
		foreach (Transform obj in m_child_3d_object.transform)
		{
			if (obj.GetComponent<MeshRenderer>() != null)
			{
				NGUITools.SetLayer(obj.gameObject, 9);
			}
			else
			{
				GameObject.Destroy(obj.gameObject);
			}
		}
		
		m_child_3d_object.tag = "Untagged";
		
		// Force the layer in case the collectable doesn't have it set
		m_child_3d_object.layer = this.gameObject.layer;
	}
}
