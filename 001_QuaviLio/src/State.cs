/*
 * Holds app-wide static state. New-player and first-session flags come from whether the
 * "logoff_time" PlayerPrefs key exists, and they load lazily through IsNewPlayer or eagerly in
 * init. The startup date is saved at most once per calendar day. The spending-quota answer
 * combines a legacy PlayerPrefs flag with the IAP manager's purchase record. init stores the
 * service references, loads these values and subscribes to SessionManager lifecycle events;
 * get_spending_quota_complete and save_game_state rely on those references.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using EZData;

public class State : MonoBehaviour {
    
    private const float DEFAULT_GAME_VOLUME = 7f;
    
    public static Sound s_sound_script = null;
    public static PopupManager s_popup_manager = null;

    public static float s_game_volume = DEFAULT_GAME_VOLUME;

    public static DateTime StartupTime { get; private set; }

    private static bool s_player_spending_quota_complete_legacy = false;
    private static bool s_loaded_player_spending_quota_complete = false;
    
    private static ItemStorage s_item_storage = null;
    private static Progression s_progression_system = null;
    private static IAPManager s_iap_manager = null;

    /// <summary>
    /// Backed by an EZData property, so bindings on PlayerCoinsScalingActiveProperty see every
    /// write through PlayerCoinsScalingActive.
    /// </summary>
    private static readonly EZData.Property<bool> _privatePlayerCoinsScalingActiveProperty = new EZData.Property<bool>();
    public static EZData.Property<bool> PlayerCoinsScalingActiveProperty { get { return _privatePlayerCoinsScalingActiveProperty; } }
    public static bool PlayerCoinsScalingActive {
        get { return PlayerCoinsScalingActiveProperty.GetValue(); }
        set { PlayerCoinsScalingActiveProperty.SetValue(value); }
    }
    
    public static bool s_is_first_app_session = false;
    public static bool IsFirstAppSession {
        get { return s_is_first_app_session; }
        private set { s_is_first_app_session = value; }
    }
    
    private static bool s_are_new_player_values_loaded = false;
    private static bool s_is_new_player = false;
    public static bool IsNewPlayer {
        // Loading lazily means reads made before init still reflect PlayerPrefs.
        get { if (!s_are_new_player_values_loaded) { load_new_player_values(); } return s_is_new_player; }
        private set { s_is_new_player = value; }
    }

	public void init(ItemStorage item_storage, Progression progression_system, Spawner spawner,
		CollectionsManager collections_manager, PopupManager popup_manager, IAPManager iap_manager) {
		s_item_storage = item_storage;
		s_progression_system = progression_system;
		s_popup_manager = popup_manager;
		s_iap_manager = iap_manager;

        load_new_player_values();
		load_state();
        // This runs after load_state so it compares against the stored date. With no stored date,
        // StartupTime is default(DateTime), year 1, so the first run saves today's time.
        update_and_save_startup_time();

        SessionManager.OnApplicationQuitEvent += on_application_quit_listener;
        SessionManager.OnApplicationPauseEvent += on_application_pause_listener;
        SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
        SessionManager.OnNewSessionCleanUpEvent += on_new_session_clean_up_listener;
	}

    private void load_state() {
        StartupTime = TimeUtility.get_date_from_key("startup_date", default(DateTime));
        load_spending_quota_complete_legacy();
    }
    
    private static void load_new_player_values() {
        if (s_are_new_player_values_loaded) {
            return;
        }
        s_are_new_player_values_loaded = true;
        
        // Only presence is checked; this class never writes "logoff_time" itself.
        if (!PlayerPrefs.HasKey("logoff_time")) {
            IsNewPlayer = true;
            IsFirstAppSession = true;
        }
    }
    
    private void on_application_quit_listener() {
        save();
    }
    
    private static void on_application_pause_listener(bool session_ending) {
        save();
    }
    
    private static void on_application_resume_listener(bool start_new_session) {
        update_and_save_startup_time();
    }
    
    private static void on_new_session_clean_up_listener() {
        // A new session clears only the new-player flag; IsFirstAppSession keeps its value.
        IsNewPlayer = false;
    }
    
    /// <summary>
    /// The pause and quit listeners call this method, but its body writes nothing.
    /// </summary>
    private static void save() {
    }
    
    private static void update_and_save_startup_time() {
        // A resume on the same calendar day leaves the stored time unchanged.
        if (StartupTime.Date != DateTime.Today) {
            StartupTime = System.DateTime.Now;
            TimeUtility.save_date_with_key("startup_date", StartupTime);
        }
    }
    
    public static bool get_spending_quota_complete() {
        if (!s_loaded_player_spending_quota_complete) {
            load_spending_quota_complete_legacy();
        }
        // The legacy flag is true only when "SpendingQuota" holds 1. s_iap_manager must already
        // have been set by init.
        return s_player_spending_quota_complete_legacy || s_iap_manager.MadePurchaseEver;
    }
    private static void load_spending_quota_complete_legacy() {
        if (s_loaded_player_spending_quota_complete) {
            return;
        }
        s_player_spending_quota_complete_legacy = (PlayerPrefs.GetInt("SpendingQuota", 0) == 1);
        s_loaded_player_spending_quota_complete = true;
    }
    
    /// <summary>
    /// Progression and the coins on the field are saved first so that PlayerPrefs.Save flushes
    /// everything written, including OriginalMachine's drop counter.
    /// </summary>
    public void save_game_state() {
        s_progression_system.save();
        s_item_storage.save_collectables_on_field();
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Calls to this method are compiled out unless DEBUG is defined.
    /// </summary>
    [Conditional("DEBUG")]
    public static void pulse_coin_counter_debug() {
        PlayerCoinsScalingActive = true;
    }
}
