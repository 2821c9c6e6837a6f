using UnityEngine;

/// <summary>
/// Checks shared by the components that act on lists of inspector-set targets.
/// </summary>
public static class NamedValueUtility
{
	/// <summary>
	/// Whether the array holds at least one target; each empty slot is logged as a warning against
	/// the given object.
	/// </summary>
	public static bool validity_check_array<T>(T[] array, Object context) where T : Object
	{
		if (array == null)
		{
			return false;
		}

		bool has_target = false;
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] == null)
			{
				Debug.LogWarning(string.Format("Empty entry {0} in a {1} array", i, typeof(T).Name), context);
			}
			else
			{
				has_target = true;
			}
		}
		return has_target;
	}
}
