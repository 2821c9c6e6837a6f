using System;
using System.Collections;

/// <summary>
/// Carries the requests of GCCloudSaveManager to the cloud save server at Url and hands back its
/// answer. The server is reached through the maker's native plug-in, which is not part of this build,
/// so every request is answered at once with an error and no data, as when the server cannot be
/// reached.
/// </summary>
public static class CloudSaveApiRelay
{
	/// <summary>
	/// The error every request gets while there is no server connection.
	/// </summary>
	public const string NO_CONNECTION_ERROR = "No connection to the cloud save server.";

	private static string s_url = "gcs://cloud-save.example/V1/cloudsave.php";

	/// <summary>
	/// The address of the cloud save server; an empty value is ignored.
	/// </summary>
	public static string Url
	{
		get { return s_url; }
		set
		{
			if (!string.IsNullOrEmpty(value))
			{
				s_url = value;
			}
		}
	}

	/// <summary>
	/// Sends the request named by action with its parameters to Url and calls back with the error (null
	/// on success) and the answer's data. Without the native plug-in nothing is sent, and the callback
	/// gets NO_CONNECTION_ERROR before this returns.
	/// </summary>
	public static void send(string action, Hashtable parameters, Action<string, Hashtable> callback)
	{
		DebugManager.log(LogLevel.LogDebug, "CloudSaveApiRelay: no server connection in this build, " + action + " not sent to " + Url);
		if (callback != null)
		{
			callback(NO_CONNECTION_ERROR, null);
		}
	}
}
