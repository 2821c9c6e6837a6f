using System.Globalization;
using UnityEngine;

/// <summary>
/// The load-test hook: the load-test harness starts the game and waits for the line that says the first scene has
/// drawn, with the seconds since start-up. The line goes to the log (on Android, the system log the harness reads).
/// </summary>
public static class GCLoadTestHandlerAndroid
{
	/// <summary>
	/// The start of the line the harness looks for.
	/// </summary>
	public const string FINISHED_LOADING_MARKER = "GCLoadTest: finished loading";

	/// <summary>
	/// Reports that the scene has finished loading.
	/// </summary>
	public static void finished_loading()
	{
		Debug.Log(FINISHED_LOADING_MARKER + " after " + Time.realtimeSinceStartup.ToString("0.000", CultureInfo.InvariantCulture) + " s");
	}
}
