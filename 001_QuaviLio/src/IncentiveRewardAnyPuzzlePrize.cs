/*
 * Reward handler for AnyPuzzlePrize videos that forwards success and failure to static events with
 * no arguments. The debug methods raise these events directly, and calls to them are kept only in
 * editor or DEBUG builds.
 */
using UnityEngine;
using System;

public class IncentiveRewardAnyPuzzlePrize : IncentiveReward
{
	public override IncentiveRewardType Identifier { get { return IncentiveRewardType.AnyPuzzlePrize; } }
	public static event Action on_video_complete_event;
	public static event Action on_video_failed_event;

	/// <summary>
	/// The reward string is ignored; listeners only learn that the video completed.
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
