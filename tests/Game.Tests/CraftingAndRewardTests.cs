using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Video rewards and the crafting area. Only classes of this area that are in the build are
/// tested: the crafting trade and the IncentiveManager grant wait for KompuGacha,
/// PlayerResourceManager, IncentiveManager and AdSystem to compile.
/// </summary>
public class CraftingAndRewardTests : EngineTestBase
{
	/// <summary>
	/// IncentiveManager finds the reward of a video by Identifier among the components on its
	/// object, so every reward type must answer to its own, valid identifier.
	/// </summary>
	[Fact]
	public void every_incentive_reward_has_its_own_identifier()
	{
		GameObject manager_object = new GameObject("IncentiveManager");
		List<Type> reward_types = typeof(IncentiveReward).Assembly.GetTypes()
			.Where(t => t.IsSubclassOf(typeof(IncentiveReward)) && !t.IsAbstract).ToList();
		List<IncentiveRewardType> identifiers = reward_types
			.Select(t => ((IncentiveReward)manager_object.AddComponent(t)).Identifier).ToList();

		Assert.True(reward_types.Count >= 19);
		Assert.DoesNotContain(IncentiveRewardType.Invalid, identifiers);
		Assert.Equal(identifiers.Count, identifiers.Distinct().Count());
	}

	/// <summary>A granted video raises only the completion event, a failed one only the failure event.</summary>
	[Fact]
	public void common_keys_reward_reports_success_and_failure_apart()
	{
		IncentiveReward reward = new GameObject("IncentiveManager").AddComponent<IncentiveRewardCommonKeys>();
		int completed = 0, failed = 0;
		Action on_complete = () => completed++;
		Action on_failed = () => failed++;
		IncentiveRewardCommonKeys.on_video_complete_event += on_complete;
		IncentiveRewardCommonKeys.on_video_failed_event += on_failed;
		try
		{
			reward.on_success(null);
			Assert.Equal((1, 0), (completed, failed));
			reward.on_failure();
			Assert.Equal((1, 1), (completed, failed));
		}
		finally
		{
			IncentiveRewardCommonKeys.on_video_complete_event -= on_complete;
			IncentiveRewardCommonKeys.on_video_failed_event -= on_failed;
		}
	}

	/// <summary>
	/// Automated input switches tutorials off; the first-time tutorial then does not count as
	/// running even though it is not done.
	/// </summary>
	[Fact]
	public void switched_off_tutorials_hide_the_new_tutorial()
	{
		TutorialPopup popup = new GameObject("TutorialPopup").AddComponent<TutorialPopup>();
		Assert.True(popup.IsNewTutorialActive);

		popup.IsTutorialActive = false;
		Assert.False(popup.IsFTUETutorialDone);
		Assert.False(popup.IsNewTutorialActive);
	}
}
