/// <summary>
/// Free coin placements use 0 to 8 and premium placements 100 to 106, so a value's range tells the
/// currency.
/// </summary>
public enum OfferWallPlacement {

        // Starts at 0
        FreeCoinsIndex = 0,
        None = FreeCoinsIndex, // The coin range's start, like FreePremiumCurrencyIndex: no placement of its own.
        DebugFreeCoins = 1,
        MenuFreeCoins = 2,
        OutOfCurrencyFreeCoins = 3, // FTUE Out of Coins
        WelcomeBackFreeCoins = 4,
        ShopFreeCoins = 5,
        HudFreeCoins = 6,  // New Offer Wall
        ToastFreeCoins = 7, // New Offer Wall
        TreasureFreeCoins = 8,

        // Starts at 100
        FreePremiumCurrencyIndex = 100,
        DebugFreePremiumCurrency = 101,
        MenuFreePremiumCurrency = 102,
        OutOfCurrencyFreePremiumCurrency = 103,
        WelcomeBackFreePremiumCurrency = 104,
        ShopFreePremiumCurrency = 105,
        ToastFreePremiumCurrency = 106,

        /// <summary>
        /// Invalid is -1, outside both ranges.
        /// </summary>
        Invalid = -1

    }
