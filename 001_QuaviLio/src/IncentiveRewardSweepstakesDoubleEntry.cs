using UnityEngine;
using System;

/// <summary>
/// The reward of the sweepstakes double-entry video: a watched video lets the player's next daily claim count
/// double. SweepstakesClientManager listens to the events and makes the claim.
/// </summary>
public class IncentiveRewardSweepstakesDoubleEntry : IncentiveReward
{
	/// <summary>
	/// IncentiveRewardType.SweepstakesDoubleEntry.
	/// </summary>
	public override IncentiveRewardType Identifier { get { return IncentiveRewardType.SweepstakesDoubleEntry; } }

	/// <summary>
	/// Raised when the video was watched to the end.
	/// </summary>
	public static event Action on_video_complete_event;

	/// <summary>
	/// Raised when the video failed or was not watched to the end.
	/// </summary>
	public static event Action on_video_failed_event;

	/// <summary>
	/// The reward string is ignored here. Success only raises the event.
	/// </summary>
	public override void on_success(string reward)
	{
		if (on_video_complete_event != null)
		{
			on_video_complete_event();
		}
	}

	/// <summary>
	/// Raises the failed event.
	/// </summary>
	public override void on_failure()
	{
		if (on_video_failed_event != null)
		{
			on_video_failed_event();
		}
	}
}
