using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The unit-test part of MonoBehaviourSingleton: tests make the singleton without its scene.
/// </summary>
public abstract partial class MonoBehaviourSingleton<T>
{
	/// <summary>
	/// Makes a new, inactive instance on an object of its own (see UnityUnitTestHelper), under the parent if given
	/// and with the given fields set, and makes it the Instance. A new one is made on every call; the caller
	/// activates it and destroys its game object when done.
	/// </summary>
	public static T create_unit_test_instance(GameObject parent = null, Dictionary<string, object> field_values = null)
	{
		T instance = UnityUnitTestHelper.create_unit_test_object(typeof(T), parent, field_values) as T;
		Instance = instance;
		return instance;
	}
}
