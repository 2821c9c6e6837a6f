/*
 * Handles the spin button for the Pirates HUD. If the SlotMachine mini game has no consumables
 * left, it opens a purchase dialog and raises a static event. Otherwise it forces the main screen
 * and activates the mini game through a deferred call. It also implements ICallbackRegistry by
 * forwarding to its own private registry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HUDPirates : MonoBehaviour, ICallbackRegistry
{
    public static event Action on_spin_purchase_dialog_shown_event;

    // -----------------------------------------
    // Unity Functions
    //==========================================================================
    private void Start()
    {
        DefaultCallbackRegistry.Instance.register_callback("OnSpinButtonClicked", on_spin_button_clicked_listener);
    }
    
    // -----------------------------------------
    // Private Functions
    private void on_spin_button_clicked_listener(int index, GameObject button)
    {
        // A null result means no mini game called SlotMachine of type MiniGameSlots was found, and
        // the click is ignored.
        MiniGameSlots slotMachine = MonoBehaviourSingleton<MiniGameManager>.Instance.get_mini_game_by_name("SlotMachine") as MiniGameSlots;

        // Don't do anything if we aren't in Slot machine.
        if (slotMachine == null)
            return;

        // Zero consumables opens the purchase dialog and notifies subscribers. Any other count
        // switches to the main screen first and then activates the mini game through wait_to_call.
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
	
    #region ICallbackRegistry
    /// <summary>
    /// The interface is implemented explicitly and forwards to m_callbacks. That registry is
    /// separate from DefaultCallbackRegistry, where the spin handler is registered.
    /// </summary>
    bool ICallbackRegistry.call(string name, int index, GameObject game_object)
	{
		return m_callbacks.call(name, index, game_object);
	}
	
	IEnumerable<string> ICallbackRegistry.get_callbacks()
	{
		return m_callbacks.get_callbacks();
	}
	
	void ICallbackRegistry.register_callback(string name, CallbackRegistryDelegate callback)
	{
		m_callbacks.register_callback(name, callback);
	}
	#endregion
	
    // ---------------------------------------
    
	[SerializeField] ResourceID m_purchase_spins_dialog_resource_id;
	
    // ----------------------------------------
    // ICallbackRegistry
    // ----------------------------------------

    CallbackRegistry m_callbacks = new CallbackRegistry();
}
