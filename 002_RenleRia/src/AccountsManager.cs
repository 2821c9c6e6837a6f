using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's account on the maker's account server (the GCID account): login, account creation,
/// session token renewal, session start, display name and logout, each through AccountsApiRelay, and
/// the platform sign-in services through their account adapters. Every outcome is told through the
/// static events. Without a server connection every request fails, so the player stays signed out.
/// </summary>
public class AccountsManager : Singleton<AccountsManager>
{
	private const string UNIT_TEST_SESSION_TOKEN = "unit_test_session_token";

	private const string ACTION_LOGIN = "login";
	private const string ACTION_CREATE_ACCOUNT = "create_account";
	private const string ACTION_RENEW_TOKEN = "renew_token";
	private const string ACTION_START_SESSION = "start_session";
	private const string ACTION_SET_DISPLAY_NAME = "set_display_name";
	private const string ACTION_DETACH_SERVICES = "detach_services";

	private const string GC_ID_KEY = "gc_id";
	private const string SESSION_TOKEN_KEY = "session_token";
	private const string DISPLAY_NAME_KEY = "display_name";
	private const string SUGGESTED_USERNAME_KEY = "suggested_username";
	private const string USERNAME_KEY = "username";
	private const string PASSWORD_KEY = "password";
	private const string USER_GUID_KEY = "user_guid";
	private const string SERVICE_KEY = "service";
	private const string SERVICE_ID_KEY = "service_id";
	private const string SERVICES_KEY = "services";

	/// <summary>Raised with the answer to every login and account creation.</summary>
	public static event Action<AccountResponseInfo> on_account_login_event;

	/// <summary>Raised when a platform service is logged out, with the service and whether it had an adapter.</summary>
	public static event Action<AccountServiceType, bool> on_account_logout_event;

	/// <summary>Raised when the account itself is logged out.</summary>
	public static event Action<bool> on_accounts_logout_event;

	/// <summary>Raised when a session token renewal ends, with whether the account has a valid session.</summary>
	public static event Action<bool> on_account_renew_token_finished_event;

	/// <summary>Raised when a display name change ends, with its outcome and the name asked for.</summary>
	public static event Action<AccountsApiRelay.ErrorCode, string> on_display_name_change_event;

	/// <summary>Raised when a session start ends, with whether the server started it.</summary>
	public static event Action<bool> on_session_started;

	private string m_gc_id = string.Empty;
	private string m_session_token = string.Empty;
	private string m_display_name = string.Empty;
	private bool m_renew_token_pending = false;
	private bool m_initialized = false;
	private bool m_unit_testing = false;
	private Dictionary<AccountServiceType, AccountAdapterBase> m_adapters = null;

	/// <summary>
	/// The account's id on the account server; empty when signed out.
	/// </summary>
	public string GCID
	{
		get { return m_gc_id; }
	}

	/// <summary>
	/// The account's display name; empty when signed out.
	/// </summary>
	public string GCDisplayName
	{
		get { return m_display_name; }
	}

	/// <summary>
	/// The token of the account's server session; empty when signed out.
	/// </summary>
	public string SessionToken
	{
		get { return m_session_token; }
	}

	/// <summary>
	/// True while the account has an id and a session token.
	/// </summary>
	public bool IsLoggedIn
	{
		get { return !string.IsNullOrEmpty(m_gc_id) && !string.IsNullOrEmpty(m_session_token); }
	}

	/// <summary>
	/// True while a session token renewal has not ended.
	/// </summary>
	public bool RenewTokenPending
	{
		get { return m_renew_token_pending; }
	}

	/// <summary>
	/// The display name. Setting it asks the server to change it; on_display_name_change_event tells
	/// the outcome, and the name changes only on SUCCESS. An empty name is refused with
	/// INVALID_NAME_ERROR and a signed-out account with NOT_LOGGED_IN, without asking the server.
	/// </summary>
	public string display_name
	{
		get { return m_display_name; }
		set { change_display_name(value); }
	}

	/// <summary>
	/// Starts the accounts: the first call sets up the platform's account adapters, and every call
	/// renews the session token.
	/// </summary>
	public void initialize()
	{
		if (!m_initialized)
		{
			m_initialized = true;
			get_adapters();
		}
		renew_token();
	}

