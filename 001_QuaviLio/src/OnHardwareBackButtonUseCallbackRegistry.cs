/*
 * Calls a named callback when the hardware back button is released. It uses the default registry,
 * or walks from a cached find_registry result through each later registry until a call returns
 * true. The listener is subscribed to HardwareButtonInputManager only while the component is
 * enabled. Unlike OnClickUseCallbackRegistry, it passes m_callback_object exactly as set and does
 * not fall back to this GameObject.
 */
using UnityEngine;

/// <summary>
/// This class listens for when the back button is pressed and then calls a callback function in
/// some, within the parent chain of this object
/// </summary>
public class OnHardwareBackButtonUseCallbackRegistry : MonoBehaviour
{
    [SerializeField]
    private string m_callback_name;
    [SerializeField]
    private int m_callback_parameter;
    [SerializeField]
    private GameObject m_callback_object;
    [SerializeField]
    private bool m_use_default_registry;

    private ICallbackRegistry m_callback_registry;

    void OnEnable()
    {
        HardwareButtonInputManager.Instance.on_hardware_back_button_up_event += on_hardware_back_button_up_listener;
    }

    void OnDisable()
    {
        // Matches the subscription in OnEnable, so a disabled object no longer reacts to the back
        // button.
        HardwareButtonInputManager.Instance.on_hardware_back_button_up_event -= on_hardware_back_button_up_listener;
    }

    private void on_hardware_back_button_up_listener()
    {
        if (!enabled)
        {
            return;
        }

        if (string.IsNullOrEmpty(m_callback_name))
        {
            return;
        }

        if (m_use_default_registry)
        {
            if (!DefaultCallbackRegistry.Instance.call(m_callback_name, m_callback_parameter, m_callback_object))
            {
            }
        }
        else
        {
            if (m_callback_registry == null)
            {
                m_callback_registry = CallbackRegistry.find_registry(gameObject);
                if (m_callback_registry == null)
                {
                    return;
                }
            }
            ICallbackRegistry registry = m_callback_registry;
            while (registry != null)
            {
                if (registry.call(m_callback_name, m_callback_parameter, m_callback_object))
                {
                    break;
                }
                registry = CallbackRegistry.find_registry(gameObject, registry);
            }
        }
    }
}
