using System;
using System.Collections.Generic;

/// <summary>
/// The player-state values the prediction models are fed, by slot number (RTPDataKey). Whoever reads them asks for
/// an update first: on_update_requested_event lets the collectors write fresh values with set_value.
/// </summary>
public static class Stats
{
	private static readonly Dictionary<int, object> s_values = new Dictionary<int, object>();

	/// <summary>
	/// Raised when fresh values are wanted; listeners write them with set_value.
	/// </summary>
	public static event Action on_update_requested_event;

	/// <summary>
	/// Sets the value of a slot (null clears it).
	/// </summary>
	public static void set_value(int key, object value)
	{
		if (value == null)
		{
			s_values.Remove(key);
		}
		else
		{
			s_values[key] = value;
		}
	}

	/// <summary>
	/// The value of a slot; null when it has none.
	/// </summary>
	public static object get_value(int key)
	{
		object value;
		return s_values.TryGetValue(key, out value) ? value : null;
	}

	/// <summary>
	/// Asks the collectors for fresh values and returns a copy of all slots.
	/// </summary>
	public static Dictionary<int, object> request_update()
	{
		if (on_update_requested_event != null)
		{
			on_update_requested_event();
		}
		return new Dictionary<int, object>(s_values);
	}
}