	/// <summary>
	/// The adapter of a platform service, or null when this platform has none for it (Game Center on
	/// iOS, Google Play Games on Android outside Amazon).
	/// </summary>
	public AccountAdapterBase get_account_adapter(AccountServiceType service_type)
	{
		AccountAdapterBase adapter = null;
		get_adapters().TryGetValue(service_type, out adapter);
		return adapter;
	}

	/// <summary>
	/// Renews the session token and raises on_account_renew_token_finished_event with whether the
	/// account has a valid session; with no session to renew it is false at once.
	/// </summary>
	public void renew_token()
	{
		m_renew_token_pending = true;
		if (!IsLoggedIn || m_unit_testing)
		{
			finish_renew_token(IsLoggedIn);
			return;
		}

		Hashtable parameters = new Hashtable();
		parameters[GC_ID_KEY] = m_gc_id;
		parameters[SESSION_TOKEN_KEY] = m_session_token;
		AccountsApiRelay.send(ACTION_RENEW_TOKEN, parameters, (AccountsApiRelay.ErrorCode error, Hashtable data) =>
		{
			string token = data == null ? null : data[SESSION_TOKEN_KEY] as string;
			if (error == AccountsApiRelay.ErrorCode.SUCCESS && !string.IsNullOrEmpty(token))
			{
				m_session_token = token;
			}
			finish_renew_token(error == AccountsApiRelay.ErrorCode.SUCCESS);
		});
	}

	/// <summary>
	/// Logs in with a platform service: the player is signed in to the service through its adapter
	/// (interactive lets it show its screens), then the account bound to the service is logged in. A
	/// service with no adapter, or a sign-in that fails, is answered with SOCIAL_LOGIN_FAILED.
	/// </summary>
	public void login(AccountServiceType service_type, bool interactive = false)
	{
		with_signed_in_service(service_type, interactive, ACTION_LOGIN);
	}

	/// <summary>
	/// Logs in to the GCID account with a user name and password; empty ones stand for this device's
	/// account.
	/// </summary>
	public void login(string username, string password)
	{
		AccountsApiRelay.send(ACTION_LOGIN, credentials(username, password), on_login_answer);
	}

	/// <summary>
	/// Creates an account for a service: GC makes this device's GCID account, a platform service one
	/// bound to the player signed in through its adapter.
	/// </summary>
	public void create_account(AccountServiceType service_type)
	{
		if (service_type == AccountServiceType.GC)
		{
			create_account(string.Empty, string.Empty);
			return;
		}
		with_signed_in_service(service_type, true, ACTION_CREATE_ACCOUNT);
	}

	/// <summary>
	/// Creates a GCID account with a user name and password; empty ones let the server choose for this
	/// device.
	/// </summary>
	public void create_account(string username, string password)
	{
		AccountsApiRelay.send(ACTION_CREATE_ACCOUNT, credentials(username, password), on_login_answer);
	}

	/// <summary>
	/// Logs the account out.
	/// </summary>
	public void logout()
	{
		logout(AccountServiceType.INVALID);
	}

	/// <summary>
	/// Logs out of a platform service through its adapter and raises on_account_logout_event; INVALID
	/// or GC logs out the account itself and raises on_accounts_logout_event.
	/// </summary>
	public void logout(AccountServiceType service_type)
	{
		if (service_type == AccountServiceType.INVALID || service_type == AccountServiceType.GC)
		{
			clear_account();
			if (on_accounts_logout_event != null)
			{
				on_accounts_logout_event(true);
			}
			return;
		}

		AccountAdapterBase adapter = get_account_adapter(service_type);
		if (adapter != null)
		{
			adapter.logout();
		}
		if (on_account_logout_event != null)
		{
			on_account_logout_event(service_type, adapter != null);
		}
	}

