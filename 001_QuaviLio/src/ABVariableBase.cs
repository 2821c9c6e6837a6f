using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

/// <summary>
/// One A/B variable (a Leanplum variable): a tuning value known by its dotted Leanplum name (e.g.
/// "Toast.Global.Cooldown") with a default from ABVariables' table. Every variable registers itself
/// by name on creation, so it can be found by name (debug menu, bindings, unit test presets).
/// </summary>
public abstract class ABVariableBase
{
	/// <summary>
	/// Every variable made so far, by Leanplum name.
	/// </summary>
	private static readonly Dictionary<string, ABVariableBase> s_variables = new Dictionary<string, ABVariableBase>(StringComparer.Ordinal);

	/// <summary>
	/// The variables in the order they were made.
	/// </summary>
	private static readonly List<ABVariableBase> s_variable_list = new List<ABVariableBase>();

	/// <summary>
	/// Registers the variable under its Leanplum name. A second variable of the same name replaces
	/// the first in the lookup.
	/// </summary>
	protected ABVariableBase(string leanplum_name)
	{
		LeanplumName = leanplum_name;
		LocalName = leanplum_name;
		lock (s_variables)
		{
			if (s_variables.TryGetValue(leanplum_name, out ABVariableBase old))
			{
				s_variable_list.Remove(old);
			}
			s_variables[leanplum_name] = this;
			s_variable_list.Add(this);
		}
	}

	/// <summary>
	/// The variable's name on the Leanplum dashboard and in the override files.
	/// </summary>
	public string LeanplumName { get; private set; }

	/// <summary>
	/// The name of the ABVariables member that holds the variable (its Leanplum name when it has none).
	/// </summary>
	public string LocalName { get; internal set; }

	/// <summary>
	/// True while the value is forced locally: by a unit test value or by an override file.
	/// </summary>
	public abstract bool OverrideEnabled { get; }

	/// <summary>
	/// The value in use, boxed (arrays as arrays).
	/// </summary>
	internal abstract object ValueObject { get; }

	/// <summary>
	/// The value the dashboard served for this variable, null when it served none.
	/// </summary>
	internal object RawValue
	{
		get { return Singleton<ABTestManager>.Instance.get_dashboard_value(LeanplumName); }
	}

	/// <summary>
	/// The value forced by an override file for this variable, null when there is none.
	/// </summary>
	internal object FileOverrideValue
	{
		get { return Singleton<ABVariableFileOverrides>.Instance.get_override(LeanplumName); }
	}

	/// <summary>
	/// The variable of that Leanplum name, or null when there is none. The table of ABVariables is
	/// made first, so its variables are always found.
	/// </summary>
	public static ABVariableBase find(string leanplum_name)
	{
		ABVariables.ensure_registered();
		if (string.IsNullOrEmpty(leanplum_name))
		{
			return null;
		}
		lock (s_variables)
		{
			s_variables.TryGetValue(leanplum_name, out ABVariableBase variable);
			return variable;
		}
	}

	/// <summary>
	/// A copy of the list of every variable, in the order they were made.
	/// </summary>
	internal static List<ABVariableBase> get_all()
	{
		ABVariables.ensure_registered();
		lock (s_variables)
		{
			return new List<ABVariableBase>(s_variable_list);
		}
	}

