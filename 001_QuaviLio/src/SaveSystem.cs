using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's save store. Typed values are kept in memory and written to one file per container
/// under Application.persistentDataPath by save_game_state; load_game_state reads them back. A key
/// holds one type at a time, and a get of another type returns the default. Bools are kept as the
/// ints 1 and 0, and dates as the ToBinary long in text form, as SaveSystemHelper stores them.
/// </summary>
public static class SaveSystem
{
	/// <summary>
	/// The container that the game saves to, and that load_game_state() and first use read.
	/// </summary>
	private const string GAME_CONTAINER = "CoinDozerSave";

	/// <summary>
	/// Values by key; each is an int, float, double or string.
	/// </summary>
	private static Dictionary<string, object> s_values = new Dictionary<string, object>();

	/// <summary>
	/// The save folder the values were read from; null until first use.
	/// </summary>
	private static string s_loaded_directory = null;

	/// <summary>
	/// Set when a value changes after the last write, so that a save that is not forced only writes
	/// when there is something new.
	/// </summary>
	private static bool s_is_dirty = false;

	/// <summary>
	/// The values, read from the game container on first use, so that reads made before anyone calls
	/// load_game_state still see the saved state. They are read again when the save folder changes,
	/// because the values belong to the folder they came from.
	/// </summary>
	private static Dictionary<string, object> Values
	{
		get
		{
			if (s_loaded_directory != SaveStateExporter.get_save_file_directory())
			{
				load_game_state();
			}
			return s_values;
		}
	}

	/// <summary>
	/// True when the key holds a value of any type.
	/// </summary>
	public static bool has_key(string key)
	{
		return !string.IsNullOrEmpty(key) && Values.ContainsKey(key);
	}

	/// <summary>
	/// Removes the key; a missing key is ignored.
	/// </summary>
	public static void delete_key(string key)
	{
		if (!string.IsNullOrEmpty(key) && Values.Remove(key))
		{
			s_is_dirty = true;
		}
	}

	/// <summary>
	/// Forgets every value and deletes the container's file, so the wipe holds even if the program
	/// ends before the next save.
	/// </summary>
	public static void delete_all(string container)
	{
		if (string.IsNullOrEmpty(container))
		{
			save_system_log("SaveSystem: delete_all: container is null or empty", LogLevel.LogError);
			return;
		}
		s_values = new Dictionary<string, object>();
		s_loaded_directory = SaveStateExporter.get_save_file_directory();
		s_is_dirty = false;
		try
		{
			File.Delete(SaveStateExporter.get_save_file_path(container));
		}
		catch (Exception e)
		{
			save_system_log("SaveSystem: delete_all: unable to delete the save of " + container + ": " + e.ToString(), LogLevel.LogError);
		}
	}

	/// <summary>
	/// The key's int, or the default when it holds none.
	/// </summary>
	public static int get_int(string key, int default_value)
	{
		return get_value<int>(key, default_value);
	}

	/// <summary>
	/// Stores an int under the key.
	/// </summary>
	public static void set_int(string key, int value)
	{
		set_value(key, value);
	}

	/// <summary>
	/// The key's float, or the default when it holds none.
	/// </summary>
	public static float get_float(string key, float default_value)
	{
		return get_value<float>(key, default_value);
	}

	/// <summary>
	/// Stores a float under the key.
	/// </summary>
	public static void set_float(string key, float value)
	{
		set_value(key, value);
	}

	/// <summary>
	/// The key's double, or the default when it holds none.
	/// </summary>
	public static double get_double(string key, double default_value)
	{
		return get_value<double>(key, default_value);
	}

	/// <summary>
	/// Stores a double under the key.
	/// </summary>
	public static void set_double(string key, double value)
	{
		set_value(key, value);
	}

	/// <summary>
	/// The key's string, or the default when it holds none.
	/// </summary>
	public static string get_string(string key, string default_value)
	{
		return get_value<string>(key, default_value);
	}

	/// <summary>
	/// Stores a string under the key; null is stored as the empty string.
	/// </summary>
	public static void set_string(string key, string value)
	{
		set_value(key, value ?? string.Empty);
	}

	/// <summary>
	/// Only a stored 1 reads as true, as in SaveSystemHelper.load_bool.
	/// </summary>
	public static bool get_bool(string key, bool default_value)
	{
		return get_int(key, default_value ? 1 : 0) == 1;
	}

	/// <summary>
	/// Stores true as 1 and false as 0.
	/// </summary>
	public static void set_bool(string key, bool value)
	{
		set_int(key, value ? 1 : 0);
	}

