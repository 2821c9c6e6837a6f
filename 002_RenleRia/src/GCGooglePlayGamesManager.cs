using System;

/// <summary>
/// The player's Google Play Games sign-in. Play Games is reached through the maker's Android plug-in,
/// which is not part of this build, so the player is never signed in here.
/// </summary>
public class GCGooglePlayGamesManager : Singleton<GCGooglePlayGamesManager>
{
	/// <summary>
	/// A Play Games player.
	/// </summary>
	public class Player
	{
		/// <summary>
		/// The player's Play Games id; empty for no player.
		/// </summary>
		public string Id { get; private set; }

		/// <summary>
		/// A player with the given id.
		/// </summary>
		public Player(string id)
		{
			Id = id ?? string.Empty;
		}
	}

	/// <summary>
	/// Raised when a sign-in completes with a signed-in player.
	/// </summary>
	public static event Action on_login_complete_event;

	/// <summary>
	/// The signed-in player; a player with an empty id when signed out.
	/// </summary>
	public Player CurrentUser { get; private set; } = new Player(string.Empty);

	/// <summary>
	/// True while a player is signed in; always false without the plug-in.
	/// </summary>
	public bool IsLoggedIn { get; private set; }

	/// <summary>
	/// Asks Play Games to sign the player in; interactive lets it show its sign-in screens. Without the
	/// plug-in the player stays signed out and on_login_complete_event is not raised.
	/// </summary>
	public void login(bool interactive)
	{
		DebugManager.log(LogLevel.LogDebug, "GCGooglePlayGamesManager: Google Play Games is not available in this build, staying signed out");
		if (IsLoggedIn && on_login_complete_event != null)
		{
			on_login_complete_event();
		}
	}

	/// <summary>
	/// Signs the player out.
	/// </summary>
	public void logout()
	{
		IsLoggedIn = false;
		CurrentUser = new Player(string.Empty);
	}
}
