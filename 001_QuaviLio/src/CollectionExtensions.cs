using System.Collections.Generic;

/// <summary>
/// Helpers for lists, arrays and other collections: emptiness, taking the last entry, shuffling and adding once.
/// </summary>
public static class CollectionExtensions
{
	/// <summary>
	/// True if there is no collection or it holds nothing.
	/// </summary>
	public static bool is_null_or_empty<T>(this ICollection<T> collection)
	{
		return collection == null || collection.Count == 0;
	}

	/// <summary>
	/// Removes the last entry and returns it, as from a stack; the default value if the list is empty.
	/// </summary>
	public static T pop<T>(this List<T> list)
	{
		if (list.Count == 0)
		{
			return default(T);
		}

		int last_index = list.Count - 1;
		T entry = list[last_index];
		list.RemoveAt(last_index);
		return entry;
	}

	/// <summary>
	/// The last entry, left in place; the default value if the list is empty.
	/// </summary>
	public static T last<T>(this IList<T> list)
	{
		return list.Count == 0 ? default(T) : list[list.Count - 1];
	}

	/// <summary>
	/// Puts the entries in a random order in place, each order equally likely (Fisher-Yates).
	/// </summary>
	public static void shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; --i)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T entry = list[i];
			list[i] = list[j];
			list[j] = entry;
		}
	}

	/// <summary>
	/// Adds the entry unless the list already holds it: at the end, or first when at_front. True if it was added.
	/// </summary>
	public static bool add_unique<T>(this IList<T> list, T entry, bool at_front = false)
	{
		if (list.Contains(entry))
		{
			return false;
		}

		if (at_front)
		{
			list.Insert(0, entry);
		}
		else
		{
			list.Add(entry);
		}
		return true;
	}
}
