using System;
using UnityEngine;

/// <summary>
/// Logging shortcuts of the game's loaders and test presets, written through the engine's log.
/// </summary>
public static class LogUtil
{
	/// <summary>
	/// Logs a warning.
	/// </summary>
	public static void LogWarning(string message)
	{
		Debug.LogWarning(message);
	}

	/// <summary>
	/// Logs an error.
	/// </summary>
	public static void logError(string message)
	{
		Debug.LogError(message);
	}

	/// <summary>
	/// Logs an exception (not thrown: the caller goes on).
	/// </summary>
	public static void logException(Exception exception)
	{
		Debug.LogException(exception);
	}
}
