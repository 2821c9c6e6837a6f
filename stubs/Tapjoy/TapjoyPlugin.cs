// Stand-in for the Tapjoy offer wall plug-in (not in the repo): connects without network traffic, reports a zero
// point balance and has no offer wall to show.
// Every answer is raised at once, inside the call that asks for it.
// Stand-in settings for tests (restore them after the test):
//   TapjoyPlugin.StandInConnectFails  - true: RequestTapjoyConnect raises connectCallFailed (default false: connectCallSucceeded).
//   TapjoyPlugin.StandInBalance       - the balance GetTapPoints reports (default 0); SpendTapPoints takes from it.
//   TapjoyPlugin.StandInShowsOfferWall - true: ShowOffers "shows" the wall and raises viewClosed(OFFERWALL)
//                                       (default false: showOffersFailed, nothing to show).
using System;

/// <summary>The kinds of Tapjoy view that can be closed.</summary>
public enum TapjoyViewType
{
    OFFERWALL = 0,
}

/// <summary>The Tapjoy offer wall calls the game makes, and the callbacks it subscribes to.</summary>
public static class TapjoyPlugin
{
    /// <summary>Stand-in setting: true makes the connect fail.</summary>
    public static bool StandInConnectFails = false;

    /// <summary>Stand-in setting: the point balance on the (absent) Tapjoy server.</summary>
    public static int StandInBalance = 0;

    /// <summary>Stand-in setting: true makes ShowOffers open and close an (empty) offer wall.</summary>
    public static bool StandInShowsOfferWall = false;

    public static event Action connectCallSucceeded;
    public static event Action connectCallFailed;
    public static event Action<int> getTapPointsSucceeded;
    public static event Action getTapPointsFailed;
    public static event Action<int> spendTapPointsSucceeded;
    public static event Action spendTapPointsFailed;
    public static event Action showOffersFailed;
    public static event Action<TapjoyViewType> viewClosed;

    /// <summary>Connects (no traffic): raises connectCallSucceeded, or connectCallFailed when StandInConnectFails.</summary>
    public static void RequestTapjoyConnect(string appId, string secretKey)
    {
        if (StandInConnectFails)
        {
            connectCallFailed?.Invoke();
        }
        else
        {
            connectCallSucceeded?.Invoke();
        }
    }

    /// <summary>Raises getTapPointsSucceeded with StandInBalance (0 unless a test set it).</summary>
    public static void GetTapPoints()
    {
        getTapPointsSucceeded?.Invoke(StandInBalance);
    }

    /// <summary>Takes the amount from StandInBalance and raises spendTapPointsSucceeded with what remains; an
    /// amount that is not positive or more than the balance raises spendTapPointsFailed.</summary>
    public static void SpendTapPoints(int amount)
    {
        if (amount <= 0 || amount > StandInBalance)
        {
            spendTapPointsFailed?.Invoke();
            return;
        }
        StandInBalance -= amount;
        spendTapPointsSucceeded?.Invoke(StandInBalance);
    }

    /// <summary>Nothing to show: raises showOffersFailed (or, with StandInShowsOfferWall, viewClosed(OFFERWALL)).</summary>
    public static void ShowOffers()
    {
        if (StandInShowsOfferWall)
        {
            viewClosed?.Invoke(TapjoyViewType.OFFERWALL);
        }
        else
        {
            showOffersFailed?.Invoke();
        }
    }

    /// <summary>Reports a completed action to Tapjoy: does nothing here.</summary>
    public static void ActionComplete(string actionId)
    {
    }
}
