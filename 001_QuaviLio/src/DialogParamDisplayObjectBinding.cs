/*
 * Fills a child RotatingObject with a display object taken from the dialog parameters. In
 * on_parameters, a DisplayObject entry holding a valid ResourceID takes priority.
 * DisplayObjectPrefab is tried as a GameObject prefab only when the DisplayObject key is absent.
 * The other callbacks do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogParamDisplayObjectBinding : MonoBehaviour,
											   IDialogCallbacks
{
	// INTERNAL

	RotatingObject RotatingObject
	{
		get
		{
			// Lazy lookup that searches this object and its children, and is cached once found.
			if (m_rotating_object == null) { m_rotating_object = GetComponentInChildren<RotatingObject>(); }
			return m_rotating_object;
		}
	}

	RotatingObject	m_rotating_object = null;

	// IDialogCallbacks

	void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list)
	{
		object parameter_value = null;
		// If the key is present but its value isn't a valid ResourceID, nothing is shown and the
		// prefab key is not checked.
		if (param_list.TryGetValue(DialogParamType.DisplayObject, out parameter_value))
		{
			ResourceID resource_id = parameter_value as ResourceID;
			if (resource_id != null &&
				resource_id.IsValid)
			{
				RotatingObject.create_display_object(resource_id);
			}
		}
		else if (param_list.TryGetValue(DialogParamType.DisplayObjectPrefab, out parameter_value))
		{
			GameObject prefab_game_object = parameter_value as GameObject;
			if (prefab_game_object != null)
			{
				RotatingObject.create_display_object(prefab_game_object);
			}
		}
	}

	void IDialogCallbacks.on_create()
	{}
	void IDialogCallbacks.on_destroy()
	{}

	void IDialogCallbacks.on_enable()
	{}

	void IDialogCallbacks.on_disable()
	{}

	void IDialogCallbacks.on_showing()
	{}
	void IDialogCallbacks.on_shown()
	{}

	void IDialogCallbacks.on_covering()
	{}
	void IDialogCallbacks.on_covered()
	{}

	void IDialogCallbacks.on_uncovering()
	{}
	void IDialogCallbacks.on_uncovered()
	{}

	void IDialogCallbacks.on_hiding()
	{}
	void IDialogCallbacks.on_hidden()
	{}
}
