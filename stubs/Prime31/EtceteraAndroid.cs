// Stand-in for Prime31's Etcetera Android plug-in (not in the repo): the native "rate this app" dialog. There is
// no player to answer it, so it is answered at once, by default with "remind me later" (nothing is opened and the
// prompt may come again); this keeps a game that pauses for the dialog from staying paused.
// Stand-in setting for tests (restore it after the test):
//   EtceteraAndroid.StandInReviewAnswer - the button the absent player presses (default RemindMeLater; None: the
//                                         dialog is never answered, as on a device where the player never taps).
using System;

/// <summary>The Etcetera calls the game makes.</summary>
public static class EtceteraAndroid
{
    /// <summary>The buttons of the review dialog, for the stand-in setting.</summary>
    public enum StandInReviewButton
    {
        None = 0,
        RemindMeLater = 1,
        DontAskAgain = 2,
        WillOpenMarket = 3,
    }

    /// <summary>Stand-in setting: the answer the review dialog gets.</summary>
    public static StandInReviewButton StandInReviewAnswer = StandInReviewButton.RemindMeLater;

    /// <summary>Shows the review dialog; answered at once with StandInReviewAnswer. Nothing is opened.</summary>
    public static void askForReviewNow(string title, string message, bool isAmazonAppStore)
    {
        EtceteraAndroidManager.StandInAnswer(StandInReviewAnswer);
    }
}

/// <summary>The Etcetera callbacks the game subscribes to.</summary>
public static class EtceteraAndroidManager
{
    public static event Action askForReviewDontAskAgainEvent;
    public static event Action askForReviewRemindMeLaterEvent;
    public static event Action askForReviewWillOpenMarketEvent;

    internal static void StandInAnswer(EtceteraAndroid.StandInReviewButton button)
    {
        switch (button)
        {
            case EtceteraAndroid.StandInReviewButton.RemindMeLater:
                askForReviewRemindMeLaterEvent?.Invoke();
                break;
            case EtceteraAndroid.StandInReviewButton.DontAskAgain:
                askForReviewDontAskAgainEvent?.Invoke();
                break;
            case EtceteraAndroid.StandInReviewButton.WillOpenMarket:
                askForReviewWillOpenMarketEvent?.Invoke();
                break;
        }
    }
}
