using UnityEngine;
using System.Collections.Generic;

public class OnClickOpenDialog : OnClickBase, IDialogCallbacks {
	
	#region private properties
	[SerializeField] private GameObject m_dialog_prefab;
	[SerializeField] private ResourceID m_on_click_resource_id;
	[SerializeField] private DialogParamType m_parameter;
	Dictionary<DialogParamType, object> m_cached_param_list;
	#endregion
	
	#region engine functions
	private void Awake()
	{
		
	}
	#endregion
	
	#region private function
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_dialog_prefab == null) {
			if (m_on_click_resource_id == null || !m_on_click_resource_id.IsValid) {
				if (m_parameter == DialogParamType.Invalid) {
					Debug.LogError("Either m_dialog_prefab, m_on_click_resource_id, or m_parameter needs to be set up!", this);
				}
			}
		}
	}
	#endregion
	
	#region public functions
	public void OnClick()
	{
		if (m_dialog_prefab != null) {
			MonoBehaviourSingleton<DialogManager>.Instance.open_from_prefab(m_dialog_prefab, m_cached_param_list);
		} else if (m_on_click_resource_id != null && m_on_click_resource_id.IsValid) {
			MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_on_click_resource_id, m_cached_param_list);
		}
	}
	#endregion
	
	#region IDialogCallbacks implementation
	void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list)
	{
		object param_object = null;
		// Cache out the parameters
		m_cached_param_list = new Dictionary<DialogParamType, object>(param_list);

		if (m_dialog_prefab == null) {
			if (m_on_click_resource_id == null || !m_on_click_resource_id.IsValid) {
				if (param_list.TryGetValue(m_parameter, out param_object)) {
					if (param_object is GameObject) {
						m_dialog_prefab = param_object as GameObject;
					} else if (param_object is ResourceID){
                        m_on_click_resource_id = (ResourceID)param_object;
					}else{
						#if UNITY_EDITOR
					#endif
				    }
			    } else {
			    #if UNITY_EDITOR
			    #endif
			    }
		    }
	    }
	}

	void IDialogCallbacks.on_create()
	{
	}

	void IDialogCallbacks.on_destroy()
	{
	}

	void IDialogCallbacks.on_enable()
	{
	}

	void IDialogCallbacks.on_disable()
	{
	}

	void IDialogCallbacks.on_showing()
	{
	}

	void IDialogCallbacks.on_shown()
	{
	}

	void IDialogCallbacks.on_covering()
	{
	}

	void IDialogCallbacks.on_covered()
	{
	}

	void IDialogCallbacks.on_uncovering()
	{
	}

	void IDialogCallbacks.on_uncovered()
	{
	}

	void IDialogCallbacks.on_hiding()
	{
	}

	void IDialogCallbacks.on_hidden()
	{
	}
	#endregion
}
