/*
 * Shows the plus-one regen limit popup each time the level bonus manager reports a higher regen
 * limit bonus, and raises its own event when that popup completes.
 */
using System;

public class LevelBonusManagerUI : MonoBehaviourSingleton<LevelBonusManagerUI>
{
    public const string PLUS_ONE_REGEN_POPUP = "PlusOneRegenLimit";

    public static event Action on_plus_one_regen_popup_complete_event;

    private NamedValueInt m_level_regen_quantity;

    private void Awake() {
        MonoBehaviourSingleton<LevelBonusManagerUI>.Instance = this;
    }

    public void init() {
        StopwatchHelper.Start();
        m_level_regen_quantity = NamedValueRegistry.Root.set_int("LevelRegenPopUp.Quantity", 1);
        
        LevelBonusManager.on_regen_limit_bonus_increase_event += on_regen_limit_bonus_increase_listener;
        PopupManager.on_popup_complete_event += popup_complete_listener;
        StopwatchHelper.Stop();
    }

    private void on_regen_limit_bonus_increase_listener(int current_regen_limit_bonus, int previous_regen_limit_bonus) {
        // The quantity is always set to 1, whatever the size of the increase.
        m_level_regen_quantity.set_value(1);
        PopupManager.Instance.request_popup(false, PopupManager.PopupLocations.Center, PLUS_ONE_REGEN_POPUP, "Generic");
    }

    private void popup_complete_listener(string popup_id) {
        // Completions of other popup IDs are ignored.
        if (popup_id == PLUS_ONE_REGEN_POPUP) {
            if (on_plus_one_regen_popup_complete_event != null) {
                on_plus_one_regen_popup_complete_event();
            }
        }
    }
}
