/*
 * Disables a set of components once they are clicked, and remembers this under a save key so they
 * stay disabled.
 */
using UnityEngine;

public class OnClickDisableComponent : OnClickBase {
	#region public properties
	[SerializeField] private Behaviour[] m_components_to_disable;
	
	[SerializeField] private string m_save_key;
	#endregion
	
	#region private variables
	private const int DISABLED_SAVE_VALUE = 1;
	
	private bool m_is_disabled;
	#endregion
	
	#region engine functions
	private void OnEnable()
	{
		// Without components or a key, m_is_disabled keeps its value from before.
		if (m_components_to_disable == null || m_components_to_disable.Length == 0 || string.IsNullOrEmpty(m_save_key)) {
			return;
		}
		
		// Only the key's presence is checked. The stored value does not matter, so the components
		// are disabled again each time this object is enabled.
		m_is_disabled = SaveSystemHelper.has_key(m_save_key);
		if (m_is_disabled) {
			for (int i = 0; i < m_components_to_disable.Length; ++i) {
				if (m_components_to_disable[i] != null) {
					m_components_to_disable[i].enabled = false;
				}
			}
		}
	}
	#endregion
	
	#region public methods	
	public void OnClick()
	{
		// Once disabled, repeated clicks do nothing. Null entries are skipped below.
		if (m_is_disabled || m_components_to_disable == null || m_components_to_disable.Length == 0) {
			return;
		}
		
		for (int i = 0; i < m_components_to_disable.Length; ++i) {
			if (m_components_to_disable[i] != null) {
				m_components_to_disable[i].enabled = false;
			}
		}
		
		m_is_disabled = true;
		
		if (!string.IsNullOrEmpty(m_save_key)) {
			SaveSystemHelper.set_int(m_save_key, DISABLED_SAVE_VALUE);
		}
	}
	#endregion 
}
