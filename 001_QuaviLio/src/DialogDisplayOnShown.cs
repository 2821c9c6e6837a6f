/*
 * Shows the widgets and renderers on its own GameObject only while the dialog is shown. on_shown
 * enables every UIWidget and Renderer component there, and on_hiding disables them; the other
 * callbacks do nothing. Children are not affected, because GetComponents reads only this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogDisplayOnShown : MonoBehaviour, IDialogCallbacks
{
	/// <summary>
	/// The same flag is applied to both component kinds, so widgets and renderers always end up in
	/// the same state.
	/// </summary>
	private void set_visibility(bool is_visible)
	{
		UIWidget[] widgets = gameObject.GetComponents<UIWidget>();
		foreach (UIWidget widget in widgets)
		{
			widget.enabled = is_visible;
		}

		Renderer[] renderers = gameObject.GetComponents<Renderer>();
		foreach (Renderer render in renderers)
		{
			render.enabled = is_visible;
		}
	}

	void IDialogCallbacks.on_shown()
	{
		set_visibility(true);
	}

	void IDialogCallbacks.on_hiding()
	{
		set_visibility(false);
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
