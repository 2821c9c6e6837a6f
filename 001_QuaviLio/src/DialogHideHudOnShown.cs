/*
 * Hides the HUD through the HUDManager singleton when the dialog finishes showing and shows it
 * again when the dialog starts hiding. Every other callback is empty. on_shown reaches it only
 * once it is in its dialog's cached callback list.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogHideHudOnShown : MonoBehaviour, IDialogCallbacks
{
	void IDialogCallbacks.on_shown()
	{
        MonoBehaviourSingleton<HUDManager>.Instance.hide_hud();
	}

    void IDialogCallbacks.on_hiding()
    {
        MonoBehaviourSingleton<HUDManager>.Instance.show_hud();
    }

    void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list) { }
    void IDialogCallbacks.on_create() { }
    void IDialogCallbacks.on_destroy() { }
    void IDialogCallbacks.on_enable() { }
    void IDialogCallbacks.on_disable() { }
    void IDialogCallbacks.on_showing() { }
    void IDialogCallbacks.on_covering() { }
    void IDialogCallbacks.on_covered() { }
    void IDialogCallbacks.on_uncovering() { }
    void IDialogCallbacks.on_uncovered() { }
    void IDialogCallbacks.on_hidden() { }
}
