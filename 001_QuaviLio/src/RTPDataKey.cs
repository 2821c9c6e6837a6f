/// <summary>
/// Integer keys for RTP data entries, from Undefined at 0 to RewardedChests at 29 with no gaps.
/// Because Undefined is zero, an unset key reads as Undefined; new keys go after 29 so existing
/// numbers stay the same.
/// </summary>
public enum RTPDataKey : int {
		Undefined = 0,
		CurrentLevel = 1,
		CurrentLevelProgress = 2,
		Resources = 3,
		DropCoinsRemaining = 4,
		Shake = 5,
		BannerIsDisplayed = 6,
		TapHereIsDispalyed = 7,
		BoardState = 8,
		Toasts = 9,
		FortuneWheelUnlocked = 10,
		ChipDozerUnlocked = 11,
		CraftingUnlocked = 12,
		ScreenState = 13,
		DailyQuests = 14,
		Shop = 15,
		RegenTimeRemaining = 16,
		SeasonalEvent = 17,
		CraftingEvent = 18,
		CoinsEarned = 19,
		CoinsDropped = 20,
		Items = 21,
		OfferWalls = 22,
		VideosWatched = 23,
		ScratchOff = 24,
		Prizelines = 25,
		PrimaryCurrencyNonCollection = 26,
		InterstitalsDisplayed = 27,
		IAPs = 28,
		RewardedChests = 29
	}
