using System;

/// <summary>
/// The account adapter for Game Center, through GCGameCenterManager.
/// </summary>
public class GameCenterAccountAdapter : AccountAdapterBase
{
	/// <summary>
	/// GAME_CENTER.
	/// </summary>
	public override AccountServiceType ServiceType
	{
		get { return AccountServiceType.GAME_CENTER; }
	}

	/// <summary>
	/// Whether Game Center has a signed-in player.
	/// </summary>
	public override bool IsLoggedIn
	{
		get { return GCGameCenterManager.IsLoggedIn; }
	}

	/// <summary>
	/// The signed-in player's Game Center id.
	/// </summary>
	public override string UserId
	{
		get { return IsLoggedIn ? GCGameCenterManager.UserID : string.Empty; }
	}

	/// <summary>
	/// Asks Game Center to sign in, then reports whether a player is signed in.
	/// </summary>
	public override void login(bool interactive, Action<bool> on_complete)
	{
		GCGameCenterManager.login();
		if (on_complete != null)
		{
			on_complete(IsLoggedIn);
		}
	}

	/// <summary>
	/// Game Center has no sign-out of its own; the player signs out in the device's settings.
	/// </summary>
	public override void logout()
	{
		DebugManager.log(LogLevel.LogDebug, "Game Center is signed out in the device settings, not by the game");
	}
}
