// Stand-in for the Chartboost Android plug-in (not in the repo): interstitials. There is no interstitial to show,
// so showInterstitial raises didFailToLoadInterstitialEvent; the life-cycle calls do nothing.
// Every answer is raised at once, inside the call that asks for it.
// Stand-in setting for tests (restore it after the test):
//   ChartBoostAndroid.StandInInterstitialAnswer - null (default): no interstitial, didFailToLoadInterstitialEvent(location);
//                                                 any other text: the interstitial is shown and closed, and
//                                                 didFinishInterstitialEvent gets that text (e.g. "click" or "close").
using System;

/// <summary>The Chartboost calls the game makes.</summary>
public static class ChartBoostAndroid
{
    /// <summary>Stand-in setting: what a shown interstitial finishes with; null means there is none to show.</summary>
    public static string StandInInterstitialAnswer = null;

    /// <summary>Starts the plug-in with the app id and signature: does nothing here.</summary>
    public static void init(string appId, string appSignature)
    {
    }

    public static void onStart()
    {
    }

    public static void onStop()
    {
    }

    public static void onDestroy()
    {
    }

    /// <summary>Shows an interstitial at a location (null for the default): raises didFailToLoadInterstitialEvent,
    /// or didFinishInterstitialEvent when StandInInterstitialAnswer is set.</summary>
    public static void showInterstitial(string location)
    {
        ChartBoostAndroidManager.StandInAnswer(location, StandInInterstitialAnswer);
    }
}

/// <summary>The Chartboost callbacks the game subscribes to.</summary>
public static class ChartBoostAndroidManager
{
    public static event Action<string> didFinishInterstitialEvent;
    public static event Action<string> didFailToLoadInterstitialEvent;

    internal static void StandInAnswer(string location, string answer)
    {
        if (answer == null)
        {
            didFailToLoadInterstitialEvent?.Invoke(location);
        }
        else
        {
            didFinishInterstitialEvent?.Invoke(answer);
        }
    }
}
