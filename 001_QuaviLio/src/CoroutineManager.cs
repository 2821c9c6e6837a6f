using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs coroutines for objects that are not (active) MonoBehaviours. Each coroutine belongs to an owner object (by
/// reference) and a name, so its owner can stop it by name; starting a name that is still running replaces the
/// running one. The coroutines run on this manager's own GameObject, made on first use and kept across scene loads.
/// </summary>
public class CoroutineManager : MonoBehaviour
{
	private const string HOST_NAME = "CoroutineManager";

	private static CoroutineManager s_instance = null;

	/// <summary>
	/// Running coroutines: owner -> name -> (token of the start, its Coroutine). The token tells a later start of the
	/// same name from the one that is finishing.
	/// </summary>
	private readonly Dictionary<object, Dictionary<string, KeyValuePair<object, Coroutine>>> m_coroutines =
		new Dictionary<object, Dictionary<string, KeyValuePair<object, Coroutine>>>(ReferenceEqualityComparer.Instance);

	/// <summary>
	/// The scene's manager; made, with its own GameObject kept across scene loads, if there is none (or it was
	/// destroyed).
	/// </summary>
	public static CoroutineManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject host = new GameObject(HOST_NAME);
				DontDestroyOnLoad(host);
				s_instance = host.AddComponent<CoroutineManager>();
			}
			return s_instance;
		}
	}

	/// <summary>
	/// Starts the routine as the owner's coroutine of this name, stopping one of the same owner and name that is
	/// still running. It runs up to its first yield at once, as StartCoroutine does.
	/// </summary>
	public void start_coroutine(object owner, string name, IEnumerator routine)
	{
		if (owner == null || routine == null)
		{
			Debug.LogError("CoroutineManager.start_coroutine: no owner or no routine for '" + name + "'");
			return;
		}

		name = name ?? string.Empty;
		stop_coroutine(owner, name);

		Dictionary<string, KeyValuePair<object, Coroutine>> names;
		if (!m_coroutines.TryGetValue(owner, out names))
		{
			names = new Dictionary<string, KeyValuePair<object, Coroutine>>();
			m_coroutines[owner] = names;
		}

		object token = new object();
		names[name] = new KeyValuePair<object, Coroutine>(token, null);

		Coroutine coroutine = StartCoroutine(run_coroutine(owner, name, token, routine));

		// A routine that ended before its first yield has already removed itself.
		if (coroutine != null && is_current(owner, name, token))
		{
			names[name] = new KeyValuePair<object, Coroutine>(token, coroutine);
		}
		else if (coroutine == null)
		{
			forget(owner, name, token);
		}
	}

	/// <summary>
	/// Stops the owner's coroutine of this name if it is running; nothing happens otherwise.
	/// </summary>
	public void stop_coroutine(object owner, string name)
	{
		if (owner == null)
		{
			return;
		}

		name = name ?? string.Empty;
		Dictionary<string, KeyValuePair<object, Coroutine>> names;
		KeyValuePair<object, Coroutine> entry;
		if (!m_coroutines.TryGetValue(owner, out names) || !names.TryGetValue(name, out entry))
		{
			return;
		}

		forget(owner, name, entry.Key);
		if (entry.Value != null)
		{
			StopCoroutine(entry.Value);
		}
	}

	/// <summary>
	/// Runs the routine (nested, so its own yields work as usual), then drops its entry.
	/// </summary>
	private IEnumerator run_coroutine(object owner, string name, object token, IEnumerator routine)
	{
		yield return routine;
		forget(owner, name, token);
	}

	/// <summary>
	/// True while the entry of this owner and name still belongs to the start with this token.
	/// </summary>
	private bool is_current(object owner, string name, object token)
	{
		Dictionary<string, KeyValuePair<object, Coroutine>> names;
		KeyValuePair<object, Coroutine> entry;
		return m_coroutines.TryGetValue(owner, out names) && names.TryGetValue(name, out entry) && ReferenceEquals(entry.Key, token);
	}

	/// <summary>
	/// Removes the entry if it still belongs to the start with this token, and the owner once it has none left.
	/// </summary>
	private void forget(object owner, string name, object token)
	{
		if (!is_current(owner, name, token))
		{
			return;
		}

		Dictionary<string, KeyValuePair<object, Coroutine>> names = m_coroutines[owner];
		names.Remove(name);
		if (names.Count == 0)
		{
			m_coroutines.Remove(owner);
		}
	}
}
