// Stand-in for the AdMob Android plug-in (not in the repo): banner ads. There is no ad to show, so creating a banner
// raises failedToReceiveAdEvent; showing, hiding and destroying do nothing.
// Every answer is raised at once, inside the call that asks for it.
// Stand-in setting for tests (restore it after the test):
//   AdMobAndroid.StandInHasAd - true: createBanner raises receivedAdEvent (default false: failedToReceiveAdEvent).
using System;

/// <summary>Banner sizes.</summary>
public enum AdMobAndroidAd
{
    smartBanner = 0,
}

/// <summary>Where on the screen a banner sits.</summary>
public enum AdMobAdPlacement
{
    BottomCenter = 0,
}

/// <summary>The AdMob calls the game makes.</summary>
public static class AdMobAndroid
{
    /// <summary>Stand-in setting: true gives every created banner an ad.</summary>
    public static bool StandInHasAd = false;

    /// <summary>Starts the plug-in with the publisher id: does nothing here.</summary>
    public static void init(string publisherId)
    {
    }

    /// <summary>Creates a banner and loads an ad: raises failedToReceiveAdEvent (no fill), or receivedAdEvent
    /// when StandInHasAd.</summary>
    public static void createBanner(AdMobAndroidAd type, AdMobAdPlacement placement)
    {
        AdMobAndroidManager.StandInAnswer(StandInHasAd);
    }

    /// <summary>Hides (true) or shows (false) the banner: does nothing here.</summary>
    public static void hideBanner(bool shouldHide)
    {
    }

    /// <summary>Removes the banner: does nothing here.</summary>
    public static void destroyBanner()
    {
    }
}

/// <summary>The AdMob callbacks the game subscribes to.</summary>
public static class AdMobAndroidManager
{
    public static event Action receivedAdEvent;
    public static event Action<string> failedToReceiveAdEvent;

    internal static void StandInAnswer(bool has_ad)
    {
        if (has_ad)
        {
            receivedAdEvent?.Invoke();
        }
        else
        {
            failedToReceiveAdEvent?.Invoke("no fill");
        }
    }
}
