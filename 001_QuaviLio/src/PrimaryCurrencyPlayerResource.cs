/*
 * Seeds the primary currency's save key from the PlayerCoins key, or from the A/B starting amount
 * when neither key exists, before the base load; once its own key exists, the PlayerCoins key is
 * deleted.
 */
using UnityEngine;

public class PrimaryCurrencyPlayerResource : PlayerResource
{
    public override void init() {
        int initial_primary_currency_amount = ABVariables.PRIMARY_CURRENCY_STARTING_AMOUNT.Value;
        
        int premium_currency_save_value = SaveSystemHelper.get_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerCoins), initial_primary_currency_amount);
        
        if (!SaveSystemHelper.has_key(SaveKey)) {
            SaveSystemHelper.set_int(SaveKey, premium_currency_save_value);
        }
        else {
            SaveSystemHelper.delete_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerCoins));
        }

        base.init();
    }
}
