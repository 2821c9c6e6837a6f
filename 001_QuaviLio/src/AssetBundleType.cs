/// <summary>
/// Asset bundle kinds: Invalid is -1, seasonal entries span 1 to 12, LifeCycleEvent is 13 and the
/// frost crafting event is 101.
/// </summary>
public enum AssetBundleType {
		Invalid = -1,
		SeasonalNewYear = 1,
		SeasonalValentine = 2,
		SeasonalStPatrick = 3,
		SeasonalEaster = 4,
		SeasonalMothersDay = 5,
		SeasonalFathersDay = 6,
		SeasonalFourthOfJuly = 7,
		SeasonalSummerSale = 8,
		SeasonalLaborDay = 9,
		SeasonalHalloween = 10,
		SeasonalThanksgiving = 11,
		SeasonalChristmas = 12,
		LifeCycleEvent = 13,
		CraftingEventFrostCoin = 101
	}