	/// <summary>
	/// A missing key, or text that is not a valid ToBinary long, returns the default.
	/// </summary>
	public static DateTime get_date(string key, DateTime default_value)
	{
		long date_long;
		if (!long.TryParse(get_string(key, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out date_long))
		{
			return default_value;
		}
		try
		{
			return DateTime.FromBinary(date_long);
		}
		catch (ArgumentException)
		{
			return default_value;
		}
	}

	/// <summary>
	/// Stores the date as its ToBinary long in text form, which keeps the DateTimeKind.
	/// </summary>
	public static void set_date(string key, DateTime value)
	{
		set_string(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Writes every value to the container's file and returns the bytes written, which are also what
	/// load_game_state(byte[]) and SaveStateExporter.load_game_state_from_data read. Without force
	/// nothing is written while no value has changed since the last write, and null is returned;
	/// null is also returned when the write fails. PlayerPrefs are saved after the file, so a legacy
	/// value that SaveSystemHelper moved over is only dropped from disk once the save holds it.
	/// </summary>
	public static byte[] save_game_state(string container, bool force)
	{
		if (string.IsNullOrEmpty(container))
		{
			save_system_log("SaveSystem: save_game_state: container is null or empty", LogLevel.LogError);
			return null;
		}
		Dictionary<string, object> values = Values;
		if (!force && !s_is_dirty)
		{
			PlayerPrefs.Save();
			return null;
		}
		byte[] data = SaveStateExporter.write_game_state(values);
		string path = SaveStateExporter.get_save_file_path(container);
		// Written beside the file and moved over it, so an interrupted write leaves the last save whole.
		string temp_path = path + ".tmp";
		try
		{
			File.WriteAllBytes(temp_path, data);
			File.Move(temp_path, path, true);
		}
		catch (Exception e)
		{
			save_system_log("SaveSystem: save_game_state: unable to write " + path + ": " + e.ToString(), LogLevel.LogError);
			return null;
		}
		s_is_dirty = false;
		PlayerPrefs.Save();
		return data;
	}

	/// <summary>
	/// Replaces the values in memory with the game container's file; with no file, the values are
	/// empty. An unreadable file is logged and read as empty. Values read from this folder and changed
	/// since, not saved yet, are newer than the file: then nothing is read.
	/// </summary>
	public static void load_game_state()
	{
		if (s_is_dirty && s_loaded_directory == SaveStateExporter.get_save_file_directory())
		{
			return;
		}
		s_values = new Dictionary<string, object>();
		s_loaded_directory = SaveStateExporter.get_save_file_directory();
		s_is_dirty = false;
		string path = SaveStateExporter.get_save_file_path(GAME_CONTAINER);
		if (!File.Exists(path))
		{
			return;
		}
		byte[] data;
		try
		{
			data = File.ReadAllBytes(path);
		}
		catch (Exception e)
		{
			save_system_log("SaveSystem: load_game_state: unable to read " + path + ": " + e.ToString(), LogLevel.LogError);
			return;
		}
		if (!read_values(data))
		{
			save_system_log("SaveSystem: load_game_state: " + path + " is not a valid save.", LogLevel.LogError);
		}
	}

	/// <summary>
	/// Replaces the values in memory with those in data, bytes that save_game_state returned. They
	/// count as changed, so the next save writes them. Invalid data is logged and changes nothing.
	/// </summary>
	public static void load_game_state(byte[] data)
	{
		// Makes sure the folder's file is not read over the loaded values later.
		Dictionary<string, object> values = Values;
		if (!read_values(data))
		{
			save_system_log("SaveSystem: load_game_state: the data is not a valid save.", LogLevel.LogError);
			return;
		}
		s_is_dirty = true;
	}

	/// <summary>
	/// Logs at the message level.
	/// </summary>
	public static void save_system_log(string message)
	{
		save_system_log(message, LogLevel.LogMessage);
	}

	/// <summary>
	/// Logs through DebugManager, which drops levels below its own.
	/// </summary>
	public static void save_system_log(string message, LogLevel level)
	{
		DebugManager.log(level, message);
	}

	/// <summary>
	/// Replaces s_values with the values in data; false, with s_values unchanged, if data is not a
	/// valid save.
	/// </summary>
	private static bool read_values(byte[] data)
	{
		Dictionary<string, int> ints;
		Dictionary<string, float> floats;
		Dictionary<string, double> doubles;
		Dictionary<string, string> strings;
		if (!SaveStateExporter.load_game_state_from_data(data, out ints, out floats, out doubles, out strings))
		{
			return false;
		}
		Dictionary<string, object> values = new Dictionary<string, object>();
		foreach (KeyValuePair<string, int> pair in ints) { values[pair.Key] = pair.Value; }
		foreach (KeyValuePair<string, float> pair in floats) { values[pair.Key] = pair.Value; }
		foreach (KeyValuePair<string, double> pair in doubles) { values[pair.Key] = pair.Value; }
		foreach (KeyValuePair<string, string> pair in strings) { values[pair.Key] = pair.Value; }
		s_values = values;
		return true;
	}

	/// <summary>
	/// The key's value if it holds a T, otherwise the default.
	/// </summary>
	private static T get_value<T>(string key, T default_value)
	{
		object value;
		if (string.IsNullOrEmpty(key) || !Values.TryGetValue(key, out value) || !(value is T))
		{
			return default_value;
		}
		return (T)value;
	}

	/// <summary>
	/// Stores the value; an empty key is logged and ignored. Storing the value a key already holds
	/// changes nothing.
	/// </summary>
	private static void set_value(string key, object value)
	{
		if (string.IsNullOrEmpty(key))
		{
			save_system_log("SaveSystem: set: key is null or empty", LogLevel.LogError);
			return;
		}
		Dictionary<string, object> values = Values;
		object old_value;
		if (values.TryGetValue(key, out old_value) && value.Equals(old_value))
		{
			return;
		}
		values[key] = value;
		s_is_dirty = true;
	}
}
