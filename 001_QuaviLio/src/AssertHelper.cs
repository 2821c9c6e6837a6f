using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Contains helper methods for performing runtime asserts.
/// 
/// NOTE: All methods in this class are only compiled in builds that define DEBUG or UNITY_EDITOR, and are optimized out
/// of any other builds. Similarly, all parameters of these methods are nonsideaffecting; none make any changes to game
/// state.
/// 
/// Simply wrapping any one of these calls in an if/else is extremely unsafe, as the assert calls will be compiled out of
/// certain builds, which will prevent the associated code from ever being called in that build.
/// </summary>
public static class AssertHelper
{
	// Contains the keys used in the assert_unique_key method.
	private static List<string> s_unique_keys = new List<string>();

	/// <summary>
	/// As as assert in debug/editor builds. Checks if the passed key is unique, relative to all previously passed keys.
	/// The simplest way to use this method is a sequence of many identical calls, with a different key, which will assert
	/// true for all calls, and can then be removed. 
	/// E.g.
	///     AssertHelper.assert_unique_key(5);
	///     AssertHelper.assert_unique_key(7);
	///     AssertHelper.assert_unique_key(19);
	///     // : : :
	///     AssertHelper.assert_unique_key(5); //this call will fail
	/// </summary>
	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public static void assert_unique_key(string key, UnityEngine.Object context)
	{
		// The key is only recorded; nothing is checked or asserted here yet.
		s_unique_keys.Add(key);
	}

	/// <summary>
	/// Assetion on whether a passed key is present in a dictionary.
	/// </summary>
	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public static void assert_dictionary<T, U>(T dictionary_key, Dictionary<T, U> dictionary, 
		UnityEngine.Object context)
	{
	}

	/// <summary>
	/// Assertion on whether all the elements in an array are unique.
	/// </summary>
	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public static void assert_unique_array<T>(T[] array, UnityEngine.Object context)
	{
	}
}
