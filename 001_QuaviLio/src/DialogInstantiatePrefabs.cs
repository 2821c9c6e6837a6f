/*
 * Adds extra content to a dialog when the dialog manager calls on_create. Each prefab in
 * m_additional_prefabs is instantiated under this object, and each id in m_on_create_resource_ids
 * is created through ResourceManager under this transform. on_create is then called on every
 * IDialogCallbacks component of each new object and its children, so nested parts initialise like
 * the dialog itself. The other lifecycle callbacks do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogInstantiatePrefabs : MonoBehaviour,
										IDialogCallbacks
{
	// INTERNAL

	[SerializeField] GameObject[]	m_additional_prefabs = null;
	[SerializeField] ResourceID[]	m_on_create_resource_ids = null;

	// LIFECYCLE

	void		Awake()
	{
		// Instantiation is handled in on_create()
	}

	// INTERNAL

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void		validity_checks()
	{
		// This method is compiled only in the editor, and an empty array skips the check.
		if (m_additional_prefabs.Length > 0 &&
			!Utility.validity_check_array(m_additional_prefabs, this))
		{
			Debug.LogError("m_additional_prefabs is invalid.");
		}
	}

	GameObject instantiate_prefab(GameObject prefab)
	{
		GameObject instance = (GameObject)Instantiate(prefab);

		// Reparent
		Transform instance_transform = instance.transform;
		Transform prefab_transform   = prefab.transform;
		// Assigning the parent keeps the world pose, so the prefab's local position, rotation and
		// scale are copied afterwards to lay the instance out relative to this dialog.
		instance_transform.parent = transform;
		instance_transform.localPosition = prefab_transform.localPosition;
		instance_transform.localRotation = prefab_transform.localRotation;
		instance_transform.localScale 	 = prefab_transform.localScale;

		// Initialize itself
		MonoBehaviour[] behaviour_list = instance.GetComponentsInChildren<MonoBehaviour>();
		// GetComponentsInChildren also returns components on the instance root and, by default,
		// skips inactive children.
		foreach (Component component in behaviour_list)
		{
			IDialogCallbacks dialog_callbacks = component as IDialogCallbacks;
			if (dialog_callbacks != null)
			{ dialog_callbacks.on_create(); }
		}

		return instance;
	}

	// IDialogCallbacks

	void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list)
	{}

	void IDialogCallbacks.on_create()
	{
		if (m_additional_prefabs.Length > 0)
		{
			for (int i = 0; i < m_additional_prefabs.Length; ++i)
			{
				instantiate_prefab(m_additional_prefabs[i]);
			}
		}

		if (m_on_create_resource_ids.Length > 0)
		{
			for (int i = 0; i < m_on_create_resource_ids.Length; ++i)
			{
				// Unlike instantiate_prefab, placement is left to ResourceManager.create, which
				// receives this transform as the parent.
				GameObject prefab = ResourceManager.Instance.create(m_on_create_resource_ids[i], transform);

				// Initialize itself
				MonoBehaviour[] behaviour_list = prefab.GetComponentsInChildren<MonoBehaviour>();
				// Same initialisation as in instantiate_prefab, so created resources get on_create
				// too.
				foreach (Component component in behaviour_list)
				{
					IDialogCallbacks dialog_callbacks = component as IDialogCallbacks;
					if (dialog_callbacks != null)
					{ dialog_callbacks.on_create(); }
				}
			}
		}
	}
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
