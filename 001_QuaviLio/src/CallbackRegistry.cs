/*
 * Maps callback names to delegates, and finds registries by walking up a GameObject's transform
 * parents. call_any starts at a search object and tries each registry it finds on the way up,
 * nearest first, until one has the name registered. The walk finds only MonoBehaviours that
 * implement ICallbackRegistry, and only the first such component on each GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class CallbackRegistry : ICallbackRegistry
{
	private Dictionary<string, CallbackRegistryDelegate> m_callbacks = new Dictionary<string, CallbackRegistryDelegate>();

	public void register_callback(string name, CallbackRegistryDelegate callback)
	{
		// Registering an existing name replaces its delegate.
		m_callbacks[name] = callback;
	}

	public void unregister_callback(string name)
	{
		m_callbacks.Remove(name);
	}

	public bool call(string name, int index, GameObject game_object)
	{
		// A registered name counts as handled even when its delegate is null.
		if (m_callbacks.TryGetValue(name, out var value))
		{
			if (value != null)
			{
				value(index, game_object);
			}
			return true;
		}
		return false;
	}

	public IEnumerable<string> get_callbacks()
	{
		foreach (KeyValuePair<string, CallbackRegistryDelegate> callback in m_callbacks)
		{
			yield return callback.Key;
		}
	}

	private static ICallbackRegistry find_next_registry(ref Transform game_object_transform)
	{
		while (game_object_transform != null)
		{
			Component[] components = game_object_transform.GetComponents<MonoBehaviour>();
			for (int i = 0; i < components.Length; i++)
			{
				if (components[i] is ICallbackRegistry result)
				{
					// Moving to the parent before returning makes the next search start above this
					// GameObject.
					game_object_transform = game_object_transform.parent;
					return result;
				}
			}
			game_object_transform = game_object_transform.parent;
		}
		return null;
	}

	public static ICallbackRegistry find_registry(GameObject starting_game_object, ICallbackRegistry search_start_registry = null)
	{
		Transform transform = starting_game_object.transform;
		ICallbackRegistry callbackRegistry = null;
		if (search_start_registry != null)
		{
			// Restarts the walk from the beginning until it passes search_start_registry; if it
			// never meets that registry, the transform ends null and the result is null.
			while (callbackRegistry != search_start_registry && transform != null)
			{
				callbackRegistry = find_next_registry(ref transform);
			}
		}
		return find_next_registry(ref transform);
	}

	public static bool call_any(string name, int index, GameObject game_object, GameObject search_start)
	{
		ICallbackRegistry callbackRegistry = find_registry(search_start);
		while (callbackRegistry != null && !callbackRegistry.call(name, index, game_object))
		{
			callbackRegistry = find_registry(search_start, callbackRegistry);
		}
		return callbackRegistry != null;
	}
}
