/*
 * Drives the settings-menu social login button and the manual cloud save/load dialogs, showing
 * their state to the UI through named values and taking button presses through registered
 * callbacks. init must run before the rest: it subscribes to menu, account and cloud-save events,
 * registers callbacks and named values, and sets the button text. Dialog receivers set
 * save_to_cloud_mode and keep_device_data_mode, which the confirmation and retry receivers read
 * later to choose a cloud save, a cloud load or nothing. Each save or load attempt subscribes to
 * its outcome events and unsubscribes in both outcome handlers, then shows a shared result dialog
 * whose dismissal quits the application after a successful load.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SocialGamesManager : MonoBehaviourSingleton<SocialGamesManager>, ICallbackProvider, INamedValueProvider
{
	#region initialization
	#region Inspector
	/// <summary>
	/// Dialog resources opened through DialogManager.open_from_id: sign-out confirmation, manual
	/// save/load, save/load confirmation and the success/fail result.
	/// </summary>
	[SerializeField] ResourceID m_sign_out_dialog_resource_id = null;
	[SerializeField] ResourceID m_manual_cloud_save_load_dialog_resource_id = null;
	[SerializeField] ResourceID m_save_load_confirmation_dialog_resource_id = null;
	[SerializeField] ResourceID m_cloud_success_fail_dialog_resource_id = null;
	#endregion
	#region Values
	/// <summary>
	/// These handles stay null until register_named_values runs from init, so the listeners and
	/// receivers below depend on init having run.
	/// </summary>
	NamedValueString m_settings_login_logout_button_text = null;
	NamedValueString m_device_last_save_time_value = null;
	NamedValueString m_cloud_last_save_time_value = null;
	NamedValueString m_confirmation_header_text = null;
	NamedValueInt m_device_last_xp_value = null;
	NamedValueInt m_cloud_last_xp_value = null;
	/// <summary>
	/// save_to_cloud_mode and keep_device_data_mode are written when a dialog opens or a result is
	/// shown and read later on confirmation, retry or dismissal.
	/// </summary>
	NamedValueBool m_save_to_cloud_mode = null;
	NamedValueBool m_keep_device_data_mode = null;
	NamedValueBool m_cloud_action_succeeded = null;
	NamedValueBool m_logged_in = null;
	NamedValueBool m_cloud_data_available = null;
	NamedValueBool m_is_fetching_header = null;
	NamedValueBool m_cloud_is_higher_level = null;
	#endregion
	#region Members
	/// <summary>
	/// Keeps the automatic first-cloud-load coroutine to at most one start for this instance.
	/// </summary>
	bool m_has_started_coroutine = false;
	/// <summary>
	/// Set when the manual save/load dialog actually opens; ends the polling loop in
	/// show_first_cloud_load_coroutine.
	/// </summary>
	bool m_has_cloud_load_ever_been_seen = false;
	/// <summary>
	/// Remembers the service a login was attempted on, so an ACCOUNT_DOESNT_EXIST response can
	/// create an account on that same service.
	/// </summary>
	AccountServiceType m_last_social_network_type = AccountServiceType.None;
	#endregion
	/// <summary>
	/// Raised just before the first-cloud-load coroutine starts.
	/// </summary>
	public static event Action on_cloud_load_requested_event;
	/// <summary>
	/// Builds the login button label from the platform's service name and the login state; e.g. on
	/// iOS while logged in it yields "Game Center Log-Out", and without an adapter for that service
	/// it always reads "Log-In".
	/// </summary>
	public string SocialLoginState		// determined by account adapter
	{
		get
		{
			bool social_login_success = false;
			AccountServiceType gamecenter_or_google_play;
			string n_for_norm;
			if(Platforms.IsiOS) 
			 {
				gamecenter_or_google_play = AccountServiceType.GameCenter;
				n_for_norm = "Game Center";
			}else
			{
				gamecenter_or_google_play = AccountServiceType.GooglePlayGameServices;
				n_for_norm = "Google Play";
			}
			
			AccountAdapterBase account_adapter = AccountsManager.Instance.get_account_adapter(gamecenter_or_google_play);
			if (account_adapter == null) {
				social_login_success = false;
			} else {
				social_login_success = AccountsManager.Instance.IsLoggedIn;
			}

			return string.Format("{0} Log-{1}", n_for_norm, social_login_success ? "Out" : "In");
		}
	}
	/// <summary>
	/// Binds each receiver under a string key in DefaultCallbackRegistry; the retry key maps to
	/// on_cloud_fail_retry_button_pressed, whose name differs from the key.
	/// </summary>
	public void register_callbacks(bool for_validation = false)
	{
		DefaultCallbackRegistry.Instance.register_callback ("SocialGamesManager.settings_social_loginout_button_pressed_receiver", settings_social_loginout_button_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback ("SocialGamesManager.sign_out_confirmation_button_pressed_receiver", sign_out_confirmation_button_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback ("SocialGamesManager.settings_cloud_save_button_pressed_receiver", settings_cloud_save_button_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback ("SocialGamesManager.settings_cloud_load_button_pressed_receiver", settings_cloud_load_button_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback ("SocialGamesManager.save_to_cloud_pressed_receiver", save_to_cloud_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback ("SocialGamesManager.load_from_cloud_pressed_receiver", load_from_cloud_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback ("SocialGamesManager.load_from_device_pressed_receiver", load_from_device_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback ("SocialGamesManager.confirmation_yes_button_pressed_receiver", confirmation_yes_button_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback ("SocialGamesManager.cloud_fail_retry_button_pressed_receiver", on_cloud_fail_retry_button_pressed);
	}
	/// <summary>
	/// Creates the named values and keeps their handles for later set_value calls; each starts
	/// false, 0 or empty except the confirmation header.
	/// </summary>
	public void register_named_values()
	{
		m_settings_login_logout_button_text = NamedValueRegistry.Root.set_string("SocialGamesManager.settings_loginout_button_text", string.Empty);
		m_device_last_save_time_value = NamedValueRegistry.Root.set_string("SocialGamesManager.device_last_save_time_value", string.Empty);
		m_cloud_last_save_time_value = NamedValueRegistry.Root.set_string("SocialGamesManager.cloud_last_save_time_value", string.Empty);
		m_confirmation_header_text = NamedValueRegistry.Root.set_string ("SocialGamesManager.confirmation_header", "Confirm Cloud Load");
		m_device_last_xp_value = NamedValueRegistry.Root.set_int("SocialGamesManager.device_last_xp_value", 0);
		m_cloud_last_xp_value = NamedValueRegistry.Root.set_int("SocialGamesManager.cloud_last_xp_value", 0);
		m_logged_in = NamedValueRegistry.Root.set_bool("SocialGamesManager.logged_in", false);
		m_cloud_data_available = NamedValueRegistry.Root.set_bool("SocialGamsManager.cloud_data_available", false);
		m_is_fetching_header = NamedValueRegistry.Root.set_bool("SocialGamesManager.IsFetchingHeader", false);
		m_cloud_is_higher_level = NamedValueRegistry.Root.set_bool("SocialGamesManager.CloudIsHigherLevel", false);

		m_save_to_cloud_mode = NamedValueRegistry.Root.set_bool ("SocialGamesManager.save_to_cloud_mode", false);
		m_keep_device_data_mode = NamedValueRegistry.Root.set_bool ("SocialGamesManager.keep_device_data_mode", false);
		m_cloud_action_succeeded = NamedValueRegistry.Root.set_bool ("SocialGamesManager.cloud_action_succeeded", false);
	}
	/// <summary>
	/// Awake only assigns the singleton instance; event wiring and registration wait for init.
	/// </summary>
	void Awake()
	{
		MonoBehaviourSingleton<SocialGamesManager>.Instance = this;
	}
	public void init()
	{
		StopwatchHelper.Start();

		Menus.on_settings_button_clicked_event += on_settings_button_clicked_listener;
		AccountsManager.on_account_login_event += on_account_login_listener;
		AccountsManager.on_accounts_logout_event += on_accounts_logout_listener;
		AccountsManager.on_account_logout_event += on_account_logout_listener;

		CloudSaveHandler.on_cloud_data_available_event += on_cloud_data_available_listener;
		CloudSaveHandler.on_header_load_finished_event += on_header_load_finished_listener;

		register_callbacks();
		register_named_values();

		// Initial label; later refreshes come from update_login_visuals.
		m_settings_login_logout_button_text.set_value(SocialLoginState);

		StopwatchHelper.Stop();
	}
	#endregion
	#region refreshing values
	/// <summary>
	/// Pushes the login label, logged-in flag and cloud-data flag into named values; called on
	/// every login or logout event, when settings opens and when a header load finishes with zero
	/// headers.
	/// </summary>
	void update_login_visuals()
	{
		m_settings_login_logout_button_text.set_value(SocialLoginState);
		m_logged_in.set_value(AccountsManager.Instance.IsLoggedIn);
		m_cloud_data_available.set_value(CloudSaveHandler.HasCloudData);
	}
	void on_settings_button_clicked_listener()
	{
		update_login_visuals();
	}
	void on_header_load_finished_listener(int num_headers_loaded)
	{
		// Only a zero count is handled: the fetching flag is cleared and both displays refresh.
		if (num_headers_loaded == 0) {
			m_is_fetching_header.set_value(false);
			update_login_visuals();
			update_displayed_save_data();
		}
	}
	#endregion
	void login_social(AccountServiceType social_type)
	{
		// Stored before logging in so on_account_login_listener knows which service to create an
		// account on.
		m_last_social_network_type = social_type;
		AccountsManager.Instance.login(m_last_social_network_type);
	}
	#region sign out / login callbacks
	void sign_out_confirmation_button_pressed_receiver(int index_in, GameObject object_in)
	{
		if(AccountsManager.Instance.IsLoggedIn){
			AccountsManager.Instance.logout();
		}
	}
	void on_account_login_listener(AccountResponseInfo info)
	{
		// An ACCOUNT_DOESNT_EXIST response starts account creation on the remembered service; any
		// other response clears the remembered service.
		if (info.ErrorCode == AccountsApiRelay.ErrorCode.ACCOUNT_DOESNT_EXIST) {
			AccountsManager.Instance.create_account(m_last_social_network_type);
		} else {
			m_last_social_network_type = AccountServiceType.None;
		}

		update_login_visuals();
	}
	
	void on_accounts_logout_listener(bool succeeded)
	{
		update_login_visuals ();
	}
	void on_account_logout_listener(AccountServiceType service_type, bool succeeded)
	{
		update_login_visuals ();
	}

	public void settings_social_loginout_button_pressed_receiver(int index_in, GameObject object_in)
	{
		// Checks run in order: Amazon and offline devices get a status message, a missing adapter
		// exits silently, then a logged-in user sees the sign-out dialog and a logged-out user
		// starts a login on the platform's service.
		if (Platforms.IsAmazon) {
			StatusMessage.show_message ("Social login not supported on this device.", 3f);
			return;
		}

		if (!NetworkStateManager.isConnected) {
			StatusMessage.show_message ("Internet Connection Required", 3f);
			return;
		}

		AccountServiceType social_type = Platforms.IsiOS ? AccountServiceType.GameCenter : AccountServiceType.GooglePlayGameServices;
		AccountAdapterBase account_adapter = AccountsManager.Instance.get_account_adapter (social_type);
		if (account_adapter == null) {
			return;
		}

		if (AccountsManager.Instance.IsLoggedIn) {
			MonoBehaviourSingleton<DialogManager>.Instance.open_from_id (m_sign_out_dialog_resource_id);
		} else {
			if (Platforms.IsiOS)
				login_social (AccountServiceType.GameCenter);
			else 
				login_social (AccountServiceType.GooglePlayGameServices);
		}
	}
	#endregion
	#region save/load cloud data callbacks
	void on_cloud_data_available_listener()
	{
		// Arriving cloud data ends any header fetch and refreshes both the save-data display and
		// the login visuals.
		m_is_fetching_header.set_value (false);
		update_displayed_save_data ();
		update_login_visuals ();
		
		// Offers the cloud data automatically only once and only when cloud XP exceeds current XP;
		// e.g. cloud 1200 against device 800 starts the coroutine, 800 against 800 does not.
		if(!m_has_started_coroutine && CloudSaveHandler.CloudDataPlayerXP > MonoBehaviourSingleton<Progression>.Instance.CurrentXP)
		{
			m_has_started_coroutine = true;
			if(on_cloud_load_requested_event != null)
			{
				on_cloud_load_requested_event();
			}
			StartCoroutine(show_first_cloud_load_coroutine());
		}
	}
	IEnumerator show_first_cloud_load_coroutine()
	{
		// One wait instance is reused, so the loop polls once per second.
		YieldInstruction yield_wait = new WaitForSeconds(1f);
		
		while(!m_has_cloud_load_ever_been_seen)
		{				
			// Opens the dialog only when cloud data exists, the main screen is current, no
			// tutorial or dialog is showing and the screen is not locked; otherwise it waits a
			// second and checks again.
			if(CloudSaveHandler.HasCloudData && Menus.CurrentScreen == ScreenType.Main && !MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing
				 && MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs == 0 && !Menus.IsScreenLocked)
			{
				// No new fetch is requested since data has just arrived; the loop ends after this
				// call whether or not the dialog actually opened.
				show_manual_cloud_save_load_dialog(false);
				break;
			}

			yield return yield_wait;
		}
	}
	void update_displayed_save_data()
	{
		// Dates are shown in local time; cloud_is_higher_level uses the same XP comparison as the
		// automatic offer.
		m_device_last_save_time_value.set_value (TimeManager.DeviceDate.ToLocalTime().ToString());
		m_cloud_last_save_time_value.set_value (CloudSaveHandler.CloudDataSaveDate.ToLocalTime().ToString ());
		m_device_last_xp_value.set_value (MonoBehaviourSingleton<Progression>.Instance.CurrentXP);
		m_cloud_last_xp_value.set_value (CloudSaveHandler.CloudDataPlayerXP);
		m_cloud_is_higher_level.set_value (CloudSaveHandler.CloudDataPlayerXP > MonoBehaviourSingleton<Progression>.Instance.CurrentXP);
	}

	// in and from settings menu
	void settings_cloud_save_button_pressed_receiver(int index_in, GameObject object_in)
	{
		// The direction is set before the dialog opens; the load receiver below sets it to false.
		m_save_to_cloud_mode.set_value (true);
		show_manual_cloud_save_load_dialog ();
	}
	void settings_cloud_load_button_pressed_receiver(int index_in, GameObject object_in)
	{
		m_save_to_cloud_mode.set_value (false);
		show_manual_cloud_save_load_dialog ();
	}

	// from save_load_confirmation_dialog.  assumes that the values have been set by the caller
	void show_save_load_confirmation_dialog(string header, bool save_to_cloud, bool keep_device_data)
	{
		// confirmation_yes_button_pressed_receiver takes no arguments about the choice, so it
		// reads these flags instead.
		m_save_to_cloud_mode.set_value (save_to_cloud);
		m_keep_device_data_mode.set_value (keep_device_data);
		m_confirmation_header_text.set_value (header);
		MonoBehaviourSingleton<DialogManager>.Instance.open_from_id (m_save_load_confirmation_dialog_resource_id);
	}
	// in cloud_save_load_dialog
	void save_to_cloud_pressed_receiver(int index_in, GameObject object_in)
	{
		// Save sets save_to_cloud; keep-device-data (below) sets keep_device_data, which turns the
		// confirmation into a no-op.
		show_save_load_confirmation_dialog("Confirm Cloud Save", true, false);
	}
	void load_from_cloud_pressed_receiver(int index_in, GameObject object_in)
	{
		// Load is confirmed only when cloud data exists; otherwise the message tells a fetch still
		// running apart from no data at all.
		if (CloudSaveHandler.HasCloudData) {
			show_save_load_confirmation_dialog ("Confirm Cloud Load", false, false);
		} else if (m_is_fetching_header.get_value ()) {
			StatusMessage.show_message ("Still Fetching Data...", 3f);
		} else {
			StatusMessage.show_message ("No Cloud Data Available", 3f);
		}
	}
	void load_from_device_pressed_receiver(int index_in, GameObject object_in)
	{
		show_save_load_confirmation_dialog ("Confirm Keep Device Data", false, true);
	}
	// in save_load_confirmation_dialog
	void confirmation_yes_button_pressed_receiver(int index_in, GameObject object_in)
	{
		// Save takes priority; with neither flag set the confirmation loads from the cloud, and
		// keeping device data does nothing more.
		if (m_save_to_cloud_mode.get_value ()) {
			perform_cloud_save ();
		} else if(!m_keep_device_data_mode.get_value ()) {
			perform_cloud_load ();
		} else {
			// this space is intentionally left blank
		}
	}

	// utility for bringin up the save/load dialog respecting social log-in state and fetching new headers
	void show_manual_cloud_save_load_dialog(bool fetch_data = true)
	{
		// Network and login are checked before anything is marked or fetched, so a failed check
		// leaves m_has_cloud_load_ever_been_seen unchanged; the login message appends the enum
		// name, e.g. "Log into GameCenter".
		if (!NetworkStateManager.isConnected) {
			StatusMessage.show_message ("Internet Connection Required", 3f);
			return;
		}
		
		if (!AccountsManager.Instance.IsLoggedIn) {
			if (Platforms.IsiOS) {
				StatusMessage.show_message ("Log into " + AccountServiceType.GameCenter, 3f);
			} else {
				StatusMessage.show_message ("Log into " + AccountServiceType.GooglePlayGameServices, 3f);
			}
			return;
		}

		// Marks the dialog as shown, which stops the automatic first-load coroutine.
		m_has_cloud_load_ever_been_seen = true;

		if(fetch_data)
		{
			// This flag is cleared by on_cloud_data_available_listener or by a header load
			// finishing with zero headers.
			m_is_fetching_header.set_value(true);
			CloudSaveHandler.fetch_new_cloud_data();
		}

		MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_manual_cloud_save_load_dialog_resource_id);
	}
	void perform_cloud_save()
	{
		// Handlers are added per attempt and both are removed by whichever outcome fires, so a
		// retry adds a fresh pair instead of stacking them.
		GCCloudSaveManager.OnSaveStatePostSuccessEvent += on_cloud_save_complete_listener;
		GCCloudSaveManager.OnSaveStatePostFailedEvent += on_cloud_save_fail_listener;
		byte[] save_data = MonoBehaviourSingleton<Main>.Instance.save_game(true);	// true to ensure a force save, or else we may not save.
		CloudSaveHandler.post(save_data, true);
		// The loading-screen flag is cleared later by show_success_fail_dialog.
		MonoBehaviourSingleton<IncentiveManager>.Instance.IsVideoLoadingScreenDisplayed = true;
	}
	void perform_cloud_load()
	{
		CloudSaveHandler.on_load_complete_event += on_cloud_load_complete_listener;
		CloudSaveHandler.on_cloud_data_load_failed_event += on_cloud_load_fail_listener;
		MonoBehaviourSingleton<Main>.Instance.EnableSaving = false;	/// turn saving off until the play is ended to prevent overwriting it again.
		CloudSaveHandler.load ();
		MonoBehaviourSingleton<IncentiveManager>.Instance.IsVideoLoadingScreenDisplayed = true;
	}
	void on_cloud_load_complete_listener()
	{
		CloudSaveHandler.on_load_complete_event -= on_cloud_load_complete_listener;
		CloudSaveHandler.on_cloud_data_load_failed_event -= on_cloud_load_fail_listener;
		show_success_fail_dialog (true);
	}
	void on_cloud_load_fail_listener()
	{
		CloudSaveHandler.on_load_complete_event -= on_cloud_load_complete_listener;
		CloudSaveHandler.on_cloud_data_load_failed_event -= on_cloud_load_fail_listener;
		// Saving is turned back on only on failure; after a successful load it stays off until
		// dismissing the result dialog quits the application.
		MonoBehaviourSingleton<Main>.Instance.EnableSaving = true;
		show_success_fail_dialog (false);
	}
	void on_cloud_save_complete_listener()
	{
		GCCloudSaveManager.OnSaveStatePostSuccessEvent -= on_cloud_save_complete_listener;
		GCCloudSaveManager.OnSaveStatePostFailedEvent -= on_cloud_save_fail_listener;
		// save_mode true records a save, so dismissal will not quit and retry will save again.
		show_success_fail_dialog (true, true);
	}
	void on_cloud_save_fail_listener(string error_msg)
	{
		GCCloudSaveManager.OnSaveStatePostSuccessEvent -= on_cloud_save_complete_listener;
		GCCloudSaveManager.OnSaveStatePostFailedEvent -= on_cloud_save_fail_listener;
		show_success_fail_dialog (false, true);
	}
	// shared popup dialog for showing sucess/fail.  Allows retry when failing save.
	void show_success_fail_dialog(bool success, bool save_mode = false)
	{
		// Overwrites the mode flags: save_to_cloud_mode now records which operation produced this
		// result for retry and dismissal, and keep_device_data_mode is reset.
		m_cloud_action_succeeded.set_value (success);
		m_save_to_cloud_mode.set_value (save_mode);
		m_keep_device_data_mode.set_value (false);

		// The loading-screen flag is cleared through GameHelper.wait_to_call instead of directly.
		GameHelper.wait_to_call (this, () => 
		{
			MonoBehaviourSingleton<IncentiveManager>.Instance.IsVideoLoadingScreenDisplayed = false;
		});

		GameObject dialog_obj = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_cloud_success_fail_dialog_resource_id);
		DialogBase dialog = dialog_obj.GetComponent<DialogBase> ();
		// Hooked to the dialog's destruction so dismissal can be acted on; the listener removes
		// itself.
		dialog.on_destroy_event += on_success_fail_dialog_dismissed_listener;
	}
	void on_success_fail_dialog_dismissed_listener(DialogBase dialog)
	{
		dialog.on_destroy_event -= on_success_fail_dialog_dismissed_listener;
		// Only a successful cloud load quits the application; saves and failures just close the
		// dialog.
		if (!m_save_to_cloud_mode.get_value () && m_cloud_action_succeeded.get_value ()) {
			Application.Quit ();
		}
	}
	void on_cloud_fail_retry_button_pressed(int index_in, GameObject object_in)
	{
		// Retry repeats whichever operation show_success_fail_dialog recorded.
		if (m_save_to_cloud_mode.get_value ()) {
			perform_cloud_save ();
		} else {
			perform_cloud_load ();
		}
	}
	#endregion
}
