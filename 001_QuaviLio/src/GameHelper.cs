using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Helpers that the game's behaviours share: calling an action later through a coroutine, chance rolls,
/// random and checked access to lists, and making, finding, resetting and destroying children and
/// components.
/// </summary>
public static class GameHelper
{
	/// <summary>
	/// One end-of-frame wait that every coroutine can yield, instead of a new one each time.
	/// </summary>
	public static readonly WaitForEndOfFrame WAIT_FOR_END_OF_FRAME = new WaitForEndOfFrame();

	/// <summary>
	/// Calls the action after delay seconds of game time (isRealtime: of real time, which goes on while
	/// the game is paused by a zero time scale), through a coroutine on mono_behaviour: the call is
	/// dropped if that behaviour is disabled or destroyed or stops its coroutines first. With no delay
	/// the action runs on the next frame, never at once.
	/// </summary>
	public static void wait_to_call(MonoBehaviour mono_behaviour, Action action, float delay = 0f, bool isRealtime = false)
	{
		if (mono_behaviour == null || action == null)
		{
			Debug.LogWarning(Utility.get_qualified_function_name(1) + ": wait_to_call needs a behaviour and an action.");
			return;
		}

		mono_behaviour.StartCoroutine(wait_to_call_coroutine(action, delay, isRealtime));
	}

	/// <summary>
	/// Waits the delay (at least one frame), then calls the action.
	/// </summary>
	private static IEnumerator wait_to_call_coroutine(Action action, float delay, bool is_realtime)
	{
		if (delay <= 0f)
		{
			yield return null;
		}
		else if (is_realtime)
		{
			yield return new WaitForSecondsRealtime(delay);
		}
		else
		{
			yield return new WaitForSeconds(delay);
		}

		action();
	}

	/// <summary>
	/// Rolls a chance from 0 (never) to 1 (always): true with that probability. A label, when given,
	/// logs the roll at debug level.
	/// </summary>
	public static bool chance_check(float chance, string label = "")
	{
		float roll = Random.value;
		bool passed = chance >= 1f || (chance > 0f && roll < chance);

		if (!string.IsNullOrEmpty(label))
		{
			DebugManager.log(LogLevel.LogDebug, label + ": chance " + chance + ", rolled " + roll + ", " + (passed ? "passed" : "failed"));
		}

		return passed;
	}

	/// <summary>
	/// True when index points at an entry of the list or array.
	/// </summary>
	public static bool is_index_valid<T>(this IList<T> list, int index)
	{
		return list != null && index >= 0 && index < list.Count;
	}

	/// <summary>
	/// True when both indices point inside the two-dimensional array.
	/// </summary>
	public static bool is_index_valid_multi_dimensional<T>(this T[,] array, int index_0, int index_1)
	{
		return array != null
			&& index_0 >= 0 && index_0 < array.GetLength(0)
			&& index_1 >= 0 && index_1 < array.GetLength(1);
	}

	/// <summary>
	/// The index of an entry picked at random, each equally likely; -1 for an empty or missing list.
	/// </summary>
	public static int get_random_index<T>(this IList<T> list)
	{
		if (list == null || list.Count == 0)
		{
			return -1;
		}

		return Random.Range(0, list.Count);
	}

	/// <summary>
	/// An entry picked at random, each equally likely; the default value for an empty or missing list.
	/// </summary>
	public static T get_random_entry<T>(this IList<T> list)
	{
		int index = get_random_index(list);
		return index < 0 ? default(T) : list[index];
	}

	/// <summary>
	/// Makes a new child object of the given name under parent, at its origin with no rotation and
	/// unit scale, and returns its T: the child's Transform, or a T added to it.
	/// </summary>
	public static T add_child<T>(Component parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent != null ? parent.transform : null;
		reset_locals(child.transform);

		T component = child.GetComponent<T>();
		return component != null ? component : child.AddComponent<T>();
	}

	/// <summary>
	/// Destroys the object: at the end of the frame while playing, at once in the editor's edit mode.
	/// </summary>
	public static void destroy(Object obj)
	{
		if (obj == null)
		{
			return;
		}

		if (Application.isPlaying)
		{
			Object.Destroy(obj);
		}
		else
		{
			Object.DestroyImmediate(obj);
		}
	}

	/// <summary>
	/// Removes the component from its object (the object itself stays), as destroy does.
	/// </summary>
	public static void destroy_component(Component component)
	{
		destroy(component);
	}

	/// <summary>
	/// Destroys every child object of parent, as destroy does; parent itself stays.
	/// </summary>
	public static void destroy_children(Transform parent)
	{
		if (parent == null)
		{
			return;
		}

		List<Transform> children = new List<Transform>();
		foreach (Transform child in parent)
		{
			children.Add(child);
		}

		foreach (Transform child in children)
		{
			destroy(child.gameObject);
		}
	}

	/// <summary>
	/// The T components on the direct children of parent (not on parent, not deeper), child by child;
	/// an inactive child counts only with include_inactive.
	/// </summary>
	public static List<T> get_components_in_direct_children<T>(Transform parent, bool include_inactive)
	{
		List<T> components = new List<T>();
		if (parent == null)
		{
			return components;
		}

		foreach (Transform child in parent)
		{
			if (include_inactive || child.gameObject.activeSelf)
			{
				components.AddRange(child.GetComponents<T>());
			}
		}

		return components;
	}

	/// <summary>
	/// True when transform is root itself or lies anywhere below it.
	/// </summary>
	public static bool is_in_hierarchy(Transform root, Transform transform)
	{
		for (Transform current = transform; current != null; current = current.parent)
		{
			if (current == root)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Puts the local position at zero, the local rotation at identity and the local scale at one.
	/// </summary>
	public static void reset_locals(Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Copies the prefab's local position, rotation and scale onto the transform (an instance placed
	/// under a new parent then sits as the prefab was authored).
	/// </summary>
	public static void set_locals(Transform transform, GameObject prefab)
	{
		Transform source = prefab.transform;
		transform.localPosition = source.localPosition;
		transform.localRotation = source.localRotation;
		transform.localScale = source.localScale;
	}
}