	/// <summary>
	/// Debug: asks the server to unbind the services from the signed-in account, and when it does and
	/// logout_services is true, logs out of those services too.
	/// </summary>
	public void debug_detach_service_from_current_account(List<AccountServiceType> services, bool logout_services)
	{
		if (!IsLoggedIn || services == null || services.Count == 0)
		{
			return;
		}

		ArrayList names = new ArrayList();
		foreach (AccountServiceType service in services)
		{
			names.Add(service.ToString());
		}
		Hashtable parameters = session_parameters();
		parameters[SERVICES_KEY] = names;
		AccountsApiRelay.send(ACTION_DETACH_SERVICES, parameters, (AccountsApiRelay.ErrorCode error, Hashtable data) =>
		{
			if (error != AccountsApiRelay.ErrorCode.SUCCESS)
			{
				DebugManager.log(LogLevel.LogWarning, "AccountsManager: detaching services failed with " + error);
				return;
			}
			if (logout_services)
			{
				foreach (AccountServiceType service in services)
				{
					logout(service);
				}
			}
		});
	}

	/// <summary>
	/// Starts a play session on the server for the signed-in account and raises on_session_started with
	/// whether it started; false at once when signed out.
	/// </summary>
	public void start_session()
	{
		if (!IsLoggedIn || m_unit_testing)
		{
			raise_session_started(IsLoggedIn);
			return;
		}
		AccountsApiRelay.send(ACTION_START_SESSION, session_parameters(), (AccountsApiRelay.ErrorCode error, Hashtable data) =>
		{
			raise_session_started(error == AccountsApiRelay.ErrorCode.SUCCESS);
		});
	}

	/// <summary>
	/// Debug and tests: signs in a made-up account without the server. Its session token is
	/// "unit_test_session_token", which the cloud save treats as no session, and its requests are
	/// answered here: token renewal, session start and display name changes succeed.
	/// </summary>
	public void set_up_unit_testing_environment(string gc_id, string username, string display_name)
	{
		m_unit_testing = true;
		m_gc_id = gc_id ?? string.Empty;
		m_session_token = UNIT_TEST_SESSION_TOKEN;
		m_display_name = string.IsNullOrEmpty(display_name) ? (username ?? string.Empty) : display_name;
	}

	/// <summary>
	/// Ends the made-up account of set_up_unit_testing_environment; the player is signed out.
	/// </summary>
	public void shut_down_unit_testing_environment()
	{
		if (!m_unit_testing)
		{
			return;
		}
		m_unit_testing = false;
		clear_account();
	}

	/// <summary>
	/// The adapters of this platform's sign-in services, made on first use.
	/// </summary>
	private Dictionary<AccountServiceType, AccountAdapterBase> get_adapters()
	{
		if (m_adapters == null)
		{
			m_adapters = new Dictionary<AccountServiceType, AccountAdapterBase>();
			if (Platforms.IsiOS)
			{
				m_adapters[AccountServiceType.GAME_CENTER] = new GameCenterAccountAdapter();
			}
			else if (!Platforms.IsAmazon)
			{
				m_adapters[AccountServiceType.GOOGLE] = new GooglePlayGamesAccountAdapter();
			}
		}
		return m_adapters;
	}

	/// <summary>
	/// Signs in to the service through its adapter, then sends the login or creation for the account
	/// bound to it.
	/// </summary>
	private void with_signed_in_service(AccountServiceType service_type, bool interactive, string action)
	{
		AccountAdapterBase adapter = get_account_adapter(service_type);
		if (adapter == null)
		{
			DebugManager.log(LogLevel.LogDebug, "AccountsManager: no account adapter for " + service_type + " on this platform");
			raise_login(new AccountResponseInfo(AccountsApiRelay.ErrorCode.SOCIAL_LOGIN_FAILED));
			return;
		}

		adapter.login(interactive, (bool signed_in) =>
		{
			if (!signed_in)
			{
				raise_login(new AccountResponseInfo(AccountsApiRelay.ErrorCode.SOCIAL_LOGIN_FAILED));
				return;
			}
			Hashtable parameters = new Hashtable();
			parameters[SERVICE_KEY] = service_type.ToString();
			parameters[SERVICE_ID_KEY] = adapter.UserId;
			AccountsApiRelay.send(action, parameters, on_login_answer);
		});
	}

