using System;
using System.Collections;

/// <summary>
/// Carries the account requests of AccountsManager to the maker's account server and hands back its
/// answer. The server is reached through the maker's native plug-in, which is not part of this build,
/// so every request is answered at once with NETWORK_ERROR and no data, as when the server cannot be
/// reached.
/// </summary>
public static class AccountsApiRelay
{
	/// <summary>
	/// The outcome of an account request. SUCCESS is the only one that is no error, and every error is
	/// greater than it. ACCOUNT_NOT_EXISTS and ACCOUNT_DOESNT_EXIST are other names of ACCOUNT_NOT_FOUND.
	/// </summary>
	public enum ErrorCode
	{
		/// <summary>The request did what it asked.</summary>
		SUCCESS = 0,
		/// <summary>No account belongs to the given name or service id.</summary>
		ACCOUNT_NOT_FOUND = 1,
		/// <summary>Same as ACCOUNT_NOT_FOUND.</summary>
		ACCOUNT_NOT_EXISTS = ACCOUNT_NOT_FOUND,
		/// <summary>Same as ACCOUNT_NOT_FOUND.</summary>
		ACCOUNT_DOESNT_EXIST = ACCOUNT_NOT_FOUND,
		/// <summary>The user name is taken; the answer suggests a free one.</summary>
		USERNAME_IN_USE = 2,
		/// <summary>The request's data was missing or malformed.</summary>
		INVALID_DATA_ERROR = 3,
		/// <summary>The display name was refused.</summary>
		INVALID_NAME_ERROR = 4,
		/// <summary>The platform service did not sign the player in.</summary>
		SOCIAL_LOGIN_FAILED = 5,
		/// <summary>The request needs a signed-in account and there is none.</summary>
		NOT_LOGGED_IN = 6,
		/// <summary>The server could not be reached.</summary>
		NETWORK_ERROR = 7
	}

	/// <summary>
	/// Sends the request named by action with its parameters and calls back with the outcome and the
	/// answer's data (null unless SUCCESS). Without the native plug-in nothing is sent, and the callback
	/// gets NETWORK_ERROR before this returns.
	/// </summary>
	public static void send(string action, Hashtable parameters, Action<ErrorCode, Hashtable> callback)
	{
		DebugManager.log(LogLevel.LogDebug, "AccountsApiRelay: no server connection in this build, " + action + " not sent");
		if (callback != null)
		{
			callback(ErrorCode.NETWORK_ERROR, null);
		}
	}
}
