/*
 * Gives feedback when coins or premium currency are gained, and exposes two UI flags as registered
 * named booleans. Awake registers both flags as false, and init subscribes to the coin-added and
 * dozer-dollar-earned events. play_no_coins_effect turns both flags on, and any coin addition
 * turns them off. Each listener picks a message from the source; when one is chosen, it shows the
 * message and plays the Sell sound.
 */
using UnityEngine;

public class ItemHandlerUI : MonoBehaviour
{
    private static NamedValueBool s_out_of_coins_effect_active;

    private const float COINS_ADDED_MESSAGE_DURATION = 5f;
    private const float DOZER_DOLLARS_ADDED_MESSAGE_DURATION = 5f;

    private static NamedValueBool s_coin_shop_button_particles_active = null;
    public static bool CoinShopButtonParticlesActive
    {
        // These accessors read and write the registered named values, so they need Awake to have
        // run first.
        get { return s_coin_shop_button_particles_active.Value; }
        private set { s_coin_shop_button_particles_active.Value = value; }
    }

    public static bool OutOfCoinsEffectActive 
    {
        get { return s_out_of_coins_effect_active.Value; }
        private set { s_out_of_coins_effect_active.Value = value; }
    }

    void Awake() {
        s_coin_shop_button_particles_active = NamedValueRegistry.Root.set_bool    ("ItemHandlerUI.CoinShopButtonParticlesActive",false);
        s_out_of_coins_effect_active = NamedValueRegistry.Root.set_bool("ItemHandlerUI.OutOfCoinsEffectActive", false);
    }

    public void init() {
        // init must run after Awake, because these listeners write to the named values that Awake
        // creates.
        CoinManager.on_coins_added_event += on_coins_added_listener;

        DozerDollarManager.on_dozer_dollar_earned_event += on_dozer_dollar_earned_listener;

    }

    private void apply_coin_award(string message, int amount)
    {
    }

    private void on_coins_added_listener(int amount, int delta, PlayerResourceChangeSource source)
    {
        // Every coin addition clears both flags, including additions from sources that produce no
        // message.
        CoinShopButtonParticlesActive = false;
        OutOfCoinsEffectActive = false;
        
        string message = string.Empty;
        // Any source not listed leaves the message empty, and the method returns before showing a
        // message or playing a sound. Example: IAP with delta 200 gives "+200 Coins!".
        switch (source)
        {
            case PlayerResourceChangeSource.IAP:
            case PlayerResourceChangeSource.DailyGift:
            case PlayerResourceChangeSource.MysteryBox:
                message = string.Format("+{0} Coins!", delta);
                break;
            case PlayerResourceChangeSource.GameCenter:
            case PlayerResourceChangeSource.OfferWall:
            case PlayerResourceChangeSource.IncentiveAd:
                message = string.Format("+{0} Free Coins!", delta);
                break;
            case PlayerResourceChangeSource.Debug:
                message = string.Format("+{0} Free Coins!(DEBUG)", delta);
                break;
        }

        if (string.IsNullOrEmpty(message))
            return;

        StatusMessage.show_message(message, COINS_ADDED_MESSAGE_DURATION);
        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.Sell);
    }

    private void on_dozer_dollar_earned_listener(int delta, DozerDollarEarnType earn_type, string id)
    {
        string message = string.Empty;
        switch(earn_type)
        {
            case DozerDollarEarnType.DailyGift:
            case DozerDollarEarnType.GenericAd:
            case DozerDollarEarnType.MysteryBox:
            // Example: delta 5 gives "+5 " followed by the plural currency name from
            // DozerDollarManager and "!". Earn types not listed produce nothing.
            message = string.Format("+{0} {1}!", delta, MonoBehaviourSingleton<DozerDollarManager>.Instance.PremiumCurrencyNamePlural);
            break;
            case DozerDollarEarnType.Debug:
            message = string.Format("+{0} {1}!(DEBUG)", delta, MonoBehaviourSingleton<DozerDollarManager>.Instance.PremiumCurrencyNamePlural);
            break;
        }

        if (string.IsNullOrEmpty(message))
            return;

        StatusMessage.show_message(message, COINS_ADDED_MESSAGE_DURATION);
        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.Sell);
    }

    public void play_no_coins_effect()
    {
        // Both flags are raised together and stay on until the next coin addition.
        CoinShopButtonParticlesActive = true;
        OutOfCoinsEffectActive = true;
    }
}
