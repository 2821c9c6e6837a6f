using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's analytics front. It starts once the player's id is known (initialize); from then on each tracked
/// event is written to the log. The analytics services behind it are not part of this build, so nothing is sent
/// anywhere. Events tracked before initialize are dropped, which is why callers that start early wait for
/// OnInitializedEvent.
/// </summary>
public class Metrics : Singleton<Metrics>
{
	/// <summary>
	/// Global data keys set by initialize.
	/// </summary>
	private const string USER_ID_KEY = "UserID";
	private const string NEW_PLAYER_KEY = "NewPlayer";

	/// <summary>
	/// Data that goes with every event (user id, new player, what the game adds with set_global_event_data).
	/// </summary>
	private readonly SortedDictionary<string, string> m_global_event_data = new SortedDictionary<string, string>();

	/// <summary>
	/// Raised once, when initialize has run.
	/// </summary>
	public static event Action OnInitializedEvent;

	/// <summary>
	/// True once initialize has run; events are logged only from then on.
	/// </summary>
	public bool Initialized { get; private set; }

	/// <summary>
	/// The global event data as a JSON object (keys sorted), as attached to feedback reports.
	/// </summary>
	public string GlobalEventDataJsonString
	{
		get { return m_global_event_data.to_json(); }
	}

	/// <summary>
	/// Starts metrics for the player; only the first call counts. Raises OnInitializedEvent.
	/// </summary>
	public static void initialize(string user_id, bool is_new_player)
	{
		Metrics metrics = Instance;
		if (metrics.Initialized)
		{
			DebugManager.log(LogLevel.LogWarning, "Metrics: already initialized, ignoring initialize for " + user_id);
			return;
		}

		metrics.m_global_event_data[USER_ID_KEY] = user_id ?? string.Empty;
		metrics.m_global_event_data[NEW_PLAYER_KEY] = is_new_player.ToString();
		metrics.Initialized = true;

		if (OnInitializedEvent != null)
		{
			OnInitializedEvent();
		}
	}

	/// <summary>
	/// Sets one value of the global event data (an empty or null value removes it).
	/// </summary>
	public void set_global_event_data(string key, string value)
	{
		if (string.IsNullOrEmpty(key))
		{
			return;
		}
		if (string.IsNullOrEmpty(value))
		{
			m_global_event_data.Remove(key);
		}
		else
		{
			m_global_event_data[key] = value;
		}
	}

	/// <summary>
	/// Tracks an event: it is logged. Before initialize it is dropped with a warning.
	/// </summary>
	public static void track_event(MetricEventData event_data)
	{
		Instance.record(event_data);
	}

	/// <summary>
	/// Tracks an event meant for development only: debug builds track it, release builds drop it.
	/// </summary>
	public static void track_event_debug(MetricEventData event_data)
	{
		if (Debug.isDebugBuild)
		{
			Instance.record(event_data);
		}
	}

	/// <summary>
	/// Logs the event with its data.
	/// </summary>
	private void record(MetricEventData event_data)
	{
		if (event_data == null)
		{
			return;
		}
		if (!Initialized)
		{
			DebugManager.log(LogLevel.LogWarning, "Metrics: not initialized, dropped event " + event_data.EventName);
			return;
		}

		DebugManager.log(LogLevel.LogMessage, "Metrics: " + event_data.EventName + "/" + event_data.Subtype1 + "/" + event_data.Subtype2 + " " + (event_data.Data ?? new Dictionary<string, string>()).to_json());
	}
}
