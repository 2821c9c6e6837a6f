using System;
using System.Collections;
using System.Globalization;
using System.IO;
using RenleRia;
using UnityEngine;

/// <summary>
/// The hook of GCAutomation, the QA harness that plays the game unattended. The harness turns it on by putting its
/// settings file (GCAutomation.json, a JSON object) in the persistent data folder; its "game_specific" object holds
/// the game's own switches (e.g. "SalesEnabled"). While it is on, the game's progress lines go to GCAutomation.log
/// beside it, where the harness follows them. Without the file it is off and changes nothing.
/// </summary>
public class Automation : Singleton<Automation>
{
	private const string SETTINGS_FILE_NAME = "GCAutomation.json";
	private const string LOG_FILE_NAME = "GCAutomation.log";
	private const string GAME_SPECIFIC_KEY = "game_specific";

	/// <summary>
	/// The settings file read at start; null when automation is off.
	/// </summary>
	private Hashtable m_settings = null;

	/// <summary>
	/// Full path of the log file.
	/// </summary>
	private string m_log_path = null;

	/// <summary>
	/// Reads the harness's settings file, if there is one.
	/// </summary>
	public Automation()
	{
		string folder = Application.persistentDataPath;
		string settings_path = Path.Combine(folder, SETTINGS_FILE_NAME);
		m_log_path = Path.Combine(folder, LOG_FILE_NAME);

		if (!File.Exists(settings_path))
		{
			return;
		}

		try
		{
			m_settings = JSONUtility.decode_json(File.ReadAllText(settings_path)) as Hashtable;
		}
		catch (IOException e)
		{
			Debug.LogWarning("GCAutomation settings could not be read: " + e.Message);
		}

		if (m_settings == null)
		{
			Debug.LogWarning("GCAutomation settings file is not a JSON object; automation stays off.");
		}
	}

	/// <summary>
	/// True when the harness's settings file was found and read.
	/// </summary>
	public bool IsEnabled
	{
		get { return m_settings != null; }
	}

	/// <summary>
	/// Reads one of the harness's game-specific switches. True when automation is on and sets the key (value is
	/// then the switch); false otherwise, with value false.
	/// </summary>
	public bool game_specific_bool(string key, out bool value)
	{
		value = false;
		Hashtable game_specific = IsEnabled ? m_settings[GAME_SPECIFIC_KEY] as Hashtable : null;
		if (game_specific == null || key == null || !game_specific.ContainsKey(key))
		{
			return false;
		}

		object setting = game_specific[key];
		if (setting is bool flag)
		{
			value = flag;
			return true;
		}
		if (setting is string text)
		{
			if (bool.TryParse(text, out flag))
			{
				value = flag;
				return true;
			}
			double number;
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				value = number != 0.0;
				return true;
			}
			return false;
		}
		if (setting is int || setting is long || setting is double)
		{
			value = Convert.ToDouble(setting, CultureInfo.InvariantCulture) != 0.0;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Writes a progress line for the harness (time stamped, to GCAutomation.log and the console) while automation
	/// is on; nothing otherwise.
	/// </summary>
	public static void log(string message)
	{
		Automation automation = Instance;
		if (!automation.IsEnabled)
		{
			return;
		}

		string line = string.Format(CultureInfo.InvariantCulture, "[{0:yyyy-MM-dd HH:mm:ss.fff}] [{1:F3}] {2}",
			GCDateTime.Now, Time.realtimeSinceStartup, message);
		Debug.Log("[GCAutomation] " + message);
		try
		{
			File.AppendAllText(automation.m_log_path, line + Environment.NewLine);
		}
		catch (IOException e)
		{
			Debug.LogWarning("GCAutomation log could not be written: " + e.Message);
		}
	}
}
