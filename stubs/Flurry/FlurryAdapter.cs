// Stand-in for the Flurry ads adapter (not in the repo): the game only subscribes to its video events, and no
// Flurry video or interstitial is ever shown here, so neither event is raised (never a reward).
using System;

/// <summary>The Flurry ad callbacks the game subscribes to.</summary>
public static class FlurryAdapter
{
    /// <summary>A video finished (the ad space is passed). Never raised here.</summary>
    public static event Action<string> OnVideoCompletedEvent;

    /// <summary>A video or interstitial failed to load (the placement is passed). Never raised here, since
    /// nothing asks Flurry for an ad.</summary>
    public static event Action<string> OnVideoOrInterstitialFailedToLoadEvent;
}
