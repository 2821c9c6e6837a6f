using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace CyleBex.Sweepstakes
{
	/// <summary>
	/// Reads the fields of a sweepstakes server message (maps of string to object, as the JSON decoder or the unit-test
	/// tables give them). A missing or mistyped field reads as the type's empty value, so one bad field does not throw.
	/// </summary>
	internal static class SweepstakesJson
	{
		/// <summary>
		/// The field as a map, or null.
		/// </summary>
		public static Dictionary<string, object> get_map(IDictionary<string, object> data, string key)
		{
			object value;
			if (data == null || !data.TryGetValue(key, out value))
			{
				return null;
			}
			return as_map(value);
		}

		/// <summary>
		/// A map of the decoder (Dictionary or Hashtable) as a Dictionary of string to object; null for anything else.
		/// </summary>
		public static Dictionary<string, object> as_map(object value)
		{
			Dictionary<string, object> map = value as Dictionary<string, object>;
			if (map != null)
			{
				return map;
			}
			IDictionary other = value as IDictionary;
			if (other == null)
			{
				return null;
			}
			map = new Dictionary<string, object>();
			foreach (DictionaryEntry entry in other)
			{
				map[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = entry.Value;
			}
			return map;
		}

		/// <summary>
		/// The maps of a list field, skipping the items that are no maps; an empty list if the field is missing.
		/// </summary>
		public static List<Dictionary<string, object>> get_maps(IDictionary<string, object> data, string key)
		{
			List<Dictionary<string, object>> maps = new List<Dictionary<string, object>>();
			foreach (object item in get_items(data, key))
			{
				Dictionary<string, object> map = as_map(item);
				if (map != null)
				{
					maps.Add(map);
				}
			}
			return maps;
		}

		/// <summary>
		/// The strings of a list field; an empty list if the field is missing.
		/// </summary>
		public static List<string> get_strings(IDictionary<string, object> data, string key)
		{
			List<string> strings = new List<string>();
			foreach (object item in get_items(data, key))
			{
				if (item != null)
				{
					strings.Add(Convert.ToString(item, CultureInfo.InvariantCulture));
				}
			}
			return strings;
		}

		/// <summary>
		/// A text field; empty if missing.
		/// </summary>
		public static string get_string(IDictionary<string, object> data, string key)
		{
			object value;
			if (data == null || !data.TryGetValue(key, out value) || value == null)
			{
				return string.Empty;
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A whole-number field; 0 if missing.
		/// </summary>
		public static int get_int(IDictionary<string, object> data, string key)
		{
			return (int)get_double(data, key);
		}

		/// <summary>
		/// A number field as float; 0 if missing.
		/// </summary>
		public static float get_float(IDictionary<string, object> data, string key)
		{
			return (float)get_double(data, key);
		}

		/// <summary>
		/// A number field (the decoder gives long or double; the server may send a numeric string).
		/// </summary>
		public static double get_double(IDictionary<string, object> data, string key)
		{
			object value;
			if (data == null || !data.TryGetValue(key, out value) || value == null)
			{
				return 0;
			}
			string text = value as string;
			if (text != null)
			{
				double parsed;
				return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : 0;
			}
			try
			{
				return Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// A flag field: true, or a non-zero number, or the string "true" / "1".
		/// </summary>
		public static bool get_bool(IDictionary<string, object> data, string key)
		{
			object value;
			if (data == null || !data.TryGetValue(key, out value) || value == null)
			{
				return false;
			}
			if (value is bool)
			{
				return (bool)value;
			}
			string text = value as string;
			if (text != null)
			{
				return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
			}
			return get_double(data, key) != 0;
		}

		/// <summary>
		/// A date field in UTC: an ISO 8601 string, or seconds since 1970. The default date if missing or unreadable.
		/// </summary>
		public static DateTime get_date(IDictionary<string, object> data, string key)
		{
			object value;
			if (data == null || !data.TryGetValue(key, out value) || value == null)
			{
				return new DateTime();
			}
			if (value is DateTime)
			{
				return ((DateTime)value).ToUniversalTime();
			}
			string text = value as string;
			if (text != null)
			{
				DateTime parsed;
				if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out parsed))
				{
					return parsed;
				}
				return new DateTime();
			}
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(get_double(data, key));
		}

		/// <summary>
		/// The items of a list field; none if the field is missing or no list.
		/// </summary>
		private static IEnumerable get_items(IDictionary<string, object> data, string key)
		{
			object value;
			if (data == null || !data.TryGetValue(key, out value) || value is string)
			{
				return new object[0];
			}
			IEnumerable items = value as IEnumerable;
			return items ?? new object[0];
		}
	}
}
