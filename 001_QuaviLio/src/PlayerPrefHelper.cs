using UnityEngine;

/// <summary>
/// Bools kept in PlayerPrefs as the ints 1 and 0; they reach disk when PlayerPrefs are saved.
/// </summary>
public static class PlayerPrefHelper
{
	/// <summary>
	/// Only a stored 1 reads as true; a missing key returns the default.
	/// </summary>
	public static bool load_bool(string key, bool default_value = false)
	{
		return PlayerPrefs.GetInt(key, default_value ? 1 : 0) == 1;
	}

	/// <summary>
	/// Stores true as 1 and false as 0.
	/// </summary>
	public static void save_bool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}
}
