using System.Collections.Generic;

/// <summary>
/// Posts the game's leaderboard scores to the platform leaderboard services, named by their adapters
/// (e.g. "GooglePlayGamesLeaderboardsAdapter"), and opens their leaderboard screens. An adapter takes
/// scores only while the player is signed in to its service; the game posts its totals again when a
/// sign-in completes. The services are reached through the maker's plug-ins, which are not part of
/// this build, so no player is signed in and no score leaves the device.
/// </summary>
public static class LeaderboardsManager
{
	private const string GOOGLE_PLAY_GAMES_ADAPTER = "GooglePlayGamesLeaderboardsAdapter";

	private static bool s_initialized = false;

	/// <summary>
	/// Makes the manager ready for post_score.
	/// </summary>
	public static void initialize()
	{
		s_initialized = true;
	}

	/// <summary>
	/// Posts each leaderboard's score (by leaderboard id) to each named adapter whose service the player
	/// is signed in to; the others are skipped.
	/// </summary>
	public static void post_score(Dictionary<string, int> scores, List<string> adapter_names)
	{
		if (!s_initialized)
		{
			DebugManager.log(LogLevel.LogError, "LeaderboardsManager: post_score before initialize");
			return;
		}
		if (scores == null || adapter_names == null)
		{
			return;
		}
		foreach (string adapter_name in adapter_names)
		{
			if (!is_adapter_signed_in(adapter_name))
			{
				DebugManager.log(LogLevel.LogDebug, "LeaderboardsManager: " + adapter_name + " is not signed in, " + scores.Count + " score(s) not posted");
			}
		}
	}

	/// <summary>
	/// Opens the leaderboards screen of the named adapter, when the player is signed in to it.
	/// </summary>
	public static void show_leaderboards(string adapter_name)
	{
		if (!is_adapter_signed_in(adapter_name))
		{
			DebugManager.log(LogLevel.LogWarning, "LeaderboardsManager: " + adapter_name + " is not signed in, no leaderboards screen");
		}
	}

	/// <summary>
	/// Whether the player is signed in to the service behind the named adapter.
	/// </summary>
	private static bool is_adapter_signed_in(string adapter_name)
	{
		return adapter_name == GOOGLE_PLAY_GAMES_ADAPTER && GCGooglePlayGamesManager.Instance.IsLoggedIn;
	}
}
