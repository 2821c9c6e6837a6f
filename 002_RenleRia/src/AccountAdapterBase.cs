using System;

/// <summary>
/// Joins a platform sign-in service (Game Center, Google Play Games) to AccountsManager: the manager
/// signs the player in through it before it logs in or creates an account for that service.
/// </summary>
public abstract class AccountAdapterBase
{
	/// <summary>
	/// The service this adapter signs in with.
	/// </summary>
	public abstract AccountServiceType ServiceType { get; }

	/// <summary>
	/// True while the player is signed in to the service.
	/// </summary>
	public abstract bool IsLoggedIn { get; }

	/// <summary>
	/// The signed-in player's id on the service; empty when signed out.
	/// </summary>
	public abstract string UserId { get; }

	/// <summary>
	/// Signs the player in (interactive lets the service show its own screens) and calls back with
	/// whether the player is signed in afterwards.
	/// </summary>
	public abstract void login(bool interactive, Action<bool> on_complete);

	/// <summary>
	/// Signs the player out of the service.
	/// </summary>
	public abstract void logout();
}