	/// <summary>
	/// Turns a value served by the dashboard or read from a file into a bool: a bool, a number
	/// (non-zero is true) or the text "true"/"false"/a number.
	/// </summary>
	internal static bool try_convert_bool(object raw, out bool value)
	{
		value = false;
		switch (raw)
		{
			case bool b:
				value = b;
				return true;
			case string s:
				s = s.Trim();
				if (bool.TryParse(s, out value))
				{
					return true;
				}
				if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
				{
					value = d != 0.0;
					return true;
				}
				return false;
			case null:
				return false;
		}
		if (raw is IConvertible && !(raw is char) && !(raw is DateTime))
		{
			try
			{
				value = Convert.ToDouble(raw, CultureInfo.InvariantCulture) != 0.0;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// Turns a served or file value into a double: a number, a bool (1 or 0) or number text
	/// (invariant culture).
	/// </summary>
	internal static bool try_convert_double(object raw, out double value)
	{
		value = 0.0;
		switch (raw)
		{
			case bool b:
				value = b ? 1.0 : 0.0;
				return true;
			case string s:
				return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			case null:
				return false;
		}
		if (raw is IConvertible && !(raw is char) && !(raw is DateTime))
		{
			try
			{
				value = Convert.ToDouble(raw, CultureInfo.InvariantCulture);
				return !double.IsNaN(value);
			}
			catch (Exception)
			{
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// Turns a served or file value into an int: a whole number in the int range (text too), a bool
	/// (1 or 0). A fraction is rounded to the nearest int.
	/// </summary>
	internal static bool try_convert_int(object raw, out int value)
	{
		value = 0;
		if (!try_convert_double(raw, out double d))
		{
			return false;
		}
		d = Math.Round(d);
		if (d < int.MinValue || d > int.MaxValue)
		{
			return false;
		}
		value = (int)d;
		return true;
	}

	/// <summary>
	/// Turns a served or file value into text: text as it is, a number in invariant culture, a bool
	/// as "True"/"False". Lists are not text.
	/// </summary>
	internal static bool try_convert_string(object raw, out string value)
	{
		value = null;
		switch (raw)
		{
			case null:
				return false;
			case string s:
				value = s;
				return true;
			case IEnumerable _:
				return false;
			case IFormattable f:
				value = f.ToString(null, CultureInfo.InvariantCulture);
				return true;
		}
		value = raw.ToString();
		return true;
	}

	/// <summary>
	/// Turns a served or file value into an array: a list converts item by item (a list with an item
	/// that does not convert fails); text is split at commas (empty text is an empty array).
	/// </summary>
	internal static bool try_convert_array<T>(object raw, out T[] value)
	{
		value = null;
		IList items;
		if (raw is string text)
		{
			items = text.Trim().Length == 0 ? new string[0] : text.Split(',');
		}
		else if (raw is IList list)
		{
			items = list;
		}
		else
		{
			return false;
		}

		T[] result = new T[items.Count];
		for (int i = 0; i < items.Count; i++)
		{
			object item = items[i];
			if (item is string s && typeof(T) != typeof(string))
			{
				item = s.Trim();
			}
			if (!try_convert_item(item, out result[i]))
			{
				return false;
			}
		}
		value = result;
		return true;
	}

	/// <summary>
	/// Converts one array item to int, float, bool or string.
	/// </summary>
	private static bool try_convert_item<T>(object raw, out T value)
	{
		value = default(T);
		object converted = null;
		bool ok = false;
		if (typeof(T) == typeof(int))
		{
			ok = try_convert_int(raw, out int i);
			converted = i;
		}
		else if (typeof(T) == typeof(float))
		{
			ok = try_convert_double(raw, out double d);
			converted = (float)d;
		}
		else if (typeof(T) == typeof(bool))
		{
			ok = try_convert_bool(raw, out bool b);
			converted = b;
		}
		else if (typeof(T) == typeof(string))
		{
			ok = try_convert_string(raw, out string s);
			converted = s;
		}
		if (ok)
		{
			value = (T)converted;
		}
		return ok;
	}

	/// <summary>
	/// Turns a parsed JSON value into plain objects: numbers as long (whole) or double, text, bools,
	/// lists as List&lt;object&gt;; null for JSON null and for objects (which no variable holds).
	/// </summary>
	internal static object from_json(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				if (element.TryGetInt64(out long l))
				{
					return l;
				}
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(from_json(item));
				}
				return list;
			default:
				return null;
		}
	}
}
