using UnityEngine;

/// <summary>
/// The log of the game and of its plug-in layer, filtered by level: a message is written through the
/// engine's log when it is at least as severe as LogLevel (LogFatal the most severe, LogVerbose the
/// least); LogNone writes nothing. Fatal messages and errors go out as errors, warnings as warnings, the
/// rest as plain messages.
/// </summary>
public static class DebugManager
{
	/// <summary>
	/// The least severe level that is written. Warnings and worse until the game sets it.
	/// </summary>
	private static LogLevel s_log_level = LogLevel.LogWarning;

	/// <summary>
	/// The least severe level that is written (LogNone: nothing is).
	/// </summary>
	public static LogLevel LogLevel
	{
		get { return s_log_level; }
		set { s_log_level = value; }
	}

	/// <summary>
	/// The least severe level that is written.
	/// </summary>
	public static LogLevel get_log_level()
	{
		return s_log_level;
	}

	/// <summary>
	/// Sets the least severe level that is written.
	/// </summary>
	public static void set_log_level(LogLevel level)
	{
		s_log_level = level;
	}

	/// <summary>
	/// Writes the message when its level is at least as severe as LogLevel; the context is the object
	/// the log entry points at (may be null).
	/// </summary>
	public static void log(LogLevel level, object message, Object context = null)
	{
		if (level == LogLevel.LogNone || s_log_level == LogLevel.LogNone || level > s_log_level)
		{
			return;
		}

		switch (level)
		{
			case LogLevel.LogFatal:
			case LogLevel.LogError:
				Debug.LogError(message, context);
				break;
			case LogLevel.LogWarning:
				Debug.LogWarning(message, context);
				break;
			default:
				Debug.Log(message, context);
				break;
		}
	}
}
