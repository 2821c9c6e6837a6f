/*
 * Runs an AdMob banner through the AdMobAndroid plugin. Awake registers the script with
 * StateScript and subscribes to the plugin's received and failed events, then waits one frame
 * before following network connection changes and running that handler once with the current
 * state. On a connect, a coroutine spaces banner creations at least ten seconds apart, checks
 * device limits, initializes the plugin and creates a bottom-centre smart banner; on a disconnect
 * the banner is hidden. Static flags, shared by every instance, record the last creation time,
 * whether a banner was received and whether it should show once an ad arrives.
 */
using UnityEngine;
using System.Collections;

public class AdMobScript : MonoBehaviour
{
    private const float MIN_TIME_BETWEEN_CREATE_BANNER = 10.0f;
    private const float MIN_CREATE_BANNER_YIELD = 0.1f;
    /// <summary>
    /// Starts at minus the interval, so a first creation at Time.time 0 sees 10 seconds elapsed and
    /// waits for nothing.
    /// </summary>
    private static float s_time_of_last_create_banner  = -MIN_TIME_BETWEEN_CREATE_BANNER;
    /// <summary>
    /// Only init_admob's first banner creation and set_banner_visible change this, so a later ad
    /// follows the last stored request.
    /// </summary>
    private static bool s_show_banner_on_recieve_ad     = false;
    private static bool s_create_banner_called          = false;
    /// <summary>
    /// Per instance: a connect that arrives while a wait is pending is dropped rather than queued.
    /// </summary>
    private bool m_init_admob_coroutine_active          = false;
    private static bool s_banner_recieved               = false;
    
    private void Awake()
    {
        StateScript.s_admob_script = this;

        AdMobAndroidManager.failedToReceiveAdEvent += failed_to_receive_ad_listener;
        AdMobAndroidManager.receivedAdEvent        += received_ad_listener;
        StartCoroutine(delay_startup());
    }

    private IEnumerator delay_startup()
    {
        yield return new WaitForEndOfFrame();
        NetworkStateManager.OnConnectedEvent += on_connection_changed_listener;
        // Running the handler with the current state lets a device that is already connected
        // initialize without waiting for a change event.
        on_connection_changed_listener(NetworkStateManager.isConnected);
    }

    private void received_ad_listener()
    {
        // When external banners are not wanted, neither the internal ad flag nor s_banner_recieved
        // is touched.
        if (!AdSystem.should_show_external_banner_ads())
        {
            return;
        }

        // A loaded external banner takes over from the internal ad.
        StateScript.s_ad_system_script.set_internal_ad_active(false);

        // A loaded ad stays hidden unless showing was requested and no interstitial is up.
        if (s_show_banner_on_recieve_ad && !AdSystem.IsInterstitialActive)
        {
            show_banner();
        }
        else
        {
            hide_banner();
        }

        //banner loaded so receive
        s_banner_recieved = true;
    }

    private void failed_to_receive_ad_listener(string error)
    {
        DebugManager.log(LogLevel.Warning, "AdMobScript::failed_to_receive_ad_event(" + error + ")", null);
        // On failure the internal ad takes the slot back and the banner counts as not received.
        StateScript.s_ad_system_script.set_internal_ad_active(true);
        hide_banner();
        //banner failed to load
        s_banner_recieved = false;
    }

    private void init_admob()
    {
        // Any early return leaves the plugin uninitialized and creates no banner.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        // OSX needs performance level 3 or more; Android needs a level above 2 and OS version 3.2
        // or later; other platforms pass straight through.
        if ((Platforms.platform == Platform.OSX) && (Utility.get_performance_level() < 3))
        {
            //no ads on our mac until performance level is 3
            return;
        }
        else if (Platforms.platform == Platform.Android)
        {
            //don't show pub lib ads on under powered devices
            if (Utility.get_performance_level() <= 2)
            {
                return;
            }

            //don't show pub ads on os versions less than 3.2
            if (SystemInfoHelper.is_os_version_greater_or_equal_to_this_version("3.2") == false)
            {
                return;
            }
        }

        init_plugin(AppIDs.AdMobMediationID);

        if (AdSystem.should_show_external_banner_ads())
        {
            // Only the first call turns on show-on-receive; later calls keep the value last stored
            // by set_banner_visible.
            if (!s_create_banner_called)
            {
                s_create_banner_called = true;
                s_show_banner_on_recieve_ad = true;
            }

            // Each initialization creates a banner again and restamps the creation time.
            create_banner();
        }
    }

    public void init_admob_debug()
    {
        if (Debug.isDebugBuild)
        {
            init_admob();
        }
    }

    //destorying the ad and recreating it within quick time will lead to error 0 in AdMob
    //usually when the player quickly bounces on the main menu and exits
    //so wait a moment before you show it
    //you used to get this by flipping and the bug would cause a reinstall
    private IEnumerator init_admob_coroutine()
    {
        if (!m_init_admob_coroutine_active)
        {
            m_init_admob_coroutine_active = true;
            // Example: a banner made at 4 s and a connect at 7 s give 3 s elapsed, so the wait is
            // 7 s; 9.95 s elapsed gives 0.05, raised to the 0.1 s floor.
            float time_since_last_create_banner = Time.time - s_time_of_last_create_banner;
            if (time_since_last_create_banner < MIN_TIME_BETWEEN_CREATE_BANNER)
            {
                yield return new WaitForSeconds(Mathf.Max(MIN_TIME_BETWEEN_CREATE_BANNER - time_since_last_create_banner, MIN_CREATE_BANNER_YIELD));
            }
            //reinit after connecting to network again
            init_admob();
            // Cleared only after init_admob, so the guard covers the whole wait.
            m_init_admob_coroutine_active = false;
        }
    }

    private void on_connection_changed_listener(bool is_connected)
    {
        if (is_connected)
        {
            StartCoroutine(init_admob_coroutine());
        }
        else
        {
            hide_banner();
        }
    }

    /// <summary>
    /// Acts at once and also stores the choice, so a banner received later is shown or hidden to
    /// match.
    /// </summary>
    public static void set_banner_visible(bool visible)
    {
        if (visible)
        {
            show_banner();
        }
        else
        {
            hide_banner();
        }

        s_show_banner_on_recieve_ad = visible;
    }

    private static void hide_banner()
    {
        AdMobAndroid.hideBanner(true);
    }

    private static void show_banner()
    {
        AdMobAndroid.hideBanner(false);
    }

    private static void init_plugin(string id)
    {
        AdMobAndroid.init(id);
    }

    // Destroy banner
    public static void destroy_banner()
    {
        AdMobAndroid.destroyBanner();
    }

    // Create banner
    private static void create_banner()
    {
        AdMobAndroid.createBanner(AdMobAndroidAd.smartBanner, AdMobAdPlacement.BottomCenter);
        // This timestamp is what init_admob_coroutine measures the ten-second spacing from.
        s_time_of_last_create_banner = Time.time;
    }

    /// <summary>
    /// True from a received ad until the next failure; ads ignored by received_ad_listener leave it
    /// unchanged.
    /// </summary>
    public static bool is_banner_ad_received()
    {
        return s_banner_recieved;
    }

    public static void create_banner_debug()
    {
        if (Debug.isDebugBuild)
        {
            create_banner();    
        }
    }
}
