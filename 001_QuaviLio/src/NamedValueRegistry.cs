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

    private static NamedValueRegistry s_root = null;                    // The game-wide registry, made on first use

    /// <summary>
    /// The game-wide registry that owners set their values in; bindings use it when no registry is
    /// found up their object tree.
    /// </summary>
    public static NamedValueRegistry Root
    {
        get
        {
            if (s_root == null)
            {
                s_root = new NamedValueRegistry();
            }
            return s_root;
        }
    }

    //---------------Public Functions---------------

    public void register_value(string name, NamedValue value_in)
    {
        // Indexer assignment, so registering an existing name replaces the old value instead of
        // throwing. The replaced value is disconnected, so its bindings let go and find the new one.
        NamedValue old_value = get_named_value(name);
        m_values[name] = value_in;
        if (old_value != null && old_value != value_in)
        {
            old_value.disconnect();
        }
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
    /// The int held under the name (a NamedValueInt or another NamedValue&lt;int&gt;); 0 when there is none.
    /// </summary>
    public int get_int(string name)
    {
        NamedValue<int> int_value = get_named_value(name) as NamedValue<int>;
        return int_value == null ? 0 : int_value.get_value();
    }

    /// <summary>
    /// The data held under the name written as text; empty when there is no such value.
    /// </summary>
    public string get_named_value_data_as_string(string name)
    {
        NamedValue named_value = get_named_value(name);
        return named_value == null ? string.Empty : named_value.get_data_as_string();
    }

    /// <summary>
    /// Registers a new bool under the name, replacing any value of that name, and returns it.
    /// </summary>
    public NamedValueBool set_bool(string name, bool value_in = false)
    {
        return register_new(name, new NamedValueBool(name, value_in));
    }

    /// <summary>
    /// Registers a new int under the name, replacing any value of that name, and returns it.
    /// </summary>
    public NamedValueInt set_int(string name, int value_in = 0)
    {
        return register_new(name, new NamedValueInt(name, value_in));
    }

    /// <summary>
    /// Registers a new float under the name, replacing any value of that name, and returns it.
    /// </summary>
    public NamedValueFloat set_float(string name, float value_in = 0f)
    {
        return register_new(name, new NamedValueFloat(name, value_in));
    }

    /// <summary>
    /// Registers a new string under the name, replacing any value of that name, and returns it.
    /// </summary>
    public NamedValueString set_string(string name, string value_in = "")
    {
        return register_new(name, new NamedValueString(name, value_in));
    }

    /// <summary>
    /// Registers a new object reference under the name, replacing any value of that name, and
    /// returns it.
    /// </summary>
    public NamedValueObject set_object(string name, GameObject value_in = null)
    {
        return register_new(name, new NamedValueObject(name, value_in));
    }

    /// <summary>
    /// Registers a new texture reference under the name, replacing any value of that name, and
    /// returns it.
    /// </summary>
    public NamedValueTexture set_texture(string name, Texture value_in)
    {
        return register_new(name, new NamedValueTexture(name, value_in));
    }

    /// <summary>
    /// Registers a new value of type T holding default(T) under the name, replacing any value of
    /// that name, and returns it.
    /// </summary>
    public NamedValue<T> set_named_value<T>(string name) where T : IComparable
    {
        return register_new(name, new NamedValue<T>(name, default(T)));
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

    private T register_new<T>(string name, T value_in) where T : NamedValue
    {
        register_value(name, value_in);
        return value_in;
    }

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
