/// <summary>
/// Where a rewarded video is offered; values 0 to 16 run without gaps and Invalid is -1, so a
/// default value reads as Debug.
/// </summary>
public enum IncentVideoPlacement {
		Debug = 0,
		WelcomeBack = 1,
		FTUE = 2,
		NotEnoughCurrency = 3,
		CraftingScreen = 4,
		MysteryBox = 5,
		BonusDialog = 6,
		SpinWheel = 7,
		Toast = 8,
		CraftingScreenEvent = 9,
		WelcomeBackCraftingEvent = 10,
		FreePremium = 11,
		FreePrimary = 12,
		PrizelineSpawn = 13,
		SweepstakesDoubleEntry = 14,
		SeasonalMiniGamePlayOn = 15,
		SeasonalPrize = 16,
		Invalid = -1
	}
