/*
 * Binds a UIToggle to the saved vibration setting with inverted meaning: checked means vibration
 * is off. Start loads the saved flag, which defaults to on. Each change updates
 * Utility.VibrationEnabled and saves it.
 */
using UnityEngine;

[RequireComponent(typeof(UIToggle))]
public class VibrationCheckbox : MonoBehaviour
{
    UIToggle m_checkbox;

    void Start()
    {
        m_checkbox = GetComponent<UIToggle>();

        m_checkbox.value = SaveSystemHelper.load_bool(GameSaveKeys.get_save_key(GameSaveKeys.Ids.VibrationEnabled), true) == false;

        EventDelegate.Add(m_checkbox.onChange, on_checkbox_changed_listener);
    }

    private void on_checkbox_changed_listener()
    {
        var current_value = UIToggle.current.value;
        Utility.VibrationEnabled = !current_value;

        SaveSystemHelper.save_bool(GameSaveKeys.get_save_key(GameSaveKeys.Ids.VibrationEnabled), Utility.VibrationEnabled);
    }
}
