public enum IAPPurchaseSource {
	    /// <summary>
	    /// Invalid is -1, so the default 0 is NotEnoughCurrencyDynamicPlacement.
	    /// </summary>
	    Invalid = -1,

        // Game related
	    NotEnoughCurrencyDynamicPlacement = 0,
        SpinWheel = 1,
        WelcomeBackDynamicPlacement = 2,
        StarterPackDialog = 3,

        // Shop related
        ShopScreen = 4,

        // Crafting Event Related
        CraftingScreen = 5
	}
