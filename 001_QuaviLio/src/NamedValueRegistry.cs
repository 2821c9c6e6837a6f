using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Stores key-value pairs for specifying and later obtaining UI text information.
/// </summary>
[Serializable]
public class NamedValueRegistry : INamedValueRegistry
{  
    private string[] m_keys;                                            // Keys for viewing values via Unity Inspector

    // Value Pairs
    private Dictionary<string, NamedValue> m_values = new Dictionary<string,NamedValue>();

    //---------------Public Functions---------------

    public void register_value(string name, NamedValue value_in)
    {
        // Indexer assignment, so registering an existing name replaces the old value instead of
        // throwing.
        m_values[name] = value_in;
        debug_update_keys();
    }

    public void clear_values()
    {
        m_values.Clear();
    }

    // Returns null if the key is not found
    public NamedValue get_named_value(string name)
    {
        NamedValue value = null;

        if (m_values.TryGetValue(name, out value))
        {
            return value;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns default(T) both when the name is missing and when the stored value is not a
    /// SmartValue&lt;T&gt;, so 0 or null cannot be told apart from absent.
    /// </summary>
    public T get_named_value<T>(string name) where T : IComparable
    {
        NamedValue named_value = get_named_value(name) as NamedValue;

        // Unbox and grab the value. If the key wasn't found return default. No Exception is thrown.
        if (named_value != null)
        {
            SmartValue<T> typed_value = named_value as SmartValue<T>;
            if (typed_value != null)
            {
                return typed_value.Value;
            }
        }

        return default(T);
    }

    /// <summary>
    /// Walks from this object up through its parents; the nearest component implementing
    /// INamedValueRegistry wins, and null is returned when none is found.
    /// </summary>
    public static INamedValueRegistry find_registry(GameObject starting_game_object)
    {
        Transform my_transform = starting_game_object.transform;

        for (Transform curr_transform = my_transform; curr_transform != null; curr_transform = curr_transform.parent)
        {
            MonoBehaviour[] behaviors = curr_transform.GetComponents<MonoBehaviour>();
            for (int i = 0; i < behaviors.Length; i++)
            {
                INamedValueRegistry registry_candidate = behaviors[i] as INamedValueRegistry;
                if (registry_candidate != null)
                {
                    return registry_candidate;
                }
            }
        }

        return null;
    }

    //---------------Private Functions---------------

    public void output_debug_info()
    {
        foreach (string debug_item in m_values.Keys)
        {
        }
    }

    // Set up keys such that they can be viewed in the Unity Inspector
    private void debug_update_keys()
    {
        // Rebuilt from scratch on every registration so the array matches the dictionary at that
        // point.
        int count = m_values.Keys.Count;

        m_keys = new string[count];

        int index = 0;

        foreach (string current_key in m_values.Keys)
        {
            m_keys[index] = current_key.ToString();
            index++;
        }
    }
}
