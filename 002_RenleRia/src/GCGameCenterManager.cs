using System;

/// <summary>
/// The player's Game Center sign-in. Game Center is reached through the maker's native iOS plug-in,
/// which is not part of this build, so the player is never signed in here.
/// </summary>
public static class GCGameCenterManager
{
	/// <summary>
	/// Raised when a Game Center sign-in completes; never raised without the plug-in.
	/// </summary>
	public static event Action on_login_complete_event;

	/// <summary>
	/// True while Game Center has a signed-in player; always false without the plug-in.
	/// </summary>
	public static bool IsLoggedIn { get; private set; }

	/// <summary>
	/// The signed-in player's Game Center id; empty when signed out.
	/// </summary>
	public static string UserID { get; private set; } = string.Empty;

	/// <summary>
	/// Asks Game Center to sign the player in. Without the plug-in the player stays signed out and
	/// on_login_complete_event is not raised.
	/// </summary>
	public static void login()
	{
		DebugManager.log(LogLevel.LogDebug, "GCGameCenterManager: Game Center is not available in this build, staying signed out");
		if (IsLoggedIn && on_login_complete_event != null)
		{
			on_login_complete_event();
		}
	}
}
