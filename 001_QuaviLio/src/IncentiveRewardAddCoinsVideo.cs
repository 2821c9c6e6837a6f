/*
 * Reward handler for AddCoins videos. It passes success and failure on as static events with no
 * arguments, and listeners decide what to grant. The two debug methods raise the same events
 * directly; calls to them are kept only in editor or DEBUG builds.
 */
using UnityEngine;
using System;

public class IncentiveRewardAddCoinsVideo : IncentiveReward
{
    public override IncentiveRewardType Identifier { get { return IncentiveRewardType.AddCoins; } }
	public static event Action on_video_complete_event;
    public static event Action on_video_failed_event;

    /// <summary>
    /// The reward string from the server is not used.
    /// </summary>
    public override void on_success(string reward)
    {
		if (on_video_complete_event != null)
        {
			on_video_complete_event();
        }
    }

    public override void on_failure()
    {
        if (on_video_failed_event != null)
        {
            on_video_failed_event();
        }
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public static void debug_video_complete()
    {
        if (on_video_complete_event != null)
        {
            on_video_complete_event();
        }
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public static void debug_video_failed()
    {
        if (on_video_failed_event != null)
        {
            on_video_failed_event();
        }
    }
}
