using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the errors of this run: from initialize on (the loading scene's first frame), every logged error, failed
/// assertion and exception is written, time stamped and with its stack trace, to the file at SaveFilePath, which
/// feedback reports attach. Each run removes the file of the run before and writes one only when an error comes; it
/// holds at most MAX_ENTRIES errors.
/// </summary>
public class ErrorDisplay : Singleton<ErrorDisplay>
{
	/// <summary>
	/// The file's name in the persistent data folder.
	/// </summary>
	private const string SAVE_FILE_NAME = "ErrorDisplay.txt";

	/// <summary>
	/// How many errors a run writes; later ones are only counted.
	/// </summary>
	private const int MAX_ENTRIES = 200;

	private bool m_initialized = false;

	private int m_entry_count = 0;

	/// <summary>
	/// Full path of the file of this run's errors.
	/// </summary>
	public static string SaveFilePath
	{
		get { return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME); }
	}

	/// <summary>
	/// Removes the file of the run before and begins recording errors; only the first call counts.
	/// </summary>
	public void initialize()
	{
		if (m_initialized)
		{
			return;
		}
		m_initialized = true;
		m_entry_count = 0;

		try
		{
			if (File.Exists(SaveFilePath))
			{
				File.Delete(SaveFilePath);
			}
		}
		catch (IOException e)
		{
			Debug.LogWarning("ErrorDisplay: cannot remove " + SaveFilePath + ": " + e.Message);
		}

		Application.logMessageReceived += on_log_message_received_listener;
	}

	private void on_log_message_received_listener(string condition, string stack_trace, LogType type)
	{
		if (type != LogType.Error && type != LogType.Assert && type != LogType.Exception)
		{
			return;
		}
		m_entry_count++;
		if (m_entry_count > MAX_ENTRIES)
		{
			return;
		}

		string entry = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) + " " + type + ": " + condition + Environment.NewLine;
		if (!string.IsNullOrEmpty(stack_trace))
		{
			entry += stack_trace.TrimEnd() + Environment.NewLine;
		}
		try
		{
			File.AppendAllText(SaveFilePath, entry);
		}
		catch (IOException)
		{
			// A log handler must not log again: an error here would come back to it.
		}
	}
}
