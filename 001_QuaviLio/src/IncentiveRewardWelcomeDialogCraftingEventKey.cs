using System;
using UnityEngine;

/// <summary>
/// Video reward for the crafting event keys offered on the welcome back dialog; listeners spawn the keys. The reward string is ignored; success only raises the event.
/// </summary>
public class IncentiveRewardWelcomeDialogCraftingEventKey : IncentiveReward
{
	/// <summary>
	/// IncentiveManager picks this reward for IncentiveRewardType.WelcomeDialogCraftingEventKey.
	/// </summary>
	public override IncentiveRewardType Identifier { get { return IncentiveRewardType.WelcomeDialogCraftingEventKey; } }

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
