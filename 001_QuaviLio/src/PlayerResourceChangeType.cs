/// <summary>
/// Reasons a player resource changes. Values run 0 to 50 without gaps and Debug is 0, so a default
/// value reads as Debug rather than as a missing reason. NONE sits at 49 between
/// ScratchOffContinuePlay and SpinResult; adding new reasons after SpinResult keeps every existing
/// number unchanged.
/// </summary>
public enum PlayerResourceChangeType {
		Debug = 0,
		CoinDrop = 1,
		RegenOnline = 2,
		RegenOffline = 3,
		SellPrize = 4,
		Tutorial = 5,
		ItemCoin = 6,
		InAppPurchase = 7,
		GameCenter = 8,
		OfferWall = 9,
		IncentiveAd = 10,
		CasinoMachineSetup = 11,
		CraftingRareKeyPack = 12,
		MysteryBox = 13,
		JackpotDice = 14,
		Puzzle = 15,
		SpinWheel = 16,
		SeasonalMiniGameGiftHunt = 17,
		AddCoinsIncentive = 18,
		CraftingKeyPurchase = 19,
		ItemKey = 20,
		TradeIn = 21,
		Reward = 22,
		CraftingRewardPurchase = 23,
		DailyQuest = 24,
		SeasonalEventEnded = 25,
		ScratchOff = 26,
		PuzzlePieceReward = 27,
		MiniGameConsumable = 28,
		KompuGacha = 29,
		FreePremiumFTUE = 30,
		Notification = 31,
		ActivateBonusItem = 32,
		FullMoonModeTime = 33,
		DailyQuestFinishNow = 34,
		DailyQuestUnlock = 35,
		SpawnPuzzlePiece = 36,
		UnlockPuzzleBoard = 37,
		UnlockPrizeLineTier = 38,
		BoostPurchase = 39,
		ImpulseSavePuzzlePiece = 40,
		ImpulseSpawnPuzzlePiece = 41,
		PuzzleBoardReward = 42,
		SpecialCoin = 43,
		CraftingEventEnded = 44,
		AddPremiumIncentive = 45,
		SweepstakesPrize = 46,
		ScratchOffDoublePoints = 47,
		ScratchOffContinuePlay = 48,
		NONE = 49, // A change that statistics skip.
		SpinResult = 50
	}
