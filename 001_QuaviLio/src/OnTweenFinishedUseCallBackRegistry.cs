/*
 * Calls a named callback when on_tween_finished is invoked, using the default registry or a walk
 * of registries that starts from the cached find_registry result. Nothing here hooks it to a
 * tween, so it runs only when other code calls it. The callback object falls back to this
 * GameObject when unset.
 */
using UnityEngine;

public class OnTweenFinishedUseCallBackRegistry : MonoBehaviour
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

    public void on_tween_finished()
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
            // ?? checks for a plain C# null and skips Unity's overloaded null check, so a
            // destroyed object assigned here is still passed on.
            if (!DefaultCallbackRegistry.Instance.call(m_callback_name, m_callback_parameter, m_callback_object ?? gameObject))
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
                if (registry.call(m_callback_name, m_callback_parameter, m_callback_object ?? gameObject))
                {
                    break;
                }
                else
                {
                    registry = CallbackRegistry.find_registry(gameObject, registry);
                }
            }
        }
    }

    void OnEnable()
    {
    }
}
