using System;
using System.Collections;
using RenleRia.ApiActions.Internal;

/// <summary>
/// Carries the requests of GCCloudSaveManager to the cloud save server at Url (through ApiRelayAction)
/// and hands back its answer.
/// </summary>
public static class CloudSaveApiRelay
{
	/// <summary>
	/// The error a request gets while the device is offline, or when no answer came.
	/// </summary>
	public const string NO_CONNECTION_ERROR = "No connection to the cloud save server.";

	private const string CODE_KEY = "code";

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
	/// on success: the server's error code, or NO_CONNECTION_ERROR when no usable answer came) and the
	/// answer's data. Offline nothing is sent, and the callback gets NO_CONNECTION_ERROR before this returns.
	/// </summary>
	public static void send(string action, Hashtable parameters, Action<string, Hashtable> callback)
	{
		if (!NetworkStateManager.isConnected)
		{
			answer(callback, NO_CONNECTION_ERROR, null);
			return;
		}

		ApiRelayAction request = new ApiRelayAction(Url, action, parameters);
		request.add_success_listener((GCBaseAction sender, object data) =>
		{
			answer(callback, null, data as Hashtable);
		});
		request.add_failure_listener((GCBaseAction sender, object error) =>
		{
			Hashtable server_error = error as Hashtable;
			string code = server_error == null ? null : server_error[CODE_KEY] as string;
			answer(callback, string.IsNullOrEmpty(code) ? NO_CONNECTION_ERROR : code, null);
		});
		request.run_action();
	}

	private static void answer(Action<string, Hashtable> callback, string error, Hashtable data)
	{
		if (callback != null)
		{
			callback(error, data);
		}
	}
}
