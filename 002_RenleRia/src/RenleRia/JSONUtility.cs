using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LitJson;

namespace RenleRia
{
	/// <summary>
	/// The plug-in layer's JSON reader and writer, done with LitJson. Objects come back as Hashtable and arrays as
	/// ArrayList (or, for callers that ask, Dictionary&lt;string, object&gt; and List&lt;object&gt;); strings stay
	/// strings, true/false are bools, numbers are int, long or double as written. Text that is not JSON gives null.
	/// </summary>
	public static class JSONUtility
	{
		/// <summary>
		/// Reads a JSON text into Hashtable/ArrayList/string/number/bool values; null for null, empty or malformed
		/// text.
		/// </summary>
		public static object decode_json(string json)
		{
			return decode(json, false);
		}

		/// <summary>
		/// Writes a value as compact JSON: dictionaries (Hashtable, Dictionary) become objects with their keys as
		/// text, other collections become arrays, numbers, bools and strings stay as they are, dates are written in
		/// the round-trip format and anything else as its ToString(). Null gives "null".
		/// </summary>
		public static string encode_json(object value)
		{
			JsonWriter writer = new JsonWriter();
			write_value(writer, value, 0);
			return writer.ToString();
		}

		/// <summary>
		/// Reads a JSON text as decode_json does; with generic_shapes objects are Dictionary&lt;string, object&gt;
		/// and arrays List&lt;object&gt; instead of Hashtable and ArrayList.
		/// </summary>
		internal static object decode(string json, bool generic_shapes)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}

			try
			{
				JsonReader reader = new JsonReader(json);
				if (!reader.Read())
				{
					return null;
				}

				object value = read_value(reader, generic_shapes);

				// Anything after the first complete value means the text was not one JSON value.
				if (reader.Read() && !reader.EndOfJson)
				{
					return null;
				}

				return value;
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>
		/// Builds the value that starts at the reader's current token, consuming its whole subtree.
		/// </summary>
		private static object read_value(JsonReader reader, bool generic_shapes)
		{
			switch (reader.Token)
			{
				case JsonToken.ObjectStart:
				{
					IDictionary table = generic_shapes ? (IDictionary)new Dictionary<string, object>() : new Hashtable();
					while (reader.Read() && reader.Token != JsonToken.ObjectEnd)
					{
						string key = (string)reader.Value;
						reader.Read();
						table[key] = read_value(reader, generic_shapes);
					}
					return table;
				}
				case JsonToken.ArrayStart:
				{
					IList list = generic_shapes ? (IList)new List<object>() : new ArrayList();
					while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
					{
						list.Add(read_value(reader, generic_shapes));
					}
					return list;
				}
				case JsonToken.Null:
					return null;
				case JsonToken.Int:
				case JsonToken.Long:
				case JsonToken.Double:
				case JsonToken.String:
				case JsonToken.Boolean:
					return reader.Value;
				default:
					throw new JsonException("Unexpected JSON token " + reader.Token);
			}
		}

		/// <summary>
		/// Writes one value; depth guards against a collection that contains itself.
		/// </summary>
		private static void write_value(JsonWriter writer, object value, int depth)
		{
			if (depth > 64)
			{
				throw new InvalidOperationException("JSON value nested too deeply (does it contain itself?)");
			}

			switch (value)
			{
				case null:
					writer.Write((string)null);
					return;
				case string text:
					writer.Write(text);
					return;
				case bool flag:
					writer.Write(flag);
					return;
				case char character:
					writer.Write(character.ToString());
					return;
				case Enum enum_value:
					writer.Write(enum_value.ToString());
					return;
				case int int_value:
					writer.Write(int_value);
					return;
				case long long_value:
					writer.Write(long_value);
					return;
				case short _:
				case byte _:
				case sbyte _:
				case ushort _:
				case uint _:
					writer.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture));
					return;
				case ulong ulong_value:
					writer.Write(ulong_value);
					return;
				case float float_value:
					// Through decimal, so 0.1f is written as 0.1 and not as the double nearest to the float.
					if (float.IsNaN(float_value) || float.IsInfinity(float_value))
					{
						writer.Write((string)null);
					}
					else
					{
						writer.Write((double)(decimal)float_value);
					}
					return;
				case double double_value:
					if (double.IsNaN(double_value) || double.IsInfinity(double_value))
					{
						writer.Write((string)null);
					}
					else
					{
						writer.Write(double_value);
					}
					return;
				case decimal decimal_value:
					writer.Write(decimal_value);
					return;
				case DateTime date:
					writer.Write(date.ToString("o", CultureInfo.InvariantCulture));
					return;
				case IDictionary dictionary:
					writer.WriteObjectStart();
					foreach (DictionaryEntry entry in dictionary)
					{
						writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
						write_value(writer, entry.Value, depth + 1);
					}
					writer.WriteObjectEnd();
					return;
				case IEnumerable items:
					writer.WriteArrayStart();
					foreach (object item in items)
					{
						write_value(writer, item, depth + 1);
					}
					writer.WriteArrayEnd();
					return;
				default:
					writer.Write(value.ToString());
					return;
			}
		}
	}
}
