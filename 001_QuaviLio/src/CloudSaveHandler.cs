/*
 * Keeps one cloud copy of the game save in step with the local save. It posts serialized save
 * bytes as Base64 under a fixed save type. On login or token renewal it requests the cloud header,
 * then loads and parses the latest save into four typed dictionaries. setup must run first: it
 * subscribes to the cloud, account and purchase events and creates the heartbeat stopwatch. load
 * replaces the local save with the parsed cloud data, or with the last posted bytes when no cloud
 * data is held.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public static class CloudSaveHandler
{
	/// <summary>
	/// Name of the heartbeat stopwatch that setup creates.
	/// </summary>
	private const string FORCED_SAVE_TIMER_IDENTIFIER = "CloudSaveHander.ForcePostTime";

	public const string SAVE_TYPE = "CloudSaveCoinDozer";

	public static readonly DateTime DEFAULT_DATE = new DateTime(1970, 1, 1, 0, 0, 0);

	/// <summary>
	/// Session token captured when a post is sent. A non-empty value means a post is in flight. It
	/// is cleared by the post success or failure listener, or at the start of the next post.
	/// </summary>
	private static string s_pending_token = string.Empty;

	/// <summary>
	/// The four dictionaries are filled together by parse_data and cleared together by
	/// clear_cloud_data. HasCloudData requires all four to be non-null.
	/// </summary>
	private static Dictionary<string, int> s_dictionary_int = null;

	private static Dictionary<string, float> s_dictionary_float = null;

	private static Dictionary<string, double> s_dictionary_double = null;

	private static Dictionary<string, string> s_dictionary_string = null;

	/// <summary>
	/// Bytes of the most recent post. load uses them only when no cloud data is held, then drops
	/// them.
	/// </summary>
	private static byte[] s_last_post_data = null;

	private static CyleBex.TimerStopwatch s_forced_post_timer = null;

	/// <summary>
	/// Set by a purchase so the next auto post check passes without waiting for the heartbeat. post
	/// clears it.
	/// </summary>
	private static bool s_force_post = false;

	/// <summary>
	/// Receives the number of available save states, or 0 when the header request fails.
	/// </summary>
	public static event Action<int> on_header_load_finished_event = null;

	public static event Action on_cloud_data_available_event = null;

	public static event Action on_cloud_data_load_failed_event = null;

	public static event Action on_load_begin_event = null;

	public static event Action on_load_complete_event = null;

	public static DateTime CloudDataSaveDate
	{
		get;
		private set;
	}

	public static double CloudDataSecondsInGame
	{
		get;
		private set;
	}

	public static int CloudDataPlayerXP
	{
		get;
		private set;
	}

	public static float CloudDataVersion
	{
		get;
		private set;
	}

	/// <summary>
	/// Set true when the header shows no saves or a save of the right type arrives. Set false on
	/// header failure, load failure, or a cloud version newer than the app.
	/// </summary>
	public static bool IsAutoPostSafe
	{
		get;
		private set;
	}

	public static bool IsHeaderUsable
	{
		get;
		private set;
	}

	public static bool IsRequestingHeader
	{
		get;
		private set;
	}

	public static bool IsAppVersionCurrent
	{
		get
		{
			// Version 0 means cleared or missing, and counts as current. For example, cloud 1.2
			// with app 1.3 gives true, while cloud 1.4 gives false.
			return CloudSaveHandler.CloudDataVersion <= 0f || CloudSaveHandler.CloudDataVersion <= AppInfo.Instance.Version;
		}
	}

	public static bool HasCloudData
	{
		get
		{
			return CloudSaveHandler.s_dictionary_int != null && CloudSaveHandler.s_dictionary_float != null && CloudSaveHandler.s_dictionary_double != null && CloudSaveHandler.s_dictionary_string != null;
		}
	}

	public static bool CanFetchData
	{
		get
		{
			// The literal unit test token is treated like no token, so fetching is disabled while
			// it is in use.
			return !string.IsNullOrEmpty(CloudSaveHandler.SessionToken) && CloudSaveHandler.SessionToken != "unit_test_session_token";
		}
	}

	public static string SessionToken
	{
		get
		{
			// Returns empty while logged out or while a token renewal is pending, which blocks
			// both post and fetch.
			if (!Singleton<AccountsManager>.Instance.IsLoggedIn || Singleton<AccountsManager>.Instance.RenewTokenPending)
			{
				return string.Empty;
			}
			return Singleton<AccountsManager>.Instance.SessionToken;
		}
	}

	public static bool PendingPost
	{
		get
		{
			if (string.IsNullOrEmpty(CloudSaveHandler.s_pending_token))
			{
				return false;
			}
			return true;
		}
	}

	public static bool IsAutoPostActive
	{
		get
		{
			if (CloudSaveHandler.PendingPost || !CloudSaveHandler.IsAutoPostSafe)
			{
				return false;
			}
			// Refuses to overwrite a cloud save that is further ahead. For example, cloud at 5000
			// seconds against local at 4000 returns false; XP is checked the same way.
			if (CloudSaveHandler.CloudDataSecondsInGame > TimeManager.TotalSecondsInGame)
			{
				return false;
			}
			if (CloudSaveHandler.CloudDataPlayerXP > MonoBehaviourSingleton<Progression>.Instance.CurrentXP)
			{
				return false;
			}
			if (CloudSaveHandler.s_force_post)
			{
				return true;
			}
			// Heartbeat: once the stopwatch reaches zero an auto post is allowed, and post resets
			// the stopwatch.
			if (CloudSaveHandler.s_forced_post_timer != null && CloudSaveHandler.s_forced_post_timer.TimeRemaining.TotalSeconds <= 0.0)
			{
				return true;
			}
			return false;
		}
	}

	public static int HeartbeatTimeRemaining
	{
		get
		{
			if (CloudSaveHandler.s_forced_post_timer != null)
			{
				return (int)CloudSaveHandler.s_forced_post_timer.TimeRemaining.TotalSeconds;
			}
			// Before setup has created the stopwatch, this reports the configured heartbeat length
			// in seconds.
			return ABVariables.CLOUD_SAVE_AUTO_POST_HEARTBEAT.Value;
		}
	}

	public static void clear_cloud_data()
	{
		CloudSaveHandler.s_dictionary_int = null;
		CloudSaveHandler.s_dictionary_float = null;
		CloudSaveHandler.s_dictionary_double = null;
		CloudSaveHandler.s_dictionary_string = null;
		CloudSaveHandler.CloudDataVersion = 0f;
		CloudSaveHandler.CloudDataSaveDate = CloudSaveHandler.DEFAULT_DATE;
		CloudSaveHandler.CloudDataSecondsInGame = 0.0;
		CloudSaveHandler.CloudDataPlayerXP = 0;
	}

	public static void post(byte[] serialized_bytes, bool force = false)
	{
		// force skips the auto post gate but not the null, version and token checks below.
		if (!CloudSaveHandler.IsAutoPostActive && !force)
		{
			return;
		}
		// The pending marker is cleared before the remaining checks, so an early return also drops
		// any post marked in flight.
		CloudSaveHandler.reset_pending();
		if (serialized_bytes == null || !CloudSaveHandler.IsAppVersionCurrent)
		{
			return;
		}
		if (string.IsNullOrEmpty(CloudSaveHandler.SessionToken))
		{
			return;
		}
		string text = Convert.ToBase64String(serialized_bytes);
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		// The dictionaries are cleared so load falls back to s_last_post_data. The metadata then
		// describes this post, so later IsAutoPostActive checks compare against it.
		CloudSaveHandler.clear_cloud_data();
		CloudSaveHandler.CloudDataVersion = AppInfo.Instance.Version;
		CloudSaveHandler.CloudDataSaveDate = TimeManager.DeviceDate;
		CloudSaveHandler.CloudDataSecondsInGame = TimeManager.TotalSecondsInGame;
		CloudSaveHandler.CloudDataPlayerXP = MonoBehaviourSingleton<Progression>.Instance.CurrentXP;
		CloudSaveHandler.s_last_post_data = serialized_bytes;
		// Marks the post in flight. PendingPost blocks further auto posts and load until a post
		// listener calls reset_pending.
		CloudSaveHandler.s_pending_token = CloudSaveHandler.SessionToken;
		CloudSaveHandler.s_force_post = false;
		if (CloudSaveHandler.s_forced_post_timer != null)
		{
			CloudSaveHandler.s_forced_post_timer.reset();
		}
		GCCloudSaveManager.post_state(SAVE_TYPE, text);
	}

	public static void fetch_new_cloud_data()
	{
		if (!CloudSaveHandler.CanFetchData)
		{
			return;
		}
		// Prevents overlapping header requests. The header success and failure listeners clear the
		// flag.
		if (CloudSaveHandler.IsRequestingHeader)
		{
			return;
		}
		CloudSaveHandler.IsRequestingHeader = true;
		GCCloudSaveManager.load_header();
	}

	public static void load()
	{
		// Does nothing while a post is in flight, or when there are neither parsed cloud data nor
		// last posted bytes.
		if (CloudSaveHandler.PendingPost || (!CloudSaveHandler.HasCloudData && CloudSaveHandler.s_last_post_data == null))
		{
			return;
		}
		if (CloudSaveHandler.on_load_begin_event != null)
		{
			CloudSaveHandler.on_load_begin_event();
		}
		// The local save is deleted first so that keys absent from the incoming data do not
		// survive.
		SaveSystem.delete_all("CoinDozerSave");
		if (CloudSaveHandler.HasCloudData)
		{
			CloudSaveHandler.load_cloud_data();
			// Cloud values are written key by key and then saved. The last post path instead hands
			// the raw bytes to SaveSystem.load_game_state.
			SaveSystem.save_game_state("CoinDozerSave", true);
		}
		else
		{
			CloudSaveHandler.load_last_post_data();
		}
		// Time state is reset after the save has been replaced, before listeners hear that the
		// load is complete.
		Singleton<TimeManager>.Instance.set_time();
		if (CloudSaveHandler.on_load_complete_event != null)
		{
			CloudSaveHandler.on_load_complete_event();
		}
	}

	public static void setup()
	{
		StopwatchHelper.Start(string.Empty);
		GCCloudSaveManager.OnSaveStatePostSuccessEvent += CloudSaveHandler.on_save_state_post_success_listener;
		GCCloudSaveManager.OnSaveStatePostFailedEvent += CloudSaveHandler.on_save_state_post_failed_listener;
		GCCloudSaveManager.OnHeaderInfoLoadSuccessEvent += CloudSaveHandler.on_header_info_load_success_listener;
		GCCloudSaveManager.OnHeaderInfoLoadFailedEvent += CloudSaveHandler.on_header_info_load_failed_listener;
		GCCloudSaveManager.OnSaveStateLoadSuccessEvent += CloudSaveHandler.on_save_state_load_success_listener;
		GCCloudSaveManager.OnSaveStateLoadFailedEvent += CloudSaveHandler.on_save_state_load_failed_listener;
		AccountsManager.on_account_login_event += CloudSaveHandler.on_account_login_listener;
		AccountsManager.on_account_renew_token_finished_event += CloudSaveHandler.on_account_renew_token_finished_listener;
		IAPManager.on_purchase_successful_event += CloudSaveHandler.on_purchase_successful_listener;
		// The stopwatch runs for the configured heartbeat seconds and is what IsAutoPostActive and
		// HeartbeatTimeRemaining read.
		CloudSaveHandler.s_forced_post_timer = CyleBex.TimerManager.add_stopwatch_timer(FORCED_SAVE_TIMER_IDENTIFIER, TimeSpan.FromSeconds((double)ABVariables.CLOUD_SAVE_AUTO_POST_HEARTBEAT.Value), default(TimeSpan), false, true, false);
		StopwatchHelper.Stop(string.Empty);
	}

	private static void on_purchase_successful_listener(IAPOffer obj)
	{
		CloudSaveHandler.s_force_post = true;
	}

	private static void load_cloud_data()
	{
		foreach (KeyValuePair<string, int> keyValuePair in CloudSaveHandler.s_dictionary_int)
		{
			SaveSystem.set_int(keyValuePair.Key, keyValuePair.Value);
		}
		foreach (KeyValuePair<string, float> keyValuePair2 in CloudSaveHandler.s_dictionary_float)
		{
			SaveSystem.set_float(keyValuePair2.Key, keyValuePair2.Value);
		}
		foreach (KeyValuePair<string, double> keyValuePair3 in CloudSaveHandler.s_dictionary_double)
		{
			SaveSystem.set_double(keyValuePair3.Key, keyValuePair3.Value);
		}
		foreach (KeyValuePair<string, string> keyValuePair4 in CloudSaveHandler.s_dictionary_string)
		{
			SaveSystem.set_string(keyValuePair4.Key, keyValuePair4.Value);
		}
	}

	private static void load_last_post_data()
	{
		SaveSystem.load_game_state(CloudSaveHandler.s_last_post_data);
		CloudSaveHandler.s_last_post_data = null;
	}

	private static void reset_pending()
	{
		CloudSaveHandler.s_pending_token = string.Empty;
	}

	private static bool parse_data(string data)
	{
		// Cleared first, so every failure path leaves HasCloudData false, except the version check
		// below.
		CloudSaveHandler.clear_cloud_data();
		byte[] save_bytes = null;
		try
		{
			save_bytes = Convert.FromBase64String(data);
		}
		catch (Exception)
		{
			return false;
		}
		if (save_bytes == null)
		{
			return false;
		}
		if (save_bytes.Length == 0)
		{
			return false;
		}
		// The out parameters write straight into the static dictionaries, so a failed export is
		// cleared again.
		if (!SaveStateExporter.load_game_state_from_data(save_bytes, out CloudSaveHandler.s_dictionary_int, out CloudSaveHandler.s_dictionary_float, out CloudSaveHandler.s_dictionary_double, out CloudSaveHandler.s_dictionary_string))
		{
			CloudSaveHandler.clear_cloud_data();
			return false;
		}
		double play_time_seconds;
		// A save without the play time key is rejected.
		if (!CloudSaveHandler.s_dictionary_double.TryGetValue("TimeManager::PlayTimeSeconds", out play_time_seconds))
		{
			CloudSaveHandler.clear_cloud_data();
			return false;
		}
		string save_key = GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerXp);
		// A missing XP key gives 0 and a missing version gives 0f, which IsAppVersionCurrent
		// treats as current.
		CloudSaveHandler.CloudDataPlayerXP = (CloudSaveHandler.s_dictionary_int.ContainsKey(save_key) ? CloudSaveHandler.s_dictionary_int[save_key] : 0);
		CloudSaveHandler.CloudDataVersion = ((!CloudSaveHandler.s_dictionary_float.ContainsKey("Main.AppVersion")) ? 0f : CloudSaveHandler.s_dictionary_float["Main.AppVersion"]);
		CloudSaveHandler.CloudDataSecondsInGame = play_time_seconds;
		// When the cloud version is newer, the dictionaries stay set, so HasCloudData remains
		// true. Auto posting is disabled, and the false result makes the load listener report
		// failure.
		if (CloudSaveHandler.CloudDataVersion > AppInfo.Instance.Version)
		{
			CloudSaveHandler.IsAutoPostSafe = false;
			return false;
		}
		return true;
	}

	private static void on_account_login_listener(AccountResponseInfo response)
	{
		// Errors are compared by enum order, so any code above None, or an empty token, skips the
		// fetch.
		if (response.ErrorCode > AccountsError.None || string.IsNullOrEmpty(response.SessionToken))
		{
			return;
		}
		CloudSaveHandler.fetch_new_cloud_data();
	}

	private static void on_account_renew_token_finished_listener(bool success)
	{
		if (!success)
		{
			return;
		}
		CloudSaveHandler.fetch_new_cloud_data();
	}

	private static void on_save_state_post_success_listener()
	{
		if (Debug.isDebugBuild)
		{
			StatusMessage.show_message(string.Format("[7CFC00]Cloud Save Posted.", new object[0]), 3f, false, false);
		}
		CloudSaveHandler.reset_pending();
	}

	private static void on_save_state_post_failed_listener(string error)
	{
		if (Debug.isDebugBuild)
		{
			StatusMessage.show_message(string.Format("[8B0000]Cloud Save Failed to Post.", new object[0]), 3f, false, false);
		}
		CloudSaveHandler.reset_pending();
	}

	private static void on_header_info_load_success_listener()
	{
		// Ignores header results that were not requested through fetch_new_cloud_data.
		if (!CloudSaveHandler.IsRequestingHeader)
		{
			return;
		}
		int count = GCCloudSaveManager.get_available_save_states(SAVE_TYPE).Count;
		CloudSaveHandler.IsHeaderUsable = (count > 0);
		if (CloudSaveHandler.IsHeaderUsable)
		{
			GCCloudSaveManager.load_latest_save_state(SAVE_TYPE);
		}
		else
		{
			// With no saves on the server there is nothing to overwrite, so auto posting is
			// allowed.
			CloudSaveHandler.IsAutoPostSafe = true;
		}
		CloudSaveHandler.IsRequestingHeader = false;
		if (CloudSaveHandler.on_header_load_finished_event != null)
		{
			CloudSaveHandler.on_header_load_finished_event(count);
		}
	}

	private static void on_header_info_load_failed_listener(string error)
	{
		if (!CloudSaveHandler.IsRequestingHeader)
		{
			return;
		}
		CloudSaveHandler.IsRequestingHeader = false;
		CloudSaveHandler.IsAutoPostSafe = false;
		if (CloudSaveHandler.on_header_load_finished_event != null)
		{
			CloudSaveHandler.on_header_load_finished_event(0);
		}
	}

	public static void on_save_state_load_success_listener(CloudSaveInfo save_info, string data)
	{
		// A save of another type goes through the failure path, which disables auto posting.
		if (save_info.SaveType != SAVE_TYPE)
		{
			CloudSaveHandler.on_save_state_load_failed_listener("Save Type Invalid.");
			return;
		}
		// Set true before parsing. A parse failure routes to the failure listener, which sets it
		// false again.
		CloudSaveHandler.IsAutoPostSafe = true;
		if (!CloudSaveHandler.parse_data(data))
		{
			CloudSaveHandler.on_save_state_load_failed_listener("Data parse failed.");
			return;
		}
		DateTime unix_EPOCH = DateTimeUtilities.UNIX_EPOCH;
		// The timestamp is seconds since the Unix epoch, so 86400 gives 2 January 1970.
		CloudSaveHandler.CloudDataSaveDate = unix_EPOCH.AddSeconds((double)save_info.Timestamp);
		if (CloudSaveHandler.on_cloud_data_available_event != null)
		{
			CloudSaveHandler.on_cloud_data_available_event();
		}
	}

	private static void on_save_state_load_failed_listener(string error)
	{
		// Any load failure disables auto posting until a later header or load success sets it
		// again.
		CloudSaveHandler.IsAutoPostSafe = false;
		if (CloudSaveHandler.on_cloud_data_load_failed_event != null)
		{
			CloudSaveHandler.on_cloud_data_load_failed_event();
		}
	}
}
