using System;
using UnityEngine;

/// <summary>
/// Video reward offered by the not-enough-currency dialog for primary currency; listeners grant the coins. The reward string is ignored; success only raises the event.
/// </summary>
public class IncentiveRewardNotEnoughCurrencyPrimary : IncentiveReward
{
	/// <summary>
	/// IncentiveManager picks this reward for IncentiveRewardType.NotEnoughCurrencyPrimary.
	/// </summary>
	public override IncentiveRewardType Identifier { get { return IncentiveRewardType.NotEnoughCurrencyPrimary; } }

	/// <summary>
	/// Raised when the video reward is granted.
	/// </summary>
	public static event Action on_video_complete_event;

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
	/// Nothing to undo: nobody listens for a failure of this reward.
	/// </summary>
	public override void on_failure()
	{
	}
}
