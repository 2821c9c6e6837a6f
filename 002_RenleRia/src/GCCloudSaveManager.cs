using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The signed-in account's save states on the cloud save server, through CloudSaveApiRelay: loads
/// their headers, loads the latest state of a save type and posts new states. Every outcome is told
/// through the events. Without a server connection every request fails, so there is no cloud data.
/// </summary>
public static class GCCloudSaveManager
{
	private const string ACTION_LOAD_HEADER = "load_header";
	private const string ACTION_LOAD_STATE = "load_state";
	private const string ACTION_POST_STATE = "post_state";

	private const string SESSION_TOKEN_KEY = "session_token";
	private const string HEADER_KEY = "header";
	private const string SAVE_TYPE_KEY = "save_type";
	private const string SAVE_ID_KEY = "save_id";
	private const string TIMESTAMP_KEY = "timestamp";
	private const string APP_VERSION_KEY = "app_version";
	private const string DATA_KEY = "data";

	/// <summary>Raised when the headers were loaded into header.</summary>
	public static event Action OnHeaderInfoLoadSuccessEvent;

	/// <summary>Raised with the error when the headers could not be loaded.</summary>
	public static event Action<string> OnHeaderInfoLoadFailedEvent;

	/// <summary>Raised with the header and the data (base64 text) of a loaded save state.</summary>
	public static event Action<CloudSaveInfo, string> OnSaveStateLoadSuccessEvent;

	/// <summary>Raised with the error when a save state could not be loaded.</summary>
	public static event Action<string> OnSaveStateLoadFailedEvent;

	/// <summary>Raised when a posted save state was stored.</summary>
	public static event Action OnSaveStatePostSuccessEvent;

	/// <summary>Raised with the error when a save state could not be posted.</summary>
	public static event Action<string> OnSaveStatePostFailedEvent;

	/// <summary>
	/// The headers of the last load, by save type, newest first; empty until a load succeeds.
	/// </summary>
	public static readonly Dictionary<string, List<CloudSaveInfo>> header = new Dictionary<string, List<CloudSaveInfo>>();

	/// <summary>
	/// The headers of the last load (the same table as header).
	/// </summary>
	public static Dictionary<string, List<CloudSaveInfo>> get_header()
	{
		return header;
	}

	/// <summary>
	/// The loaded headers of a save type, newest first; an empty list when there are none.
	/// </summary>
	public static List<CloudSaveInfo> get_available_save_states(string save_type)
	{
		List<CloudSaveInfo> states;
		if (save_type == null || !header.TryGetValue(save_type, out states))
		{
			return new List<CloudSaveInfo>();
		}
		return states;
	}

	/// <summary>
	/// Loads the headers of the account's save states into header.
	/// </summary>
	public static void load_header()
	{
		CloudSaveApiRelay.send(ACTION_LOAD_HEADER, session_parameters(), (string error, Hashtable data) =>
		{
			ArrayList entries = data == null ? null : data[HEADER_KEY] as ArrayList;
			if (error != null || entries == null)
			{
				raise(OnHeaderInfoLoadFailedEvent, error ?? "Header missing from the answer.");
				return;
			}
			read_header(entries);
			if (OnHeaderInfoLoadSuccessEvent != null)
			{
				OnHeaderInfoLoadSuccessEvent();
			}
		});
	}

	/// <summary>
	/// Loads the newest save state of a save type; fails at once when no header of that type is loaded.
	/// </summary>
	public static void load_latest_save_state(string save_type)
	{
		List<CloudSaveInfo> states = get_available_save_states(save_type);
		if (states.Count == 0)
		{
			raise(OnSaveStateLoadFailedEvent, "No save state of type " + save_type + ".");
			return;
		}

		CloudSaveInfo latest = states[0];
		Hashtable parameters = session_parameters();
		parameters[SAVE_ID_KEY] = latest.SaveId;
		CloudSaveApiRelay.send(ACTION_LOAD_STATE, parameters, (string error, Hashtable data) =>
		{
			string state = data == null ? null : data[DATA_KEY] as string;
			if (error != null || state == null)
			{
				raise(OnSaveStateLoadFailedEvent, error ?? "Save state data missing from the answer.");
				return;
			}
			if (OnSaveStateLoadSuccessEvent != null)
			{
				OnSaveStateLoadSuccessEvent(latest, state);
			}
		});
	}

	/// <summary>
	/// Posts a save state (base64 text) of a save type.
	/// </summary>
	public static void post_state(string save_type, string data)
	{
		Hashtable parameters = session_parameters();
		parameters[SAVE_TYPE_KEY] = save_type;
		parameters[DATA_KEY] = data;
		CloudSaveApiRelay.send(ACTION_POST_STATE, parameters, (string error, Hashtable answer) =>
		{
			if (error != null)
			{
				raise(OnSaveStatePostFailedEvent, error);
				return;
			}
			if (OnSaveStatePostSuccessEvent != null)
			{
				OnSaveStatePostSuccessEvent();
			}
		});
	}

	/// <summary>
	/// Replaces header with the entries of a header answer; entries without a save type are skipped.
	/// </summary>
	private static void read_header(ArrayList entries)
	{
		header.Clear();
		foreach (object entry in entries)
		{
			Hashtable values = entry as Hashtable;
			string save_type = values == null ? null : values[SAVE_TYPE_KEY] as string;
			if (string.IsNullOrEmpty(save_type))
			{
				continue;
			}
			long timestamp;
			float app_version;
			long.TryParse(Convert.ToString(values[TIMESTAMP_KEY]), out timestamp);
			float.TryParse(Convert.ToString(values[APP_VERSION_KEY], System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out app_version);
			if (!header.ContainsKey(save_type))
			{
				header[save_type] = new List<CloudSaveInfo>();
			}
			header[save_type].Add(new CloudSaveInfo(save_type, Convert.ToString(values[SAVE_ID_KEY]), timestamp, app_version));
		}
		foreach (List<CloudSaveInfo> states in header.Values)
		{
			states.Sort((CloudSaveInfo a, CloudSaveInfo b) => b.Timestamp.CompareTo(a.Timestamp));
		}
	}

	/// <summary>
	/// The parameters that name the signed-in account's session.
	/// </summary>
	private static Hashtable session_parameters()
	{
		Hashtable parameters = new Hashtable();
		parameters[SESSION_TOKEN_KEY] = AccountsManager.Instance.SessionToken;
		return parameters;
	}

	/// <summary>
	/// Raises a failure event with its error.
	/// </summary>
	private static void raise(Action<string> failure_event, string error)
	{
		if (failure_event != null)
		{
			failure_event(error);
		}
	}
}
