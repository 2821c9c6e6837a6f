using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public static class UserIDs
{
    private static readonly Regex GUID_REGEX_FORMAT = new Regex(@"^[a-f0-9]{8}-[a-f0-9]{4}-[a-f0-9]{4}-[a-f0-9]{4}-[a-f0-9]{12}");



    private const string NEW_GUID_CREATED_METRIC_KEY = "Initial";
    private const string NEW_GUID_RECREATED_METRIC_KEY = "Reset";
    private const string NEW_GUID_FORCED_METRIC_KEY = "ForcedSet";
    private const string USER_GUID_SAVE_KEY = "UserIDs::user_guid";
    public const string GC_ID_KEY = "gc_id";
    public const string FACEBOOK_ID_KEY = "facebook_id";
    public const string GAME_CENTER_ID_KEY = "gamecenter_id";
    public const string GOOGLE_PLAY_GAMES_ID_KEY = "gpgs_id";
    public const string VENDOR_ID_KEY = "vendor_id";
    public const string ADVERTISER_ID_KEY = "advertiser_id";
    public const string DEVICE_ID_KEY = "device_id";
    public const string USER_GUID_ID_KEY = "user_guid_id";



    // MEMBERS //////////////////////////////////////////////////////////////
    public static event Action<UserIDType> on_user_id_changed_event = null;
    private static List<UserIDType> s_user_id_type_waterfall = new List<UserIDType> { UserIDType.GCID, UserIDType.GooglePlayGames, UserIDType.GameCenter, UserIDType.AdvertiserID, UserIDType.UserGUID,  UserIDType.VendorID }; // If you are adding a new type, this is the place to add it to the waterfall
    private static string s_guid_generation_type = string.Empty;
    private static string s_user_guid = string.Empty;

    public static string UserGUID
    {
        get
        {
            if (string.IsNullOrEmpty(s_user_guid))
            {
                load_user_guid();
            }
            return s_user_guid;
        }
    } // UserGUID



    //////////////////////////////////////////////////////////////////////////
    // INITIALIZATION
    //////////////////////////////////////////////////////////////////////////
    public static void initialize()
    {
        // Triggered for all social accounts
        AccountsManager.on_account_login_event += (AccountResponseInfo info) => { on_login_complete_listener(UserIDType.GCID); };
        GCGooglePlayGamesManager.on_login_complete_event += () => { on_login_complete_listener(UserIDType.GooglePlayGames); };
        GCGameCenterManager.on_login_complete_event += () => { on_login_complete_listener(UserIDType.GameCenter); };
    } // initialize



    // EVENTS
    private static void on_login_complete_listener(UserIDType type)
    {
        if (on_user_id_changed_event != null)
        {
            on_user_id_changed_event(type);
        }
    } // on_login_complete_listener



    // INTERFACE
    public static void set_default_id_waterfall(UserIDType[] waterfall)
    {
        var new_waterfall = waterfall.Distinct().ToList();
        new_waterfall.Remove(UserIDType.INVALID);
        if (new_waterfall.Count == 0)
            return;

        s_user_id_type_waterfall = new_waterfall;
    } // set_default_id_waterfall



    // get_user_id
    public static string get_user_id()
    {
        foreach (UserIDType type in s_user_id_type_waterfall)
        {
            if (type == UserIDType.INVALID)
                continue;

            string id = UserIDs.get_user_id(type);
            if (!string.IsNullOrEmpty(id))
                return id;
        }
        return string.Empty;
    } // get_user_id

    public static string get_user_id(UserIDType type)
    {
        switch (type)
        {
            case UserIDType.GooglePlayGames: // Specifically match gpgs logged in id instead of player id
                if (GCGooglePlayGamesManager.Instance.IsLoggedIn && !string.IsNullOrEmpty(GCGooglePlayGamesManager.Instance.CurrentUser.Id))
                    return GCGooglePlayGamesManager.Instance.CurrentUser.Id;
                break;

            case UserIDType.GameCenter:
                if (GCGameCenterManager.IsLoggedIn && !string.IsNullOrEmpty(GCGameCenterManager.UserID))
                    return GCGameCenterManager.UserID;
                break;

            case UserIDType.GCID:
                if (Singleton<AccountsManager>.Instance.IsLoggedIn && !string.IsNullOrEmpty(Singleton<AccountsManager>.Instance.GCID))
                    return Singleton<AccountsManager>.Instance.GCID;
                break;

            case UserIDType.AdvertiserID:
                if (DeviceUtilities.IsAdTrackingEnabled && DeviceUtilities.IsAdvertiserIDObtained)
                    return DeviceUtilities.AdvertiserID;
                break;

            case UserIDType.UserGUID:
                return UserGUID;

            case UserIDType.VendorID:
                return DeviceUtilities.get_vendor_id();

            case UserIDType.DeviceID:
                return DeviceUtilities.get_system_info_device_unique_identifier();
        } // switch

        return string.Empty;
    } // get_user_id

    // GUID
    private static void load_user_guid()
    {
        s_user_guid = PlayerPrefs.GetString(USER_GUID_SAVE_KEY, string.Empty);

        // Generate new key
        if (string.IsNullOrEmpty(s_user_guid))
        {
            reset_user_guid();
        }
    } // load_user_guid

    public static string reset_user_guid(string new_guid = "")
    {
        bool had_existing_guid = PlayerPrefs.HasKey(USER_GUID_SAVE_KEY);
        if (string.IsNullOrEmpty(new_guid)) // blank param returns a generated id
        {
            s_user_guid = System.Guid.NewGuid().ToString();
            s_guid_generation_type = (had_existing_guid ? NEW_GUID_RECREATED_METRIC_KEY : NEW_GUID_CREATED_METRIC_KEY);
#if UNITY_EDITOR
            Debug.Log("UserGUID has been generated: " + s_user_guid);
#endif //UNITY_EDITOR
        }
        else // param in which we're forcing it to a value
        {
            s_user_guid = new_guid.ToLower();
            s_guid_generation_type = NEW_GUID_FORCED_METRIC_KEY;
        }

        if (Singleton<Metrics>.Instance.Initialized)
        {
            send_guid_metric();
        }
        else
        {
            Metrics.OnInitializedEvent -= send_guid_metric;
            Metrics.OnInitializedEvent += send_guid_metric;
        }

        PlayerPrefs.SetString(USER_GUID_SAVE_KEY, s_user_guid);
        PlayerPrefs.Save();
        if (on_user_id_changed_event != null)
        {
            on_user_id_changed_event(UserIDType.UserGUID);
        }
        return s_user_guid;
    } // reset_user_guid

    private static void send_guid_metric()
    {
        Metrics.OnInitializedEvent -= send_guid_metric;
        if (string.IsNullOrEmpty(s_guid_generation_type))
            return;

        Dictionary<string, string> custom_dict = new Dictionary<string, string> {
            { "Type", s_guid_generation_type },
            { "Value", s_user_guid }
        };
        Metrics.track_event_debug(new MetricEventData("SetGUID", "CyleBex", "UserIDs", custom_dict));
        s_guid_generation_type = string.Empty;
    } // send_guid_metric



    public static Dictionary<string, string> get_all_device_ids()
    {
        Dictionary<string, string> ids = new Dictionary<string, string>();
        ids[DEVICE_ID_KEY] = DeviceUtilities.get_system_info_device_unique_identifier();
        ids[VENDOR_ID_KEY] = DeviceUtilities.get_vendor_id();
        if (DeviceUtilities.IsAdvertiserIDObtained)
        {
            ids[ADVERTISER_ID_KEY] = DeviceUtilities.AdvertiserID;
        }
        ids[USER_GUID_ID_KEY] = UserIDs.get_user_id(UserIDType.UserGUID);

        return ids;
    } // get_all_device_ids

    public static Dictionary<string, string> get_all_available_social_ids()
    {
        Dictionary<string, string> ids = new Dictionary<string, string>();
        if (GCGooglePlayGamesManager.Instance.IsLoggedIn && !string.IsNullOrEmpty(GCGooglePlayGamesManager.Instance.CurrentUser.Id))
            ids[GOOGLE_PLAY_GAMES_ID_KEY] = GCGooglePlayGamesManager.Instance.CurrentUser.Id;
        if (GCGameCenterManager.IsLoggedIn && !string.IsNullOrEmpty(GCGameCenterManager.UserID))
            ids[GAME_CENTER_ID_KEY] = GCGameCenterManager.UserID;
        if (Singleton<AccountsManager>.Instance.IsLoggedIn && !string.IsNullOrEmpty(Singleton<AccountsManager>.Instance.GCID))
            ids[GC_ID_KEY] = Singleton<AccountsManager>.Instance.GCID;

        return ids;
    } // get_all_available_social_ids

    public static Dictionary<string, string> get_all_available_ids()
    {
        Dictionary<string, string> ids = get_all_available_social_ids();
        get_all_device_ids().ToList().ForEach(x => ids[x.Key] = x.Value);

        return ids;
    } // get_all_available_ids
} // userIDs
