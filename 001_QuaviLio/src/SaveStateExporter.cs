using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

/// <summary>
/// The save state as text: the file format of SaveSystem, the bytes that cloud save posts, and the
/// save file that feedback mails attach. The text is UTF-8 JSON with one object per value type,
/// {"int":{…},"float":{…},"double":{…},"string":{…}}, each mapping key to value, keys sorted.
/// </summary>
public static class SaveStateExporter
{
	/// <summary>
	/// Names of the four value groups in the text.
	/// </summary>
	private const string INT_GROUP = "int";
	private const string FLOAT_GROUP = "float";
	private const string DOUBLE_GROUP = "double";
	private const string STRING_GROUP = "string";

	/// <summary>
	/// A container's file is its name with this extension.
	/// </summary>
	private const string SAVE_FILE_EXTENSION = ".json";

	/// <summary>
	/// NaN and the infinities are written as the strings "NaN", "Infinity" and "-Infinity", which
	/// JSON numbers cannot hold. Text is escaped only where JSON requires it, so it stays readable in
	/// a feedback mail.
	/// </summary>
	private static readonly JsonSerializerOptions s_json_options = new JsonSerializerOptions
	{
		NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
		Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
	};

	/// <summary>
	/// The folder that holds the save files, Application.persistentDataPath.
	/// </summary>
	public static string get_save_file_directory()
	{
		return Application.persistentDataPath;
	}

	/// <summary>
	/// The path of the container's save file, which may not exist yet.
	/// </summary>
	public static string get_save_file_path(string container)
	{
		return Path.Combine(get_save_file_directory(), container + SAVE_FILE_EXTENSION);
	}

	/// <summary>
	/// Reads save text into one dictionary per value type. A missing group reads as empty. Returns
	/// false, with every dictionary null, when data is null, empty or not save text.
	/// </summary>
	public static bool load_game_state_from_data(byte[] data, out Dictionary<string, int> dictionary_int, out Dictionary<string, float> dictionary_float, out Dictionary<string, double> dictionary_double, out Dictionary<string, string> dictionary_string)
	{
		dictionary_int = null;
		dictionary_float = null;
		dictionary_double = null;
		dictionary_string = null;
		if (data == null || data.Length == 0)
		{
			return false;
		}
		try
		{
			Dictionary<string, JsonElement> groups = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(data, s_json_options);
			if (groups == null)
			{
				return false;
			}
			Dictionary<string, int> ints = read_group<int>(groups, INT_GROUP);
			Dictionary<string, float> floats = read_group<float>(groups, FLOAT_GROUP);
			Dictionary<string, double> doubles = read_group<double>(groups, DOUBLE_GROUP);
			Dictionary<string, string> strings = read_group<string>(groups, STRING_GROUP);
			dictionary_int = ints;
			dictionary_float = floats;
			dictionary_double = doubles;
			dictionary_string = strings;
			return true;
		}
		catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is NotSupportedException)
		{
			return false;
		}
	}

	/// <summary>
	/// SaveSystem's values as save text; values that are not an int, float, double or string are
	/// left out.
	/// </summary>
	internal static byte[] write_game_state(Dictionary<string, object> values)
	{
		SortedDictionary<string, int> ints = new SortedDictionary<string, int>(StringComparer.Ordinal);
		SortedDictionary<string, float> floats = new SortedDictionary<string, float>(StringComparer.Ordinal);
		SortedDictionary<string, double> doubles = new SortedDictionary<string, double>(StringComparer.Ordinal);
		SortedDictionary<string, string> strings = new SortedDictionary<string, string>(StringComparer.Ordinal);
		foreach (KeyValuePair<string, object> pair in values)
		{
			if (pair.Value is int) { ints[pair.Key] = (int)pair.Value; }
			else if (pair.Value is float) { floats[pair.Key] = (float)pair.Value; }
			else if (pair.Value is double) { doubles[pair.Key] = (double)pair.Value; }
			else if (pair.Value is string) { strings[pair.Key] = (string)pair.Value; }
		}
		Dictionary<string, object> groups = new Dictionary<string, object>
		{
			{ INT_GROUP, ints },
			{ FLOAT_GROUP, floats },
			{ DOUBLE_GROUP, doubles },
			{ STRING_GROUP, strings }
		};
		return JsonSerializer.SerializeToUtf8Bytes(groups, s_json_options);
	}

	/// <summary>
	/// The named group as a dictionary; empty when the group is missing. A group that is not an
	/// object of T values throws JsonException.
	/// </summary>
	private static Dictionary<string, T> read_group<T>(Dictionary<string, JsonElement> groups, string group_name)
	{
		JsonElement group;
		if (!groups.TryGetValue(group_name, out group))
		{
			return new Dictionary<string, T>();
		}
		Dictionary<string, T> values = group.Deserialize<Dictionary<string, T>>(s_json_options);
		if (values == null)
		{
			throw new JsonException(group_name + " is null");
		}
		return values;
	}
}
