using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The unit-test part of MonoBehaviourSingleton: tests make the singleton without its scene.
/// </summary>
public abstract partial class MonoBehaviourSingleton<T>
{
	/// <summary>
	/// Makes a new instance with the given fields set (see UnityUnitTestHelper): on the given game object, else on
	/// a new inactive object of its own; and makes it the Instance. A new one is made on every call; the caller
	/// activates it and destroys its game object when done.
	/// </summary>
	public static T create_unit_test_instance(GameObject game_object = null, Dictionary<string, object> field_values = null)
	{
		T instance = UnityUnitTestHelper.create_unit_test_object(typeof(T), game_object, field_values) as T;
		Instance = instance;
		return instance;
	}
}
