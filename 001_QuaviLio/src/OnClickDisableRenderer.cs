/*
 * Hides the listed renderers and NGUI sprites on the first click. It persists that choice under a
 * save key, so they stay hidden whenever this object is enabled again.
 */
using UnityEngine;

public class OnClickDisableRenderer : OnClickBase {
	#region public properties
	[SerializeField] private Renderer[] m_renderers_to_disable;
	[SerializeField] private UISprite[] m_sprites_to_disable;
	
	[SerializeField] private string m_save_key;
	#endregion
	
	#region private variables
	private const int DISABLED_SAVE_VALUE = 1;
	
	private bool m_is_disabled;
	#endregion
	
	#region engine functions
	private void OnEnable()
	{
		// With no save key, nothing is restored, and a click only hides the items until this
		// component is next re-enabled.
		if (string.IsNullOrEmpty(m_save_key)) {
			return;
		}
		
		// Presence of the key alone marks the items as hidden; the stored value is not read.
		m_is_disabled = SaveSystemHelper.has_key(m_save_key);
		if (m_is_disabled) {
			// Either array may be missing or hold null entries, and both are skipped.
			if (m_renderers_to_disable != null) {
				for (int i = 0; i < m_renderers_to_disable.Length; ++i) {
					if (m_renderers_to_disable[i] != null) {
						m_renderers_to_disable[i].enabled = false;
					}
				}
			}
			
			if (m_sprites_to_disable != null) {
				for (int i = 0; i < m_sprites_to_disable.Length; ++i) {
					if (m_sprites_to_disable[i] != null) {
						m_sprites_to_disable[i].enabled = false;
					}
				}
			}
		}
	}
	#endregion
	
	#region public methods	
	public void OnClick()
	{
		// The flag makes the click one-shot, so the save write happens at most once for each
		// enable.
		if (m_is_disabled) {
			return;
		}
		
		if (m_renderers_to_disable != null) {
			for (int i = 0; i < m_renderers_to_disable.Length; ++i) {
				if (m_renderers_to_disable[i] != null) {
					m_renderers_to_disable[i].enabled = false;
				}
			}
		}
		
		if (m_sprites_to_disable != null) {
			for (int i = 0; i < m_sprites_to_disable.Length; ++i) {
				if (m_sprites_to_disable[i] != null) {
					m_sprites_to_disable[i].enabled = false;
				}
			}
		}
		
		m_is_disabled = true;
		
		
		if (!string.IsNullOrEmpty(m_save_key)) {
			SaveSystemHelper.set_int(m_save_key, DISABLED_SAVE_VALUE);
		}
	}
	#endregion 
}
