/*
 * Connects the jackpot HUD's buttons to the slot-machine spin flow. It also publishes HUD state
 * values that UI bindings can read. Awake loads the layout and publishes the coin-drop flag, the
 * spin cost and an affordability flag, then registers three named button callbacks. The
 * affordability flag is recomputed on enable and whenever premium currency changes. When there are
 * no spins left, the spin button opens a buy dialog and a resource bar; the buy and dismiss
 * handlers later close that bar and move the camera between the main screen and the slot machine.
 */
using UnityEngine;

public class HUDJackpot : MonoBehaviour
{
    private const int SPIN_ITEM_PREMIUM_COST = 1;

    //===========================================================================
    void Awake()
    {
        // Loads the layout picked by the serialized selector. Everything after the null check,
        // including callback registration and the currency subscription, runs only when a layout
        // object comes back.
        GameObject current_hud_gameobject = m_hud_layout_loader.Loader.load();
        
        // The HUD might not be available due to a conditional segment, so just return.
        if (current_hud_gameobject == null)
            return;
        
        CoinDropIndicatorConfig coin_drop_config = current_hud_gameobject.GetComponent<CoinDropIndicatorConfig>();
        // True only when the layout has a CoinDropIndicatorConfig whose HasCoinDropLimiter is set;
        // a layout without that component publishes false.
        NamedValueRegistry.Root.set_bool("HUDJackpot.HasCoinDropIndicator", coin_drop_config != null && coin_drop_config.HasCoinDropLimiter);
        NamedValueRegistry.Root.set_int("HUDJackpot.SpinPremiumCurrencyCost", SPIN_ITEM_PREMIUM_COST);
        // The returned NamedValueBool is kept so refresh_affordable can update this same registry
        // entry later; it reads false until OnEnable or a premium currency change recomputes it.
        m_slot_spin_purchase_is_affordable = NamedValueRegistry.Root.set_bool("HUDJackpot.SpinPurchaseIsAffordable", false);
        
        // These names are the keys that UI buttons use to reach the handlers below through the
        // default callback registry.
        DefaultCallbackRegistry.Instance.register_callback("OnSpinButtonClicked", on_spins_button_clicked);
        DefaultCallbackRegistry.Instance.register_callback("HUDJackpot.OnBuySpinButtonClicked", on_buy_spin_button_clicked);
        DefaultCallbackRegistry.Instance.register_callback("HUDJackpot.OnSpinDialogDismissed", on_spin_dialog_dismissed);
        
        PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;
    }

    //===========================================================================
    public void OnEnable()
    {
        refresh_affordable();
    }

    //===========================================================================
    public void on_player_resource_changed_listener(PlayerResourceType resource_type, int dollars, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
    {
        // Only premium currency affects whether a spin can be bought, so changes to other resource
        // types are ignored.
        if (resource_type != PlayerResourceType.PremiumCurrency)
            return;
        
        refresh_affordable();
    }

    //===========================================================================
    private void refresh_affordable()
    {
        int currency_count = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PremiumCurrency);
        // Example: with a cost of 1, a balance of 0 publishes false and a balance of 1 or more
        // publishes true.
        m_slot_spin_purchase_is_affordable.set_value(currency_count >= SPIN_ITEM_PREMIUM_COST);
    }

    //===========================================================================
    private void on_spin_dialog_dismissed(int index, GameObject button)
    {       
        // Just resume game
        if (m_resource_bar != null)
        {
            // The resource bar only exists after the buy-spins dialog was opened from
            // on_spins_button_clicked, hence the null check.
            m_resource_bar.dismiss();
        }
        
        // Reverse transition the camera.
        if(MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.IsViewingSlotMachine)
        {
            // Moves the camera back to the main screen only when it is currently showing the slot
            // machine.
            MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.play_slot_machine_to_main_screen(false);
        }
    }

    //===========================================================================
    private void on_spins_button_clicked(int index, GameObject button)
    {
        // Clicks are ignored while Menus reports that HUD buttons are not ready; an accepted click
        // records the press time before acting.
        if (!Menus.IsHUDButtonReady)
            return;

        Menus.update_button_press_time();

        // With spins left, the camera goes straight to the slot machine. With none, the buy-spins
        // dialog opens along with a resource bar created under the UI camera, which the buy and
        // dismiss handlers close later.
        if(MonoBehaviourSingleton<JackpotSlotMachine>.Instance.Spins > 0)
        {
             // Camera Play Slotmachine Transition
            MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.play_main_screen_to_slot_machine(false);
        }
        else
        {
            MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_buy_spins_dialog_resource_id, null);
            m_resource_bar = MonoBehaviourSingleton<ResourceManager>.Instance.create(m_resource_bar_resource_id, UICamera.mainCamera.transform, true).GetComponent<ResourceBar>();
        }
    }
    
    //===========================================================================
    private void on_buy_spin_button_clicked(int index, GameObject button)
    {
        // Checks the balance again at purchase time instead of relying on the published flag. When
        // the balance is short, it opens the premium not-enough-currency dialog and passes along
        // whether a resource bar is showing.
        if(MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.PremiumCurrency, SPIN_ITEM_PREMIUM_COST))
        {
            // Takes exactly one premium unit, tagged with the mini-game consumable change type and
            // the BuySpin source.
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PremiumCurrency, SPIN_ITEM_PREMIUM_COST, 
                    PlayerResourceChangeType.MiniGameConsumable, null, "BuySpin");
            
            // Each purchase grants one spin, and the camera only moves if it is not already on the
            // slot machine.
            MonoBehaviourSingleton<JackpotSlotMachine>.Instance.add_spins(1);
            
            // Camera Play Slotmachine Transition
            if(!MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.IsViewingSlotMachine)
            {
                MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.play_main_screen_to_slot_machine(false);
            }
        }
        else
        {
            // not enough premiums popup.  Yellow.
            MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, "BuySpin", SPIN_ITEM_PREMIUM_COST, m_resource_bar != null, null);
        }
        
        // Runs after either branch, so the resource bar is dismissed after the
        // m_resource_bar_hide_delay wait (1 by default) whether or not the purchase succeeded.
        GameHelper.wait_to_call(this, () => 
        {
            m_resource_bar.dismiss();
        }, m_resource_bar_hide_delay, false);
    }
    
    // ---------------------------------------

    [SerializeField]
    private ResourceID m_buy_spins_dialog_resource_id;
    [SerializeField]
    private ResourceID m_resource_bar_resource_id;
    [SerializeField]
    private LeanplumResourceSelector m_hud_layout_loader;

    /// <summary>
    /// Set when the buy-spins dialog opens; read by both the buy handler and the dismiss handler.
    /// </summary>
    private ResourceBar m_resource_bar;
    private NamedValueBool m_slot_spin_purchase_is_affordable;

    [SerializeField]
    private float m_resource_bar_hide_delay = 1f;
}
