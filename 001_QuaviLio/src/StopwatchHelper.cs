using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Debug = UnityEngine.Debug;

/// <summary>
/// Named timers for measuring how long start-up steps take: Start(name) starts one, Stop(name) stops
/// it and logs the time taken while stopwatch logging is on (a debug menu switch). An empty name stands
/// for the calling method ("Class.method"), so that a Start() and Stop() in one method pair up.
/// </summary>
public static class StopwatchHelper
{
	/// <summary>
	/// The running timers by name.
	/// </summary>
	private static readonly Dictionary<string, Stopwatch> s_stopwatches = new Dictionary<string, Stopwatch>();

	/// <summary>
	/// Whether Stop logs the time taken. Off until the debug menu turns it on.
	/// </summary>
	public static bool IsStopwatchLoggingEnabled { get; set; }

	/// <summary>
	/// Starts (or restarts) the timer of the given name; an empty name names it after the calling method.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void Start(string name = "")
	{
		string key = string.IsNullOrEmpty(name) ? Utility.get_qualified_function_name(1) : name;

		lock (s_stopwatches)
		{
			s_stopwatches[key] = Stopwatch.StartNew();
		}
	}

	/// <summary>
	/// Stops the timer of the given name (an empty name: the calling method's) and, while logging is on,
	/// logs the milliseconds since its Start, or a warning when no such timer was started.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void Stop(string name = "")
	{
		string key = string.IsNullOrEmpty(name) ? Utility.get_qualified_function_name(1) : name;

		Stopwatch stopwatch;
		lock (s_stopwatches)
		{
			if (s_stopwatches.TryGetValue(key, out stopwatch))
			{
				s_stopwatches.Remove(key);
			}
		}

		if (stopwatch == null)
		{
			if (IsStopwatchLoggingEnabled)
			{
				Debug.LogWarning("StopwatchHelper: '" + key + "' was stopped without being started.");
			}
			return;
		}

		stopwatch.Stop();
		double milliseconds = stopwatch.Elapsed.TotalMilliseconds;

		if (IsStopwatchLoggingEnabled)
		{
			Debug.Log("StopwatchHelper: " + key + " took " + milliseconds.ToString("0.00") + " ms");
		}
	}
}
