using System;
using System.Collections;
using RenleRia.ApiActions.Internal;

/// <summary>
/// Carries the account requests of AccountsManager to the maker's account server (ACCOUNTS_PATH on the api
/// server, through ApiRelayAction) and hands back its answer. The server names its errors as ErrorCode does.
/// </summary>
public static class AccountsApiRelay
{
	private const string ACCOUNTS_PATH = "/accounts";
	private const string CODE_KEY = "code";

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
	/// answer's data: on an error the server's other fields (e.g. suggested_username), and null when no
	/// answer came (NETWORK_ERROR). Offline nothing is sent, and the callback gets NETWORK_ERROR before this
	/// returns.
	/// </summary>
	public static void send(string action, Hashtable parameters, Action<ErrorCode, Hashtable> callback)
	{
		if (!NetworkStateManager.isConnected)
		{
			answer(callback, ErrorCode.NETWORK_ERROR, null);
			return;
		}

		ApiRelayAction request = new ApiRelayAction(ApiRelayAction.api_url(ACCOUNTS_PATH), action, parameters);
		request.add_success_listener((GCBaseAction sender, object data) =>
		{
			answer(callback, ErrorCode.SUCCESS, data as Hashtable);
		});
		request.add_failure_listener((GCBaseAction sender, object error) =>
		{
			Hashtable server_error = error as Hashtable;
			ErrorCode code = ErrorCode.NETWORK_ERROR;
			if (server_error != null && (!Enum.TryParse(server_error[CODE_KEY] as string, out code) || code == ErrorCode.SUCCESS))
			{
				code = ErrorCode.INVALID_DATA_ERROR;
			}
			answer(callback, code, server_error);
		});
		request.run_action();
	}

	private static void answer(Action<ErrorCode, Hashtable> callback, ErrorCode error, Hashtable data)
	{
		if (callback != null)
		{
			callback(error, data);
		}
	}
}
