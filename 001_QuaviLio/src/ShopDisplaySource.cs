/// <summary>
/// Invalid is -1, so 0 is the HUD shop button.
/// </summary>
public enum ShopDisplaySource {

        HUDCoinShopButton = 0,      // Lives on the Scene Interface
        MenuShopButton = 1,         // Lives on the Scene Menu
        CoinCounterButton = 2,      // Primary Currency Counter on the HUD
        PremiumCounterButton = 3,   // Premium Currency Counter on the HUD
        SlotMachine = 4,
        /// <summary>
        /// AutoOpen means the shop opened without a button press.
        /// </summary>
        AutoOpen = 5,               // type this is in isn't a button press
        OfferPackToast = 6,
        BonusDialog = 7,            // This is purchasing from the dialog
        /// <summary>
        /// BonusConfirmation comes from the confirm step, while BonusDialog comes from the dialog
        /// itself.
        /// </summary>
        BonusConfirmation = 8,      // This is purchasing from the confirm when sending to iap calc
        SpinPurchase = 9,
        NotEnoughCurrency = 10,     // This is purchasing from the nec dialog
        DailyQuestPremiumCounter = 11, // Daily Quest Purchase for more tokens

        Invalid = -1

    }
