using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dictionary that Unity can serialize (Unity cannot serialize Dictionary): the entries are kept as two
/// lists in step, key i with value i, which the inspector edits; lookups go through a dictionary built
/// from them on first use and built again when the lists change. Derive a non-generic [Serializable]
/// class from it for each key and value type, as Unity needs.
/// </summary>
[Serializable]
public class UnitySerializableDictionary<TKey, TValue>
{
	/// <summary>
	/// The keys, in step with m_values.
	/// </summary>
	[SerializeField] private List<TKey> m_keys = new List<TKey>();

	/// <summary>
	/// The values, in step with m_keys.
	/// </summary>
	[SerializeField] private List<TValue> m_values = new List<TValue>();

	/// <summary>
	/// The lookup built from the lists; null until first needed.
	/// </summary>
	[NonSerialized] private Dictionary<TKey, TValue> m_lookup;

	/// <summary>
	/// The key list the lookup was built from (a new one after the lists are loaded again).
	/// </summary>
	[NonSerialized] private List<TKey> m_lookup_keys;

	/// <summary>
	/// The key count the lookup was built from.
	/// </summary>
	[NonSerialized] private int m_lookup_count;

	/// <summary>
	/// Gets the value of the key; false (and the default value) when the key has none.
	/// </summary>
	public bool TryGetValue(TKey key, out TValue value)
	{
		if (key == null)
		{
			value = default(TValue);
			return false;
		}

		return get_lookup().TryGetValue(key, out value);
	}

	/// <summary>
	/// The lookup, built again when the lists are not the ones it was built from. Logs an error for
	/// lists out of step (only the pairs both hold are used) and for a repeated key (its first value is
	/// kept).
	/// </summary>
	private Dictionary<TKey, TValue> get_lookup()
	{
		if (m_keys == null)
		{
			m_keys = new List<TKey>();
		}

		if (m_values == null)
		{
			m_values = new List<TValue>();
		}

		if (m_lookup != null && ReferenceEquals(m_lookup_keys, m_keys) && m_lookup_count == m_keys.Count)
		{
			return m_lookup;
		}

		if (m_keys.Count != m_values.Count)
		{
			Debug.LogError(GetType().Name + ": " + m_keys.Count + " keys but " + m_values.Count + " values.");
		}

		int count = Math.Min(m_keys.Count, m_values.Count);
		m_lookup = new Dictionary<TKey, TValue>(count);
		for (int i = 0; i < count; ++i)
		{
			TKey key = m_keys[i];
			if (key == null)
			{
				continue;
			}

			if (m_lookup.ContainsKey(key))
			{
				Debug.LogError(GetType().Name + ": the key " + key + " is there more than once.");
				continue;
			}

			m_lookup.Add(key, m_values[i]);
		}

		m_lookup_keys = m_keys;
		m_lookup_count = m_keys.Count;
		return m_lookup;
	}
}
