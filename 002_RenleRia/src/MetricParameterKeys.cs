using System.Collections.Generic;

/// <summary>
/// The keys of the parameters that a system passes on to its metric events (e.g. IAPManager's purchase events):
/// callers add keys with `keys += new string[] { ... }`; a key is kept once.
/// </summary>
public class MetricParameterKeys
{
	private readonly List<string> m_keys = new List<string>();

	/// <summary>
	/// The keys, in the order they were first added.
	/// </summary>
	public IList<string> Keys
	{
		get { return m_keys.AsReadOnly(); }
	}

	/// <summary>
	/// Adds the keys not yet present (null and empty keys are skipped) and returns the same set.
	/// </summary>
	public static MetricParameterKeys operator +(MetricParameterKeys keys, string[] added)
	{
		if (keys == null)
		{
			keys = new MetricParameterKeys();
		}

		if (added != null)
		{
			foreach (string key in added)
			{
				if (!string.IsNullOrEmpty(key) && !keys.m_keys.Contains(key))
				{
					keys.m_keys.Add(key);
				}
			}
		}

		return keys;
	}

	/// <summary>
	/// The entries of the given parameters whose keys are in this set; an empty dictionary for null.
	/// </summary>
	public Dictionary<string, string> filter(Dictionary<string, string> parameters)
	{
		Dictionary<string, string> result = new Dictionary<string, string>();
		if (parameters == null)
		{
			return result;
		}

		foreach (string key in m_keys)
		{
			string value;
			if (parameters.TryGetValue(key, out value))
			{
				result[key] = value;
			}
		}

		return result;
	}
}
