using System;
using UnityEngine;

/// <summary>
/// Video reward for the prize box effect; listeners open the box. The reward string is ignored; success only raises the event.
/// </summary>
public class IncentiveRewardPrizeBox : IncentiveReward
{
	/// <summary>
	/// IncentiveManager picks this reward for IncentiveRewardType.PrizeBoxEffect.
	/// </summary>
	public override IncentiveRewardType Identifier { get { return IncentiveRewardType.PrizeBoxEffect; } }

	/// <summary>
	/// Raised when the video reward is granted.
	/// </summary>
	public static event Action on_video_complete_event;

	/// <summary>
	/// Raised when the video fails or its reward is refused.
	/// </summary>
	public static event Action on_video_failed_event;

	/// <summary>
	/// Raises the completion event.
	/// </summary>
	public override void on_success(string reward)
	{
		if (on_video_complete_event != null)
		{
			on_video_complete_event();
		}
	}

	/// <summary>
	/// Raises the failure event.
	/// </summary>
	public override void on_failure()
	{
		if (on_video_failed_event != null)
		{
			on_video_failed_event();
		}
	}
}