	/// <summary>
	/// Takes the account from a successful login or creation answer, then raises on_account_login_event.
	/// </summary>
	private void on_login_answer(AccountsApiRelay.ErrorCode error, Hashtable data)
	{
		string suggested_username = data == null ? null : data[SUGGESTED_USERNAME_KEY] as string;
		if (error != AccountsApiRelay.ErrorCode.SUCCESS)
		{
			raise_login(new AccountResponseInfo(error, string.Empty, suggested_username));
			return;
		}

		string gc_id = data == null ? null : data[GC_ID_KEY] as string;
		string token = data == null ? null : data[SESSION_TOKEN_KEY] as string;
		if (string.IsNullOrEmpty(gc_id) || string.IsNullOrEmpty(token))
		{
			raise_login(new AccountResponseInfo(AccountsApiRelay.ErrorCode.INVALID_DATA_ERROR));
			return;
		}

		m_unit_testing = false;
		m_gc_id = gc_id;
		m_session_token = token;
		m_display_name = data[DISPLAY_NAME_KEY] as string ?? string.Empty;
		raise_login(new AccountResponseInfo(error, token, suggested_username));
	}

	/// <summary>
	/// Asks for a new display name; see display_name.
	/// </summary>
	private void change_display_name(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			raise_display_name_change(AccountsApiRelay.ErrorCode.INVALID_NAME_ERROR, name);
			return;
		}
		if (!IsLoggedIn)
		{
			raise_display_name_change(AccountsApiRelay.ErrorCode.NOT_LOGGED_IN, name);
			return;
		}
		if (m_unit_testing)
		{
			m_display_name = name;
			raise_display_name_change(AccountsApiRelay.ErrorCode.SUCCESS, name);
			return;
		}

		Hashtable parameters = session_parameters();
		parameters[DISPLAY_NAME_KEY] = name;
		AccountsApiRelay.send(ACTION_SET_DISPLAY_NAME, parameters, (AccountsApiRelay.ErrorCode error, Hashtable data) =>
		{
			if (error == AccountsApiRelay.ErrorCode.SUCCESS)
			{
				m_display_name = name;
			}
			raise_display_name_change(error, name);
		});
	}

	/// <summary>
	/// The parameters of a login or creation with a user name and password, and this device's user guid, which
	/// names the device's account when they are empty.
	/// </summary>
	private static Hashtable credentials(string username, string password)
	{
		Hashtable parameters = new Hashtable();
		parameters[USERNAME_KEY] = username ?? string.Empty;
		parameters[PASSWORD_KEY] = password ?? string.Empty;
		parameters[USER_GUID_KEY] = UserIDs.UserGUID;
		return parameters;
	}

	/// <summary>
	/// The parameters that name the signed-in account's session.
	/// </summary>
	private Hashtable session_parameters()
	{
		Hashtable parameters = new Hashtable();
		parameters[GC_ID_KEY] = m_gc_id;
		parameters[SESSION_TOKEN_KEY] = m_session_token;
		return parameters;
	}

	/// <summary>
	/// Forgets the signed-in account.
	/// </summary>
	private void clear_account()
	{
		m_gc_id = string.Empty;
		m_session_token = string.Empty;
		m_display_name = string.Empty;
	}

	/// <summary>
	/// Ends a token renewal and tells its outcome.
	/// </summary>
	private void finish_renew_token(bool success)
	{
		m_renew_token_pending = false;
		if (on_account_renew_token_finished_event != null)
		{
			on_account_renew_token_finished_event(success);
		}
	}

	/// <summary>
	/// Raises on_account_login_event.
	/// </summary>
	private static void raise_login(AccountResponseInfo info)
	{
		if (on_account_login_event != null)
		{
			on_account_login_event(info);
		}
	}

	/// <summary>
	/// Raises on_display_name_change_event.
	/// </summary>
	private static void raise_display_name_change(AccountsApiRelay.ErrorCode error, string name)
	{
		if (on_display_name_change_event != null)
		{
			on_display_name_change_event(error, name);
		}
	}

	/// <summary>
	/// Raises on_session_started.
	/// </summary>
	private static void raise_session_started(bool started)
	{
		if (on_session_started != null)
		{
			on_session_started(started);
		}
	}
}
