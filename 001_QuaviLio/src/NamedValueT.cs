using System;
using UnityEngine;

/// <summary>
/// A named value of a comparable type. Setting it to a different value tells the bindings through
/// on_changed_event; setting it to the value it already holds tells no one.
/// </summary>
public class NamedValue<T> : NamedValue where T : IComparable
{
	/// <summary>
	/// The held value. Writing it directly tells no one; bindings read it when they bind or are
	/// enabled. set_value or Value tell the listeners.
	/// </summary>
	public T value;
	private float m_last_change_time = float.NegativeInfinity;

	/// <summary>
	/// A value of the given name holding the given value.
	/// </summary>
	public NamedValue(string name, T value_in)
	{
		Name = name;
		value = value_in;
	}

	/// <summary>
	/// The held value; setting it is set_value.
	/// </summary>
	public T Value
	{
		get
		{
			return this.value;
		}

		set
		{
			// 'value' here is the assigned value, not the field.
			set_value(value);
		}
	}

	/// <summary>
	/// Real seconds since the last set_time_tracked_value; very large when it was never called.
	/// </summary>
	public float SecondsSinceLastChange
	{
		get
		{
			return Time.realtimeSinceStartup - m_last_change_time;
		}
	}

	/// <summary>
	/// The held value.
	/// </summary>
	public T get_value()
	{
		return value;
	}

	/// <summary>
	/// Holds the new value and tells the listeners, unless it equals the held one.
	/// </summary>
	public void set_value(T value_in)
	{
		if (is_equal(value, value_in))
		{
			return;
		}
		value = value_in;
		notify_changed();
	}

	/// <summary>
	/// set_value that also records the time of the call, read back through SecondsSinceLastChange.
	/// </summary>
	public void set_time_tracked_value(T value_in)
	{
		m_last_change_time = Time.realtimeSinceStartup;
		set_value(value_in);
	}

	/// <summary>
	/// The held value written as text; empty for null.
	/// </summary>
	public override string get_data_as_string()
	{
		return value == null ? string.Empty : value.ToString();
	}

	/// <summary>
	/// Two nulls are equal, a null and a non-null are not, otherwise CompareTo decides.
	/// </summary>
	private static bool is_equal(T a, T b)
	{
		if (a == null || b == null)
		{
			return a == null && b == null;
		}
		return a.CompareTo(b) == 0;
	}
}
