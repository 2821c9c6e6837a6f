/*
 * Shows the ResourceBar while its dialog is shown or uncovered, and hides it when the dialog is
 * covered or hidden; the other dialog callbacks do nothing. m_is_visible_internal remembers what
 * this component last set, so repeated callbacks leave ResourceBar alone, and on_disable hides the
 * bar only if this component had turned it on.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogShowResourceBar : MonoBehaviour, IDialogCallbacks
{
    private bool m_is_visible_internal = false;

    void IDialogCallbacks.on_shown()
    {
        set_visibility(true);
    }

    void IDialogCallbacks.on_covered()
    {
        set_visibility(false);
    }

    void IDialogCallbacks.on_uncovered()
    {
        set_visibility(true);
    }

    void IDialogCallbacks.on_hidden()
    {
        set_visibility(false);
    }

    void IDialogCallbacks.on_disable()
    {
        if (m_is_visible_internal)
        {
            ResourceBar.Visibility = false;
        }
    }

    void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list) { }
    void IDialogCallbacks.on_create() { }
    void IDialogCallbacks.on_enable() { }
    void IDialogCallbacks.on_destroy() { }
    void IDialogCallbacks.on_showing() { }
    void IDialogCallbacks.on_covering() { }
    void IDialogCallbacks.on_uncovering() { }
    void IDialogCallbacks.on_hiding() { }

    private void set_visibility(bool is_visible)
    {
        // Writes to ResourceBar only when the state actually changes.
        if (is_visible != m_is_visible_internal)
        {
            m_is_visible_internal = is_visible;
            ResourceBar.Visibility = is_visible;
        }
    }
}
