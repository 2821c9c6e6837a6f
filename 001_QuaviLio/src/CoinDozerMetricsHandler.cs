using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's side of Metrics (a scene object): keeps the global event data in step with the player's progress and
/// builds the progression snapshot that goes with purchases, videos, offer walls and feedback reports.
/// </summary>
public class CoinDozerMetricsHandler : MonoBehaviourSingleton<CoinDozerMetricsHandler>
{
	/// <summary>
	/// Key of the snapshot (a JSON object) in the dictionary build_progression_snapshot returns.
	/// </summary>
	public const string PROGRESSION_SNAPSHOT_KEY = "ProgressionSnapshot";

	/// <summary>
	/// Name of the remove-ads events.
	/// </summary>
	private const string REMOVE_ADS_EVENT_NAME = "RemoveAds";

	/// <summary>
	/// Sets the global event data now and again whenever the player's level changes.
	/// </summary>
	public void init()
	{
		Progression.on_level_change_event -= on_level_change_listener;
		Progression.on_level_change_event += on_level_change_listener;
		update_global_data();
	}

	/// <summary>
	/// Writes the player's present progress (level, XP, sessions, version) into the global event data.
	/// </summary>
	public void update_global_data()
	{
		Metrics metrics = Singleton<Metrics>.Instance;
		foreach (KeyValuePair<string, object> entry in fetch_progression_values())
		{
			metrics.set_global_event_data(entry.Key, System.Convert.ToString(entry.Value, CultureInfo.InvariantCulture));
		}
		if (AppInfo.Instance != null)
		{
			metrics.set_global_event_data("AppVersion", AppInfo.Instance.VersionString);
		}
	}

	/// <summary>
	/// A new dictionary holding the snapshot of the player's progress under "ProgressionSnapshot" (as a JSON
	/// object), plus a copy of extra_data when given. Callers add their own keys (Source, Value, Tag) to it.
	/// </summary>
	public static Dictionary<string, string> build_progression_snapshot(Dictionary<string, string> extra_data = null)
	{
		Dictionary<string, string> snapshot = extra_data != null ? new Dictionary<string, string>(extra_data) : new Dictionary<string, string>();
		snapshot[PROGRESSION_SNAPSHOT_KEY] = fetch_progression_values().to_json();
		return snapshot;
	}

	/// <summary>
	/// Tracks what the player did with a remove-ads offer (action "Displayed" or "Pressed") and where (source),
	/// with the progression snapshot and the extra data.
	/// </summary>
	public static void track_remove_ads_event(string action, string source, Dictionary<string, string> extra_data = null)
	{
		Dictionary<string, string> data = build_progression_snapshot(extra_data);
		data["Source"] = source ?? string.Empty;
		Metrics.track_event(new MetricEventData(REMOVE_ADS_EVENT_NAME, action, data));
	}

	/// <summary>
	/// The progress values, sorted by name: level and XP once Progression has loaded them, the sessions played
	/// and the whole seconds played on this install.
	/// </summary>
	private static SortedDictionary<string, object> fetch_progression_values()
	{
		SortedDictionary<string, object> values = new SortedDictionary<string, object>();
		Progression progression = MonoBehaviourSingleton<Progression>.Instance;
		if (progression != null && progression.HasLoadedXp)
		{
			values["Level"] = progression.CurrentLevel;
			values["XP"] = progression.CurrentXP;
			values["LevelProgressPercentage"] = progression.LevelProgressPercentage;
		}
		values["SessionsPlayed"] = SessionManager.num_sessions_played;
		values["SecondsInGame"] = (long)SessionManager.TotalSecondsInGame;
		return values;
	}

	private void on_level_change_listener(int new_level, int old_level)
	{
		update_global_data();
	}

	private void OnDestroy()
	{
		Progression.on_level_change_event -= on_level_change_listener;
	}
}
