/// <summary>
/// Player resource kinds; Invalid is zero, crafting items span 7 to 10 by rarity, and the
/// special-event item is 12.
/// </summary>
public enum PlayerResourceType {
		Invalid = 0,
		None = Invalid, Unknown = Invalid, // Other names for no resource.
		PrimaryCurrency = 1,
		PremiumCurrency = 2,
		SpinWheelPrizes = 3,
		SpinWheelSpins = 4,

		QuestTokens = 5,

		SeasonalPoints = 6,

		CraftingItemCommon = 7,
		CraftingItemUncommon = 8,
		CraftingItemRare = 9,
		CraftingItemSuperRare = 10,

		ScratchOffTokens = 11,

		CraftingItemSpecialEvent = 12
	}
