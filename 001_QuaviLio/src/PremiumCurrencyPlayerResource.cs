/// <summary>
/// Premium currency resource whose names become fixed strings on the Vanilla platform. Its init
/// seeds its own save key from the PlayerDozerDollars key, or from the A/B starting amount when
/// that key is missing too, before the base load runs. Once its own key exists, the
/// PlayerDozerDollars key is deleted.
/// </summary>
public class PremiumCurrencyPlayerResource : PlayerResource
{
    public override string NameSingular {
        get { 
            if (Platforms.IsVanilla) {
                return "Dozer Dollar";
            }
            
            return base.NameSingular;
        }
    }
    
    public override string NamePlural {
        get { 
            if (Platforms.IsVanilla) {
                return "Dozer Dollars";
            }
            
            return base.NamePlural;
        }
    }

    public override void init() {
        int initial_premium_currency_amount = ABVariables.PREMIUM_CURRENCY_STARTING_AMOUNT.Value;
        int premium_currency_save_value = SaveSystemHelper.get_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerDozerDollars), initial_premium_currency_amount);
        
        if (!SaveSystemHelper.has_key(SaveKey)) {
            SaveSystemHelper.set_int(SaveKey, premium_currency_save_value);
        }
        else {
            SaveSystemHelper.delete_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerDozerDollars));
        }

        base.init();
    }
}
