/*
 * Builds a debug menu page of system diagnostics and toggles, plus sub-pages for cloud save state,
 * quality levels and time values. Each page-building method creates a DebugMenuFunction, fills it
 * with label and action entries through insert, and hands it to
 * DebugMenuDisplay.Instance.open_sub_menu. Labels are built from current values when the page is
 * built, so they are snapshots: after a toggle, the text stays the same until the page is rebuilt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[DebugMenuMainFunctionClass]
public static class DebugMenuOptionsSystem
{
    /// <summary>
    /// Registered through the attribute as the top-level "[System]" entry; the other methods here
    /// are reached only through the actions it inserts.
    /// </summary>
    [DebugMenuMainFunction("[System]", 10, new string[] { })]
    private static void debug_menu_items()
    {
        // The page receives its own builder method, so the display can presumably rebuild it;
        // entries with a null action are read-only info lines.
        var o = new DebugMenuFunction(debug_menu_items);
        o.insert("GCDateTime Device: " + GCDateTime.Now.ToString(), null, -1, null);
        o.insert("GCDateTime Network: " + GCDateTime.NetworkProjectedDate.ToString(), null, -1, null);

        o.insert("[Save System]", () => { save_system_menu(); }, -1, null);
        o.insert("Toggle FPS Counter", () => { toggle_fps_counter(); }, -1, null);
        o.insert("Stopwatch Logging Enabled: " + StopwatchHelper.IsStopwatchLoggingEnabled, () => { StopwatchHelper.IsStopwatchLoggingEnabled = !StopwatchHelper.IsStopwatchLoggingEnabled; }, -1, null);
        o.insert("[Quality]", () => { quality_menu(); }, -1, null);
        o.insert("[Time Manager]", time_manager_menu, -1, null);
        // Only adds a DebugDataWipe component to a new, unnamed GameObject; what happens next is
        // up to that component.
        o.insert("Delete Data & Quit", () => {
            new GameObject().AddComponent<DebugDataWipe>();
        }, -1, null);
        o.insert("Skip Tutorials: " + TutorialManager.TutorialsEnabled, () => { TutorialManager.TutorialsEnabled = !TutorialManager.TutorialsEnabled; }, -1, null);
        o.insert("Session Pause", () =>
        {
        }, -1, null);
        o.insert("Session Resume", () =>
        {
            // Only sets a flag on SessionManager; nothing here starts a session, so the effect
            // depends on the next resume.
            SessionManager.start_new_session_on_resume = true;
        }, -1, null);

        DebugMenuDisplay.Instance.open_sub_menu(o);
    }

    private static void save_system_menu()
    {
        var save_menu = new DebugMenuFunction(save_system_menu);

        // The URL is captured once at build time; the toggle lambda compares against this captured
        // value, not the live one, so pressing it twice without rebuilding sets the same URL
        // twice.
        string current_url = CloudSaveApiRelay.Url;

        save_menu.insert("Target Server: " + current_url, () =>
        {
            CloudSaveApiRelay.Url = current_url == "gcs://cloud-save.example/V1/cloudsave.php" ? "gcs://cloud-save-dev.example/V1/cloudsave.php" : "gcs://cloud-save.example/V1/cloudsave.php";
        }, -1, null);

        save_menu.insert("Can Fetch Data: " + CloudSaveHandler.CanFetchData, null, -1, null);
        save_menu.insert("Posts Pending: " + CloudSaveHandler.PendingPost, null, -1, null);
        save_menu.insert("Header Pending: " + CloudSaveHandler.IsRequestingHeader, null, -1, null);

        save_menu.insert("[Auto Post Info] ", () => { save_auto_post_menu(); }, -1, null);
        save_menu.insert("[Detailed Header Info]", () => { save_header_menu(); }, -1, null);

        List<CloudSaveInfo> headers = null;
        // TryGetValue plus the non-empty check guard the headers[0] access below; a missing key or
        // an empty list simply omits the line.
        if (GCCloudSaveManager.header.TryGetValue("CloudSaveCoinDozer", out headers) && !headers.is_null_or_empty())
            save_menu.insert("Latest Header TimeStamp: " + DateTimeUtilities.UNIX_EPOCH.AddSeconds(headers[0].Timestamp), null, -1, null);

        save_menu.insert("Current Cached CloudSave Info: ", null, -1, null);
        if (CloudSaveHandler.HasCloudData)
        {
            save_menu.insert("  Save Date: " + CloudSaveHandler.CloudDataSaveDate, null, -1, null);
            // The int cast truncates rather than rounds, so 12.9 seconds shows as 12.
            save_menu.insert("  Save Seconds In Game: " + (int)(CloudSaveHandler.CloudDataSecondsInGame), null, -1, null);
            save_menu.insert("  App Version: " + CloudSaveHandler.CloudDataVersion, null, -1, null);
            save_menu.insert("  Current XP: " + CloudSaveHandler.CloudDataPlayerXP, null, -1, null);
        }
        else
        {
            save_menu.insert("  No Cached Cloud Save", null, -1, null);
        }

        DebugMenuDisplay.Instance.open_sub_menu(save_menu);
    }

    private static void save_auto_post_menu()
    {
        var auto_post_menu = new DebugMenuFunction(save_auto_post_menu);

        auto_post_menu.insert("Active: " + CloudSaveHandler.IsAutoPostActive, null, -1, null);
        auto_post_menu.insert("Safe: " + CloudSaveHandler.IsAutoPostSafe, null, -1, null);
        auto_post_menu.insert("HeartBeat: " + CloudSaveHandler.HeartbeatTimeRemaining, null, -1, null);

        DebugMenuDisplay.Instance.open_sub_menu(auto_post_menu);
    }

    private static void save_header_menu()
    {
        var header_menu = new DebugMenuFunction(save_header_menu);

        // An empty header dictionary gets a placeholder line so the page is never blank.
        if (GCCloudSaveManager.header.Count == 0)
        {
            header_menu.insert("No Header Info Loaded", null, -1, null);
        }
        else
        {
            foreach (var kvp in GCCloudSaveManager.header)
            {
                // Each key becomes a heading with its entries indented beneath it; a key with an
                // empty list shows only its heading.
                header_menu.insert(string.Empty + kvp.Key + ":", null, -1, null);
                foreach (var item in kvp.Value)
                {
                    header_menu.insert("  TimeStamp: " + item.Timestamp + " SaveID: " + item.SaveId + " AppVersion: " + item.AppVersion, null, -1, null);
                }
            }
        }

        DebugMenuDisplay.Instance.open_sub_menu(header_menu);
    }

    private static void toggle_fps_counter()
    {
        // The UI flag is flipped first and then copied to the tracker, so FPS sampling runs only
        // while the counter is visible and the two never drift apart.
        MonoBehaviourSingleton<FpsTrackerUI>.Instance.IsFPSCounterVisible = !MonoBehaviourSingleton<FpsTrackerUI>.Instance.IsFPSCounterVisible;
        MonoBehaviourSingleton<FpsTracker>.Instance.IsTrackingFPS = MonoBehaviourSingleton<FpsTrackerUI>.Instance.IsFPSCounterVisible;
    }

    private static void quality_menu()
    {
        var o = new DebugMenuFunction(quality_menu);

        // Indexes refer to the project's quality list; passing true also applies expensive changes
        // such as anti-aliasing. The labels assume six levels in this order.
        o.insert("Quality: Fastest", () => { QualitySettings.SetQualityLevel(0, true); }, -1, null);
        o.insert("Quality: Fast", () => { QualitySettings.SetQualityLevel(1, true); }, -1, null);
        o.insert("Quality: Simple", () => { QualitySettings.SetQualityLevel(2, true); }, -1, null);
        o.insert("Quality: Good", () => { QualitySettings.SetQualityLevel(3, true); }, -1, null);
        o.insert("Quality: Beautiful", () => { QualitySettings.SetQualityLevel(4, true); }, -1, null);
        o.insert("Quality: Fantastic!", () => { QualitySettings.SetQualityLevel(5, true); }, -1, null);

        DebugMenuDisplay.Instance.open_sub_menu(o);
    }

    private static void time_manager_menu()
    {
        var o = new DebugMenuFunction(time_manager_menu);

        o.insert("LastConfirmedNetworkDate " + NetworkTime.LastConfirmedDate, null, -1, null);
        o.insert("ProjectedNetworkDate " + GCDateTime.NetworkProjectedDate, null, -1, null);
        o.insert("CurrentDeviceDate " + TimeManager.DeviceDate, null, -1, null);
        o.insert("InstallDate " + TimeManager.InstallDate, null, -1, null);
        // The "F" format gives fixed-point text with the culture's default decimal count, e.g.
        // 12.3456 becomes "12.35" under a two-digit culture.
        o.insert("SecondsCurrentSession " + TimeManager.SecondsCurrentSession.ToString("F"), null, -1, null);
        o.insert("SecondsInGame " + TimeManager.SecondsInGame.ToString("F"), null, -1, null);
        o.insert("TotalSecondsInGame " + TimeManager.TotalSecondsInGame.ToString("F"), null, -1, null);
        o.insert("SecondsUntilMidnight " + TimeManager.SecondsUntilMidnight.ToString("F"), null, -1, null);

        DebugMenuDisplay.Instance.open_sub_menu(o);
    }
}
