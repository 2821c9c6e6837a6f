/// <summary>
/// Shop products: primary currency 1 to 4, premium 5 to 7; since Currency_Primary_2 equals 2, one
/// switch can't have cases for both it and PrimaryCurrencyTwo.
/// </summary>
public enum ShopProductType {
        Invalid = 0,
        PrimaryCurrencyOne = 1,
        PrimaryCurrencyTwo = 2,
        Currency_Primary_2 = PrimaryCurrencyTwo, // Another spelling of the same product.
        PrimaryCurrencyThree = 3,
        PrimaryCurrencyFour = 4,
        PremiumCurrencyOne = 5,
        PremiumCurrencyTwo = 6,
        PremiumCurrencyThree = 7
    }
