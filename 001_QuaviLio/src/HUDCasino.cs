/*
 * Handles the spin button: Start registers a listener, and each click looks up the slot machine
 * mini game, then either opens the spin purchase dialog and raises a static event when no
 * consumables remain, or switches to the main screen and activates the slot machine after a zero
 * delay.
 */
using System;
using UnityEngine;

public class HUDCasino : HUDVanilla {
    [SerializeField] private ResourceID m_purchase_spins_dialog_resource_id;

    public static event Action on_spin_purchase_dialog_shown_event;

    // Use this for initialization
    private void Start() {
        DefaultCallbackRegistry.Instance.register_callback(
            "OnSpinButtonClicked", on_spin_button_clicked_listener);
    }

    private void on_spin_button_clicked_listener(int index, GameObject button) {
        MiniGameSlots slots = MonoBehaviourSingleton<MiniGameManager>.Instance.
            get_mini_game_by_name("SlotMachine") as MiniGameSlots;

        // A missing mini game, or one that is not MiniGameSlots, ignores the click.
        if (slots == null) {
            return;
        }

        if (slots.ConsumableCount == 0) {
            MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_purchase_spins_dialog_resource_id, null);
            if (on_spin_purchase_dialog_shown_event != null) {
                on_spin_purchase_dialog_shown_event();
            }
        }

        else {
            Menus.set_screen(ScreenType.Main, true);
            GameHelper.wait_to_call(this, () =>
                MonoBehaviourSingleton<MiniGameManager>.Instance.activate_mini_game(
                    "SlotMachine"), 0f, true);
        }
    }
}
