/// <summary>
/// Reward kinds granted for incentives; Invalid is zero, so an unset value reads as Invalid. Values
/// run 1 to 25 without gaps, and some names also appear in IncentVideoPlacement, such as
/// PrizelineSpawn and SweepstakesDoubleEntry, but with different numbers.
/// </summary>
public enum IncentiveRewardType {
		Invalid = 0,
		PrimaryCurrency = 1,
		PremiumCurrency = 2,
		ImpulseSave = 3,
		ImpulseSpawn = 4,
		CommonKeys = 5,
		MysteryBox = 6,
		AnyPuzzlePrize = 7,
		SpinWheel = 8,
		SeasonalPrize = 9,
		AddCoins = 10,
		FakeOfferwallPrimary = 11,
		FakeOfferwallPremium = 12,
		GiantCoinEffect = 13,
		NotEnoughCurrencyPrimary = 14,
		NotEnoughCurrencyPremium = 15,
		CoinShowerEffect = 16,
		CoinWallEffect = 17,
		PrizeBoxEffect = 18,
		CraftingScreenEventKey = 19,
		WelcomeDialogCraftingEventKey = 20,
		OfferwallReplacementPrimaryCurrency = 21,
		OfferwallReplacementPremiumCurrency = 22,
		PrizelineSpawn = 23,
		SweepstakesDoubleEntry = 24,
		SeasonalMiniGamePlayOn = 25
	}
