using Debug = UnityEngine.Debug;

/// <summary>
/// The game's logger (not the engine's UnityEngine.Logger): messages, warnings and errors written
/// through the engine's log.
/// </summary>
public static class Logger
{
	/// <summary>
	/// Logs a message.
	/// </summary>
	public static void Log(string message)
	{
		Debug.Log(message);
	}

	/// <summary>
	/// Logs a warning.
	/// </summary>
	public static void logWarning(string message)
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
}
