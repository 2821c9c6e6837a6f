/*
 * Loads the Vanilla HUD layout and publishes whether it has a coin-drop limiter. It reloads the
 * layout whenever HUDManager raises its menu-screen-changed event. The spin button follows the
 * same flow as the Pirates HUD: it opens a purchase dialog when there are no consumables, or
 * switches to the main screen and activates the slot machine.
 */
using System;
using UnityEngine;

public class HUDVanilla : MonoBehaviour
{
    public static event Action on_spin_purchase_dialog_shown_event;

    //===========================================================================
    private void Awake()
    {
        // The event is static, so OnDestroy removes this subscription to keep a destroyed HUD from
        // being called.
        HUDManager.on_menu_screen_changed_event += on_menu_screen_changed_listener;

        load_hud();
    }

    //===========================================================================
    void OnDestroy()
    {
        HUDManager.on_menu_screen_changed_event -= on_menu_screen_changed_listener;
    }

    //===========================================================================
    void load_hud()
    {
        // The loaded object is kept in m_current_hud so that a screen change can destroy it before
        // loading again.
        m_current_hud = m_hud_layout_new_menu_and_dual_toast_loader.load();
        
        // The HUD might not be available due to a conditional segment, so just return.
        if (m_current_hud == null)
            return;

        CoinDropIndicatorConfig coin_drop_config = m_current_hud.GetComponent<CoinDropIndicatorConfig>();
        // Same rule as the Jackpot HUD but under its own key: true only when the layout has a
        // config with HasCoinDropLimiter set.
        NamedValueRegistry.Root.set_bool("HUDVanilla.HasCoinDropIndicator", coin_drop_config != null && coin_drop_config.HasCoinDropLimiter);
    }

    //===========================================================================
    private void on_menu_screen_changed_listener()
    {
        // Reload the HUD
        Destroy(m_current_hud);
        // The old layout is destroyed first, and load_hud is scheduled through wait_to_call rather
        // than called directly. It then republishes the coin-drop flag for the new layout.
        GameHelper.wait_to_call(this, load_hud);
    }

    //===========================================================================
    private void Start()
    {
        DefaultCallbackRegistry.Instance.register_callback("OnSpinButtonClicked", on_spin_button_clicked_listener);
    }

    //===========================================================================
    private void on_spin_button_clicked_listener(int index, GameObject button)
    {
        MiniGameSlots slotMachine = MonoBehaviourSingleton<MiniGameManager>.Instance.get_mini_game_by_name("SlotMachine") as MiniGameSlots;

        // Don't do anything if we aren't in Slot machine.
        if (slotMachine == null)
			return;

        // Zero consumables opens the purchase dialog and raises the static event; otherwise the
        // main screen is forced and activation is deferred through wait_to_call.
        if(slotMachine.ConsumableCount == 0)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_purchase_spins_dialog_resource_id, null);
            if (on_spin_purchase_dialog_shown_event != null)
                on_spin_purchase_dialog_shown_event();
        }
        else 
        {
            Menus.set_screen(ScreenType.Main, true);

            GameHelper.wait_to_call(this, () =>
            {
                MonoBehaviourSingleton<MiniGameManager>.Instance.activate_mini_game("SlotMachine");
            });
        }
    }

    // ---------------------------------------
    
	[SerializeField] ResourceLoader m_hud_layout_new_menu_and_dual_toast_loader;
	
	[SerializeField] private ResourceID m_purchase_spins_dialog_resource_id;

    GameObject m_current_hud = null;
}
