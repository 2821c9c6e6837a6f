/// <summary>
/// Quest goal kinds; values 0 to 15 run without gaps and Invalid is -1, so a default value reads as
/// Shake.
/// </summary>
public enum QuestType {
		Invalid = -1,
		Shake = 0,
		MysteryBoxCollect = 1,
		PrizeCollect = 2,
		Boost = 3,
		FortuneWheel = 4,
		CoinDrop = 5,
		CoinCollect = 6,
		PrizeCollectNoGutters = 7,
		PuzzleCollect = 8,
		SpinSlotMachine = 9,
		CollectChipStacks = 10,
		Roll = 11,
		CollectGhostCoins = 12,
		CollectScratchOffCoins = 13,
		OpenRewardedChests = 14,
		CollectCraftingKeys = 15
	}
