/// <summary>
/// Where a rewarded chest came from; PendingRewardsLoaded uses -1.
/// </summary>
public enum RewardedChestSource {
		PendingRewardsLoaded = -1,
		ScratchOff = 0,
		DailyQuest = 1,
		Crafting = 2,
		IAP = 3,
		CraftingEvent = 4
	}
