/// <summary>
/// The answer to a login or account creation, as AccountsManager.on_account_login_event hands it on.
/// </summary>
public class AccountResponseInfo
{
	/// <summary>
	/// An answer with the given outcome; the token and the suggested name default to empty.
	/// </summary>
	public AccountResponseInfo(AccountsApiRelay.ErrorCode error_code, string session_token = "", string suggested_username = "")
	{
		ErrorCode = error_code;
		SessionToken = session_token ?? string.Empty;
		SuggestedUsername = suggested_username ?? string.Empty;
	}

	/// <summary>
	/// SUCCESS, or why the login or creation failed.
	/// </summary>
	public AccountsApiRelay.ErrorCode ErrorCode { get; private set; }

	/// <summary>
	/// The session token of the signed-in account; empty unless the login succeeded.
	/// </summary>
	public string SessionToken { get; private set; }

	/// <summary>
	/// A free user name the server suggests when the asked one is in use; empty otherwise.
	/// </summary>
	public string SuggestedUsername { get; private set; }
}
