// Stand-in for the Aarki Android offer wall plug-in (not in the repo): a balance check reports a zero balance; the
// offer wall and the registration do nothing.
// Every answer is raised at once, inside the call that asks for it.
// Stand-in settings for tests (restore them after the test):
//   AarkiAndroid.StandInBalance       - the balance checkBalance reports (default 0).
//   AarkiAndroid.StandInBalanceFails  - true: checkBalance raises userBalanceFailedEvent (default false).
using System;

/// <summary>The Aarki calls the game makes.</summary>
public static class AarkiAndroid
{
    /// <summary>Stand-in setting: the balance on the (absent) Aarki server.</summary>
    public static int StandInBalance = 0;

    /// <summary>Stand-in setting: true makes balance checks fail.</summary>
    public static bool StandInBalanceFails = false;

    /// <summary>Registers the app: does nothing here.</summary>
    public static void registerApp(string clientSecurityKey, string applicationId)
    {
    }

    /// <summary>Shows the offer wall of a placement: Android-only, does nothing here.</summary>
    public static void showOfferWall(string placementId)
    {
    }

    /// <summary>Raises userBalanceRetrievedEvent with StandInBalance (0 unless a test set it), or
    /// userBalanceFailedEvent when StandInBalanceFails.</summary>
    public static void checkBalance(string placementId)
    {
        AarkiAndroidManager.StandInAnswer(placementId, StandInBalanceFails, StandInBalance);
    }
}

/// <summary>The Aarki callbacks the game subscribes to.</summary>
public static class AarkiAndroidManager
{
    /// <summary>Placement id and balance.</summary>
    public static event Action<string, int> userBalanceRetrievedEvent;

    /// <summary>Placement id and status text.</summary>
    public static event Action<string, string> userBalanceFailedEvent;

    internal static void StandInAnswer(string placement_id, bool fails, int balance)
    {
        if (fails)
        {
            userBalanceFailedEvent?.Invoke(placement_id, "failed");
        }
        else
        {
            userBalanceRetrievedEvent?.Invoke(placement_id, balance);
        }
    }
}
