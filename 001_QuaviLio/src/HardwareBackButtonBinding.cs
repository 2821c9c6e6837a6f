using UnityEngine;

// This script is designed to allow the hardware back button to call OnClick
public class HardwareBackButtonBinding : MonoBehaviour
{
    /// <summary>
    /// Subscribed only while enabled, so hidden buttons ignore the back key.
    /// </summary>
    private void OnEnable()
    {
        MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.on_hardware_back_button_up_event += on_hardware_back_button_up_listener;
    }

    private void OnDisable()
    {
        MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.on_hardware_back_button_up_event -= on_hardware_back_button_up_listener;
    }

    private void on_hardware_back_button_up_listener()
    {
        // Any OnClick receiver on this object reacts. Without one, nothing happens and no error is
        // raised.
        SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }
}
