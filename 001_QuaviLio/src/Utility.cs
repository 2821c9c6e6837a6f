using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// General helpers of the game: shared colours and vectors, editor checks of serialized fields and
/// arrays, the caller's name for log lines, child instantiation, the device's performance level and the
/// vibration setting.
/// </summary>
public static class Utility
{
	/// <summary>
	/// A pair of values that can be changed in place; [Serializable], so that the inspector can edit a
	/// list of pairs (e.g. a command and its delay).
	/// </summary>
	[Serializable]
	public class Pair<T1, T2>
	{
		/// <summary>
		/// The first value.
		/// </summary>
		[SerializeField] private T1 m_first;

		/// <summary>
		/// The second value.
		/// </summary>
		[SerializeField] private T2 m_second;

		/// <summary>
		/// A pair of default values.
		/// </summary>
		public Pair() { }

		/// <summary>
		/// A pair of the given values.
		/// </summary>
		public Pair(T1 first, T2 second)
		{
			m_first = first;
			m_second = second;
		}

		/// <summary>
		/// The first value.
		/// </summary>
		public T1 First { get { return m_first; } set { m_first = value; } }

		/// <summary>
		/// The second value.
		/// </summary>
		public T2 Second { get { return m_second; } set { m_second = value; } }
	}

	/// <summary>
	/// Opaque black.
	/// </summary>
	public static readonly Color COLOR_BLACK = new Color(0f, 0f, 0f, 1f);

	/// <summary>
	/// White with zero alpha (a fade target that keeps the colour).
	/// </summary>
	public static readonly Color COLOR_CLEAR_WHITE = new Color(1f, 1f, 1f, 0f);

	/// <summary>
	/// Opaque green.
	/// </summary>
	public static readonly Color COLOR_GREEN = new Color(0f, 1f, 0f, 1f);

	/// <summary>
	/// Opaque red.
	/// </summary>
	public static readonly Color COLOR_RED = new Color(1f, 0f, 0f, 1f);

	/// <summary>
	/// Opaque white.
	/// </summary>
	public static readonly Color COLOR_WHITE = new Color(1f, 1f, 1f, 1f);

	/// <summary>
	/// Opaque yellow, as Unity's Color.yellow.
	/// </summary>
	public static readonly Color COLOR_YELLOW = new Color(1f, 0.92156863f, 0.015686275f, 1f);

	/// <summary>
	/// (0, 0), kept to avoid building a new vector at each use.
	/// </summary>
	public static readonly Vector2 VECTOR2_ZERO = new Vector2(0f, 0f);

	/// <summary>
	/// (0, 0, 0), kept to avoid building a new vector at each use.
	/// </summary>
	public static readonly Vector3 VECTOR3_ZERO = new Vector3(0f, 0f, 0f);

	/// <summary>
	/// Whether vibrate() vibrates the device. Main loads it from the save at start and the options
	/// checkbox sets and saves it; until then it is on.
	/// </summary>
	public static bool VibrationEnabled { get; set; } = true;

	/// <summary>
	/// Vibrates the device once, unless the player turned vibration off. Only phones vibrate.
	/// </summary>
	public static void vibrate()
	{
		if (!VibrationEnabled)
		{
			return;
		}

#if UNITY_IPHONE || UNITY_ANDROID
		Handheld.Vibrate();
#endif
	}

	/// <summary>
	/// The device's performance level, from 0 (slowest) to 5 (fastest): the quality level that the
	/// project's quality settings chose for this device (Fastest, Fast, Simple, Good, Beautiful, Fantastic).
	/// </summary>
	public static int get_performance_level()
	{
		return QualitySettings.GetQualityLevel();
	}

	/// <summary>
	/// "Class.method" of the method that calls this one; frames_to_skip walks further up the stack (1 is
	/// the caller's caller). A lambda or coroutine is named after the method that declares it.
	/// Returns "Unknown" when the stack is not that deep.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string get_qualified_function_name(int frames_to_skip = 0)
	{
		StackFrame frame = new StackTrace(1 + Math.Max(0, frames_to_skip), false).GetFrame(0);
		MethodBase method = frame != null ? frame.GetMethod() : null;
		if (method == null)
		{
			return "Unknown";
		}

		Type type = method.DeclaringType;
		string method_name = method.Name;

		// Compiler-made types (a lambda's closure "<>c", a coroutine's "<name>d__3") stand inside the
		// class that wrote them; the source method's name is between the angle brackets.
		while (type != null && type.DeclaringType != null && type.Name.StartsWith("<"))
		{
			string source_name = extract_source_method_name(type.Name);
			if (source_name != null && method_name == "MoveNext")
			{
				method_name = source_name;
			}
			type = type.DeclaringType;
		}

		string lambda_source_name = extract_source_method_name(method_name);
		if (lambda_source_name != null)
		{
			method_name = lambda_source_name;
		}

		return (type != null ? type.Name : "Unknown") + "." + method_name;
	}

	/// <summary>
	/// The method name between the angle brackets of a compiler-made name ("&lt;on_click&gt;b__4_0" gives
	/// "on_click"); null for a plain name or an unnamed one ("&lt;&gt;c").
	/// </summary>
	private static string extract_source_method_name(string compiler_name)
	{
		if (!compiler_name.StartsWith("<"))
		{
			return null;
		}

		int end = compiler_name.IndexOf('>');
		return end > 1 ? compiler_name.Substring(1, end - 1) : null;
	}

