/*
 * Game-wide singleton that registers version and user-id strings in the named-value registry and
 * logs platform, device and display details at init. It also works out whether this session is the
 * first since versioning began or the first after an update. Version data loads lazily from the
 * AppInfo resource the first time any version property is read: it compares the saved version with
 * the current one, records an update time when newer, and saves the current version. VersionString
 * and UserID write through registry entries created in register_named_values, so Awake must run
 * before they are set. A new session clears both first-session flags.
 */
using UnityEngine;
using GAUtilExtensions;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using GameFoundCore.Scripts;

public class sGame : MonoBehaviourSingleton<sGame>, INamedValueProvider
{
    private const string APP_INFO_RESOURCE_PATH_NAME = "AppInfo";
    private const string VERSION_NUMBER_SAVE_KEY = "Version";

    private static float s_previous_version;
    private static float s_current_version;
    public static string VersionString { get => s_version_string.get_value(); private set => s_version_string.set_value(value); }
    public static string UserID { get => s_user_id_string.get_value(); set => s_user_id_string.set_value(value); }
    /// <summary>
    /// Each version getter loads lazily, so reading one before init still yields computed values.
    /// </summary>
    public static float CurrentVersion { get { if (!s_loaded_version) load_version_data(); return s_current_version; } }
    public static float PreviousVersion { get { if (!s_loaded_version) load_version_data(); return s_previous_version; } }

    public const string DEFAULT_GAME_OBJECT_TAG = "Untagged";

    private static bool s_first_session_since_versioning;
    private static bool s_first_session_with_new_update;

    public static bool IsVersioningSystemNew { get { if (!s_loaded_version) load_version_data(); return s_first_session_since_versioning; } }
    public static bool IsNewVersion { get { if (!s_loaded_version) load_version_data(); return s_first_session_with_new_update; } }

    private static AppInfo s_app_info = null;

    private void Awake()
	{
        Instance = this;
        register_named_values();
	}

    private static NamedValueString s_version_string = null;
    private static NamedValueString s_user_id_string = null;

    public void register_named_values()
    {
        s_version_string = NamedValueRegistry.Root.set_string("sGame.VersionString", string.Empty);
        s_user_id_string = NamedValueRegistry.Root.set_string("sGame.UserID", string.Empty);
    }

    public void init()
    {
        StopwatchHelper.Start(string.Empty);
        
        SessionManager.OnNewSessionCleanUpEvent += on_new_session_clean_up_listener;
        AccountsManager.on_account_login_event += on_account_login_listener;
        AccountsManager.on_display_name_change_event += on_display_name_change_listener;

        load_version_data();
        UserID = AccountsManager.Instance.GCDisplayName;
        // Produces "Free Google Play" on non-Amazon Android, for example; on other platforms it
        // appends the platform enum name.
        string platform_name = "Free ";
        if (Platforms.platform == Platform.Android)
            platform_name += Platforms.IsAmazon ? "Amazon" : "Google Play";
        else
            platform_name += Platforms.platform.ToString();
        Debug.Log("Coin Dozer " + platform_name + ", " + VersionString, this);
        Debug.Log("Device: " + SystemInfo.deviceModel, this);
        Debug.Log("Resolution: " + Screen.width + "x" + Screen.height, this);
        GameHelper.wait_to_call(this, ()=>
        {
            Debug.Log("Load Time: Game Load Complete: "+Time.realtimeSinceStartup, this);
        });

        string aspectRatio = AspectRatios.GetAspectRatio().ToString();
        // Every lowercase a and every underscore is removed from the enum name before it is
        // logged.
        aspectRatio = aspectRatio.Replace("a", string.Empty);
        aspectRatio = aspectRatio.Replace("_", string.Empty);
        Debug.Log("Aspect Ratio: " + aspectRatio, this);
        StopwatchHelper.Stop(string.Empty);
    }

    private void on_account_login_listener(AccountResponseInfo response_info)
    {
        UserID = AccountsManager.Instance.GCDisplayName;
    }

    private void on_display_name_change_listener(AccountsApiRelay.ErrorCode err, string display_name)
    {
        UserID = AccountsManager.Instance.GCDisplayName;
    }

    private static AppInfo get_app_info()
    {
        if (s_app_info == null)
        {
            // Cached after the first successful load. A missing or mistyped resource yields null,
            // so the load is retried on the next call.
            s_app_info = Resources.Load(APP_INFO_RESOURCE_PATH_NAME, typeof(AppInfo)) as AppInfo;
        }

        return s_app_info;
    }

    private static bool s_loaded_version = false;

    private static void load_version_data()
    {
        AppInfo app_info = get_app_info();

        s_current_version = app_info.Version;
        // Set on every call, even after the update comparison below has already run once.
        VersionString = "Version " + app_info.VersionString + "." + app_info.RevisionString;

        calculate_version_update_data();
    }

    private static void save_version()
    {
        // calculate_version_update_data sets s_loaded_version just before calling this, so nothing
        // is written before the comparison has happened.
        if (!s_loaded_version)
            return;

        SaveSystemHelper.set_float(VERSION_NUMBER_SAVE_KEY, s_current_version);
    }

    private static void calculate_version_update_data()
    {
        if (s_loaded_version) return;

        if (SaveSystemHelper.has_key(VERSION_NUMBER_SAVE_KEY))
        {
            // For example, a saved 1.2 against a current 1.3 flags the first session with a new
            // update and stores the update time. A saved value equal to or above the current one
            // sets no flag.
            s_previous_version = SaveSystemHelper.get_float(VERSION_NUMBER_SAVE_KEY, s_current_version);
            if (s_previous_version < s_current_version)
            {
                s_first_session_with_new_update = true;
                TimeUtility.save_date_with_key("Game::UpdateTime", GCDateTime.Now);
            }
        }
        else
        {
            // With no saved key, an existing player predates versioning and is flagged, while a
            // new player is not; in both cases previous equals current.
            if (!StateScript.IsNewPlayer)
            {
                s_first_session_since_versioning = true;
            }
            s_previous_version = s_current_version;
        }

        s_loaded_version = true;

        // Stores the current version so the next launch compares against it.
        save_version();
    }

    private void on_new_session_clean_up_listener()
    {
        // Only the flags are cleared. s_loaded_version stays true, so the comparison is not
        // repeated during this run.
        s_first_session_since_versioning = false;
        s_first_session_with_new_update = false;
    }
}
