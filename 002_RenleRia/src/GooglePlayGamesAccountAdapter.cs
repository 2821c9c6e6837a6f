using System;

/// <summary>
/// The account adapter for Google Play Games, through GCGooglePlayGamesManager.
/// </summary>
public class GooglePlayGamesAccountAdapter : AccountAdapterBase
{
	/// <summary>
	/// GOOGLE.
	/// </summary>
	public override AccountServiceType ServiceType
	{
		get { return AccountServiceType.GOOGLE; }
	}

	/// <summary>
	/// Whether Google Play Games has a signed-in player.
	/// </summary>
	public override bool IsLoggedIn
	{
		get { return GCGooglePlayGamesManager.Instance.IsLoggedIn; }
	}

	/// <summary>
	/// The signed-in player's Google Play Games id.
	/// </summary>
	public override string UserId
	{
		get { return IsLoggedIn ? GCGooglePlayGamesManager.Instance.CurrentUser.Id : string.Empty; }
	}

	/// <summary>
	/// Asks Google Play Games to sign in, then reports whether a player is signed in.
	/// </summary>
	public override void login(bool interactive, Action<bool> on_complete)
	{
		GCGooglePlayGamesManager.Instance.login(interactive);
		if (on_complete != null)
		{
			on_complete(IsLoggedIn);
		}
	}

	/// <summary>
	/// Signs out of Google Play Games.
	/// </summary>
	public override void logout()
	{
		GCGooglePlayGamesManager.Instance.logout();
	}
}