	/// <summary>
	/// Logs an error for each serialized field of the behaviour (public, or private with
	/// [SerializeField], declared on its class or a base class) that refers to an engine object and is
	/// not hooked up. Returns true when none is missing.
	/// </summary>
	public static bool serialized_field_null_check(MonoBehaviour behaviour)
	{
		if (behaviour == null)
		{
			Debug.LogError(get_qualified_function_name(1) + ": behaviour is null!");
			return false;
		}

		bool all_set = true;

		for (Type type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
		{
			FieldInfo[] fields = type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			foreach (FieldInfo field in fields)
			{
				bool serialized = field.IsPublic ? !field.IsNotSerialized : field.IsDefined(typeof(SerializeField), true);
				if (!serialized || !typeof(Object).IsAssignableFrom(field.FieldType))
				{
					continue;
				}

				// Unity's == also counts a destroyed or missing object as null.
				if ((field.GetValue(behaviour) as Object) == null)
				{
					Debug.LogError(behaviour.GetType().Name + "." + field.Name + " is null on '" + behaviour.name + "'!", behaviour);
					all_set = false;
				}
			}
		}

		return all_set;
	}

	/// <summary>
	/// True when the array is there, has at least one entry and no entry is null (for engine objects,
	/// also none destroyed or missing). A warning names what failed, with the context.
	/// </summary>
	public static bool validity_check_array<T>(T[] array, Object context = null)
	{
		return validity_check_array(array, 1, context, false);
	}

	/// <summary>
	/// True when the array is there, has at least minimum_length entries and, unless
	/// allow_default_entries, no entry holds its type's default (null, or 0 for numbers).
	/// A warning names what failed, with the context.
	/// </summary>
	public static bool validity_check_array<T>(T[] array, int minimum_length, Object context, bool allow_default_entries)
	{
		if (array == null)
		{
			Debug.LogWarning("validity_check_array: the " + typeof(T).Name + " array is null.", context);
			return false;
		}

		if (array.Length < minimum_length)
		{
			Debug.LogWarning("validity_check_array: the " + typeof(T).Name + " array has " + array.Length + " entries, less than " + minimum_length + ".", context);
			return false;
		}

		if (allow_default_entries)
		{
			return true;
		}

		for (int i = 0; i < array.Length; ++i)
		{
			object entry = array[i];
			bool is_default = (entry is Object engine_object) ? engine_object == null : EqualityComparer<T>.Default.Equals(array[i], default(T));
			if (is_default)
			{
				Debug.LogWarning("validity_check_array: entry " + i + " of the " + typeof(T).Name + " array is empty.", context);
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Exchanges the two values.
	/// </summary>
	public static void swap<T>(ref T first, ref T second)
	{
		T temp = first;
		first = second;
		second = temp;
	}

	/// <summary>
	/// count different whole numbers picked at random from min to max, both included, in the order
	/// drawn. When the range holds fewer numbers than count, all of them come back.
	/// </summary>
	public static List<int> get_random_unique_numbers_from_range(int count, int min, int max)
	{
		List<int> pool = new List<int>();
		for (int value = Math.Min(min, max); value <= Math.Max(min, max); ++value)
		{
			pool.Add(value);
		}

		List<int> picked = new List<int>(Math.Max(0, Math.Min(count, pool.Count)));
		while (picked.Count < count && pool.Count > 0)
		{
			int index = Random.Range(0, pool.Count);
			picked.Add(pool[index]);
			pool.RemoveAt(index);
		}

		return picked;
	}

	/// <summary>
	/// Makes child a child of parent; its local position, rotation and scale are kept (so it sits where
	/// its values say, relative to the parent).
	/// </summary>
	public static void add_child_to_parent(GameObject child, GameObject parent)
	{
		if (child == null || parent == null)
		{
			Debug.LogWarning(get_qualified_function_name(1) + ": add_child_to_parent needs a child and a parent.");
			return;
		}

		Vector3 local_position = child.transform.localPosition;
		Quaternion local_rotation = child.transform.localRotation;
		Vector3 local_scale = child.transform.localScale;

		child.transform.parent = parent.transform;
		child.transform.localPosition = local_position;
		child.transform.localRotation = local_rotation;
		child.transform.localScale = local_scale;
	}

	/// <summary>
	/// Instantiates the prefab as a child of parent and returns the copy (null without a prefab or
	/// parent). Each reset flag puts that local value back to zero / identity / one; a cleared flag keeps
	/// the prefab's own local value instead.
	/// </summary>
	public static GameObject instantiate_child_to_parent(GameObject prefab, GameObject parent, bool reset_local_position = true, bool reset_local_rotation = true, bool reset_local_scale = true)
	{
		if (prefab == null || parent == null)
		{
			Debug.LogWarning(get_qualified_function_name(1) + ": instantiate_child_to_parent needs a prefab and a parent.");
			return null;
		}

		GameObject child = (GameObject)Object.Instantiate(prefab);
		child.transform.parent = parent.transform;
		child.transform.localPosition = reset_local_position ? Vector3.zero : prefab.transform.localPosition;
		child.transform.localRotation = reset_local_rotation ? Quaternion.identity : prefab.transform.localRotation;
		child.transform.localScale = reset_local_scale ? Vector3.one : prefab.transform.localScale;
		return child;
	}

	/// <summary>
	/// Writes a spawn to the automation log, which the QA replay tools read: the kind of item, its
	/// metrics id and how it was spawned.
	/// </summary>
	public static void automation_log_spawn_info(string item_kind, string metrics_id, string spawn_type)
	{
		Automation.log("Spawn: " + item_kind + ", " + metrics_id + ", " + spawn_type);
	}
}
