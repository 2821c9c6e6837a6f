/*
 * Runs sign-in for the game and then the A/B test setup. Offline, login() fails at once. Otherwise
 * the first call initializes the accounts manager and later calls renew the token. A renew success
 * ends the login; a renew failure tries the platform social account outside the editor, and the
 * editor or a failed social login falls back to a GC account, which is logged into if saved as
 * created or else created. Every path ends in on_login, which raises the login event and waits for
 * the advertiser ID to load the A/B variables, after which a session starts if logged in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AccountsManagerCoinDozer
{
	/// <summary>
	/// Save key for the flag that a GC account exists; the flag is written only after a GC login
	/// response reports success.
	/// </summary>
	private const string GC_ACCOUNT_CREATED_KEY = "Loading::GCAccountCreated";

	public static event Action<bool> on_account_login_event;
	public static event Action<bool> on_account_session_started_event;
	public static event Action on_variable_downloads_complete_event;

	/// <summary>
	/// Set by the first online login() call, so that later calls renew the token instead of
	/// initializing again.
	/// </summary>
	public static bool Initialized { get; private set; }
	/// <summary>
	/// Holds the last login result: true only after a successful login, false after an offline or
	/// failed one.
	/// </summary>
	public static bool AccountSessionHasStarted { get; private set; }
	public static bool IsGCAccountCreated {
		get {
			return SaveSystem.get_bool(GC_ACCOUNT_CREATED_KEY, false);
		}
		private set {
			SaveSystem.set_bool(GC_ACCOUNT_CREATED_KEY, value);
		}
	}

	public static void login() {
		// Doesn't make sense to login without an internet connection
		if (!NetworkStateManager.isConnected)
		{
			AccountsManagerCoinDozer.on_login(false);
			return;
		}

		// The listener is removed before it is added, so repeated logins keep a single
		// subscription.
		AccountsManager.on_account_renew_token_finished_event -= on_accounts_manager_on_renew_token_finished_listener;
		AccountsManager.on_account_renew_token_finished_event += on_accounts_manager_on_renew_token_finished_listener;
		if (!AccountsManagerCoinDozer.Initialized)
		{
			Initialized = true;
			AccountsManager.Instance.initialize();
		}
		else
		{
			AccountsManager.Instance.renew_token();
		}
	}

	private static void login_or_create_gc() {
		// Added without a prior removal; the listener removes itself on each response and adds
		// itself back only for the retry cases.
		AccountsManager.on_account_login_event += on_account_login_listener;
		if (IsGCAccountCreated) {
			AccountsManager.Instance.login(string.Empty, string.Empty);
		} else {
			AccountsManager.Instance.create_account(AccountServiceType.GC);
		}
	}

	private static void on_login(bool success) {
		AccountSessionHasStarted = success;
		if (on_account_login_event != null) {
			on_account_login_event(success);
		}
		
		// Also runs for failed logins, so A/B setup is reached even offline or after every account
		// path fails.
		AccountsManagerCoinDozer.leanplum_setup();
	}

	private static void leanplum_setup() {
		// Keeps a single handler across calls. The conversion flag is saved once and reused
		// afterwards, so it stays fixed for this install.
		DeviceUtilities.OnAdvertiserIDObtained -= on_advertiser_id_obtained;
		DeviceUtilities.OnAdvertiserIDObtained += on_advertiser_id_obtained;
	}

	private static void on_advertiser_id_obtained(string id) {
			// First check if there is already a saved value of the conversion status
			bool is_new_leanplum_conversion = false;
			if (SaveSystemHelper.has_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.LeanplumConvert)))
				is_new_leanplum_conversion = SaveSystemHelper.get_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.LeanplumConvert), 0) == 1;
			else {
				// First time only: the flag is true for a player who is not new, and it is stored
				// as 1 or 0 so later calls read it back.
				is_new_leanplum_conversion = !StateScript.IsNewPlayer;
				SaveSystemHelper.set_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.LeanplumConvert), is_new_leanplum_conversion ? 1 : 0);
			}

			Dictionary<string, object> default_vars = new Dictionary<string, object> {
				{ "NewLeanplumConversion", is_new_leanplum_conversion.ToString() }
			};

			// If the manager is already initialized, only the user ID is updated. Otherwise it
			// starts with the advertiser ID, the default variables and the GC ID, and metrics
			// start as well. Both paths wait for OnDownloadsFinished.
			if (ABTestManager.Instance.Initialized) {
				ABTestManager.OnDownloadsFinished += on_user_id_downloads_finished;
				ABTestManager.Instance.user_id = AccountsManager.Instance.GCID;
			}
			else {
				ABTestManager.OnDownloadsFinished += on_user_id_downloads_finished;
				StopwatchHelper.Start("Loading LeanPlum variables");
				ABTestManager.Instance.initialize(id, default_vars, AccountsManager.Instance.GCID);
				Metrics.initialize(id, StateScript.IsNewPlayer);
			}
	}

	private static void on_user_id_downloads_finished() {
		ABTestManager.OnDownloadsFinished -= on_user_id_downloads_finished;

		// A session is started only when logged in; the variable-downloads event is raised either
		// way.
		if (AccountsManager.Instance.IsLoggedIn)
		{
			AccountsManager.on_session_started += on_accounts_manager_session_started_listener;
			AccountsManager.Instance.start_session();
		}

		if (on_variable_downloads_complete_event != null) {
			on_variable_downloads_complete_event();
		}
	}

	private static void on_accounts_manager_session_started_listener(bool session_start_sucessful) {
		AccountsManager.on_session_started -= on_accounts_manager_session_started_listener;
		if (AccountsManagerCoinDozer.on_account_session_started_event != null) {
			AccountsManagerCoinDozer.on_account_session_started_event(session_start_sucessful);
		}
	}

	private static void on_accounts_manager_on_renew_token_finished_listener(bool success) {
		if (!success) {
			if (Application.isEditor) {
				AccountsManagerCoinDozer.login_or_create_gc();
			} else {
				AccountsManager.on_account_login_event += on_social_account_login_listener;
				// Outside the editor, a failed token renew tries the platform social account:
				// APPLE on iOS and GOOGLE elsewhere.
				AccountsManager.Instance.login(Platforms.IsiOS ? AccountServiceType.APPLE : AccountServiceType.GOOGLE, true);
			}
		} else {
			AccountsManagerCoinDozer.on_login(true);
		}
	}

	private static void on_social_account_login_listener(AccountResponseInfo response_info) {
		AccountsManager.on_account_login_event -= on_social_account_login_listener;
		if (response_info.ErrorCode == AccountsApiRelay.ErrorCode.SUCCESS) {
			AccountsManagerCoinDozer.on_login(true);
		} else {
			AccountsManagerCoinDozer.login_or_create_gc();
		}
	}

	private static void on_account_login_listener(AccountResponseInfo response_info) {
		AccountsManager.on_account_login_event -= on_account_login_listener;

		if (response_info.ErrorCode == AccountsApiRelay.ErrorCode.SUCCESS) {
			AccountsManagerCoinDozer.IsGCAccountCreated = true;
			AccountsManagerCoinDozer.on_login(true);
		} else if (response_info.ErrorCode == AccountsApiRelay.ErrorCode.ACCOUNT_NOT_FOUND) {
			AccountsManager.on_account_login_event += on_account_login_listener;
			// ACCOUNT_NOT_FOUND and USERNAME_IN_USE subscribe again before creating, so the
			// creation response comes back to this same listener.
			AccountsManager.Instance.create_account(string.Empty, string.Empty);
		} else if (response_info.ErrorCode == AccountsApiRelay.ErrorCode.USERNAME_IN_USE) {
			AccountsManager.on_account_login_event += on_account_login_listener;
			
			// The user GUID is reset from the server's suggested username before the account is
			// created again.
			UserIDs.reset_user_guid(response_info.SuggestedUsername);
			
			AccountsManager.Instance.create_account(string.Empty, string.Empty);
		} else {
			AccountsManagerCoinDozer.on_login(false);
		}
	}
}
