/// <summary>
/// Keys for the parameter dictionary that IDialogCallbacks.on_parameters receives, each paired with
/// an object value. Invalid is zero, so a default-initialized key reads as Invalid. Values run
/// without gaps from 0 to 39; adding new keys after 39 keeps existing numbers the same wherever
/// these keys are stored as integers.
/// </summary>
public enum DialogParamType
	{
		Invalid = 0,
		TransitionStart = 1,
		TransitionEnd = 2,
		DisplayTexture = 3,
		DisplayObject = 4,
		TextMain = 5,
		Collection = 6,
		PuzzleBoard = 7,
		PuzzlePieceNumCollected = 8,
		PuzzlePieceMaxNumCollected = 9,
		ExternalUrl = 10,
		InternalUrl = 11,
		PieceCollectedIconTexture = 12,
		PieceUncollectedIconTexture = 13,
		PurchaseComplete = 14,
		FeatureUnlockedWithDozerDollarCallback = 15,
		PuzzleBoardIdentifier = 16,
		PuzzleBoardPercentComplete = 17,
		OpenPuzzleBoardCallback = 18,
		PuzzleBoardCanSpawn = 19,
		PuzzleBoardDisplayName = 20,
		PuzzleBoardSpawnTimer = 21,
		PuzzleBoardUnlockMessage = 22,
		DozerDollarCost = 23,
		DozerDollarReward = 24,
		XpReward = 25,
		GameIconTexture = 26,
		PuzzleBoardPayToUnlockHeaderText = 27,
		PuzzleBoardPayToUnlockMainText = 28,
		PuzzleBoardIsLockedText = 29,
		PuzzleBoardUI = 30,
		GameIconTextureRound = 31,
		PieceSpawnedWithDozerDollarCallback = 32,
		PuzzleBoardInternalAdType = 33,
		PrizeCollectionName = 34,
		PrizeCollectionTierSelected = 35,
		Title = 36,
		Description = 37,
		IconName = 38,
		DisplayObjectPrefab = 39
	}
