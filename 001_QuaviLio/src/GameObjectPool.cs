using System;
using System.Collections.Generic;
using UnityEngine;
/// A pooling system for Gameobjects.
public class GameObjectPool
{
	// =========================================================================================
	// Constants...
	// =========================================================================================
	private const string UNITY_INSTANTIATED_PREFAB_SUFFIX = "(Clone)";
	/// <summary>
	/// initialize always creates at least this many objects.
	/// </summary>
	private const int MINIMUM_POOLED_OBJECTS = 1;

	// =========================================================================================
	// Member Data...
	// =========================================================================================
	// Stack of free/available objects.
	private Stack<GameObject> m_free_objects;
	// List of objects currently in use. Which is to say they were requested from this pool and not yet recycled.
	private List<GameObject> m_used_objects;
	// A prefab that contains the Gameobject designated for pooling. Should not be null.
	private GameObject m_object_prefab;
	// An optional event trigger that other objects can hook onto. It is triggered every time an object is
	// retrieved from the pool. Useful for resetting the object to a default behavior/transform.
	public event Action<GameObject> reset_object_event;

	// =========================================================================================
	// Public Functions...
	// =========================================================================================
	// Initializes the Game Object Pool.
	// Set the initial_count to the starting amount of Gameobjects to create in the pool.
	// The object_prefab is the prefab that should be instantiated that makes up a single instance in the pool.
	// object_prefab cannot be null.
	public void initialize(int initial_count, GameObject object_prefab)
	{
		// For example, an initial_count of 0 or -3 becomes 1.
		initial_count = Math.Max(MINIMUM_POOLED_OBJECTS, initial_count);

		// Reinitializing destroys every object made by this pool before refilling, including
		// objects callers still hold.
		if (m_free_objects == null)
		{
			m_free_objects = new Stack<GameObject>(initial_count);
		}
		else
		{
			// Destroy each of the "free" objects gobjs.
			while (m_free_objects.Count > 0)
			{
				GameObject.Destroy(m_free_objects.Pop());
			}
		}
		
		// Do the same thing for the "used" objects.
		if (m_used_objects == null)
		{
			m_used_objects = new List<GameObject>(initial_count);
		}
		else
		{
			for (int i = 0; i < m_used_objects.Count; i++)
			{
				GameObject.Destroy(m_used_objects[i]);
			}
			m_used_objects.Clear();
			// Capacity is set after Clear because it may not drop below Count.
			m_used_objects.Capacity = initial_count;
		}

		// Save the prefab being used for this pool instance.
		m_object_prefab = object_prefab;

		// New objects go through the free container, so they start inactive.
		for (int i = 0; i < initial_count; i++)
		{
			add_to_free_container(create_pooled_object());
		}
	}

	public GameObject request_active_object()
	{
		return retrieve_object(true);
	}

	public GameObject request_inactive_object()
	{
		return retrieve_object(false);
	}

	private GameObject retrieve_object(bool is_active)
	{
		GameObject ret_object = null;

		// initialize must run first, because the free stack and used list are created there. An
		// empty stack grows the pool, and this returns null only if the prefab is null or
		// instantiation fails.
		if (m_free_objects.Count > 0)
		{
			ret_object = m_free_objects.Pop();
		}
		else
		{
			// create on demand...
			ret_object = create_pooled_object();
		}

		if (ret_object != null)
		{
			// Handlers run on every retrieval, reused or newly created, before SetActive.
			if (reset_object_event != null)
			{
				reset_object_event(ret_object);
			}

			m_used_objects.Add(ret_object);

			ret_object.SetActive(is_active);
		}

		return ret_object;
	}

	/// <summary>
	/// Objects this pool did not hand out, or already recycled, are ignored. The search is linear
	/// in the number of used objects.
	/// </summary>
	public void recycle_object(GameObject game_object)
	{
		if (game_object == null)
			return;

		for (int i = m_used_objects.Count - 1; i >= 0; i--)
		{
			// Really an Expensive search.
			if (m_used_objects[i] == game_object)
			{
				m_used_objects.RemoveAt(i);
				add_to_free_container(game_object);
				break;
			}
		}
	}

	/// <summary>
	/// Caching count is fine because add_to_free_container never touches the used list.
	/// </summary>
	public void recycle_all_objects()
	{
		// Return all objects to the "free" container.
		for (int i = 0, count = m_used_objects.Count; i < count; i++)
		{
			add_to_free_container(m_used_objects[i]);
		}
		m_used_objects.Clear();
	}

	// =========================================================================================
	// Private Functions...
	// =========================================================================================
	private GameObject create_pooled_object()
	{
		if (m_object_prefab == null)
		{
			// Client Error!
			return null;
		}

		GameObject new_object = GameObject.Instantiate(m_object_prefab) as GameObject;

		if (new_object == null)
			return null;
		
		return new_object;
	}

	/// <summary>
	/// Every free object is inactive. Null or destroyed objects are dropped instead of pooled.
	/// </summary>
	private void add_to_free_container(GameObject game_object)
	{
		if (game_object != null)
		{
			game_object.SetActive(false);
			m_free_objects.Push(game_object);
		}
	}

}
