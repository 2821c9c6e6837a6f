using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Engine helpers of the game: chance rolls, parenting that keeps the scale, textures on renderers,
/// and stripping an object down to what draws it.
/// </summary>
public static class UnityHelper
{
	/// <summary>
	/// Rolls a chance from 0 (never) to 1 (always): true with that probability.
	/// </summary>
	public static bool get_random_chance_from_0_to_1(float chance)
	{
		if (chance <= 0f)
		{
			return false;
		}

		if (chance >= 1f)
		{
			return true;
		}

		return Random.value < chance;
	}

	/// <summary>
	/// Rolls a chance given in percent, from 0 (never) to 100 (always).
	/// </summary>
	public static bool get_random_chance_from_percentage(float percentage)
	{
		return get_random_chance_from_0_to_1(percentage / 100f);
	}

	/// <summary>
	/// Makes child a child of parent and keeps its local scale (the engine's parenting would change it to
	/// keep the size in the world).
	/// </summary>
	public static void set_parent_preserve_scale(Transform child, Transform parent)
	{
		Vector3 local_scale = child.localScale;
		child.parent = parent;
		child.localScale = local_scale;
	}

	/// <summary>
	/// Shows the texture on the object's renderer (as its material's main texture); warns when the
	/// object has no renderer.
	/// </summary>
	public static void set_texture(GameObject game_object, Texture texture)
	{
		Renderer renderer = game_object != null ? game_object.GetComponent<Renderer>() : null;
		if (renderer == null)
		{
			Debug.LogWarning("UnityHelper.set_texture: no Renderer on " + (game_object != null ? game_object.name : "null"), game_object);
			return;
		}

		renderer.material.mainTexture = texture;
	}

	/// <summary>
	/// Destroys every component of the object and its children, active or not, that does not draw it:
	/// all but the transforms, renderers and mesh filters, and but those of a type (or subtype) in
	/// components_to_skip (may be null).
	/// </summary>
	public static void destroy_non_visual_components_recursive(GameObject root, Type[] components_to_skip)
	{
		if (root == null)
		{
			return;
		}

		foreach (Component component in root.GetComponentsInChildren<Component>(true))
		{
			if (component == null || is_visual_component(component) || is_skipped(component, components_to_skip))
			{
				continue;
			}

			Object.Destroy(component);
		}
	}

	/// <summary>
	/// True for the components that place or draw an object.
	/// </summary>
	private static bool is_visual_component(Component component)
	{
		return component is Transform || component is Renderer || component is MeshFilter;
	}

	/// <summary>
	/// True when the component is of one of the given types or a subtype.
	/// </summary>
	private static bool is_skipped(Component component, Type[] components_to_skip)
	{
		if (components_to_skip == null)
		{
			return false;
		}

		foreach (Type type in components_to_skip)
		{
			if (type != null && type.IsInstanceOfType(component))
			{
				return true;
			}
		}

		return false;
	}
}
