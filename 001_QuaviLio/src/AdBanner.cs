using UnityEngine;

// I am an AdBanner. Stick me on a button, and it handles sending out ad banner clicks for you.
public class AdBanner : MonoBehaviour {

	/// <summary>
	/// Set per button in the Inspector; sent unchanged with each click.
	/// </summary>
	[SerializeField]private AdSystem.InternalAdType m_internal_ad_type;

	private void OnClick() {
		AdSystem.internal_banner_button_hit( m_internal_ad_type );
	}

	public AdSystem.InternalAdType get_internal_ad_type() {
		return m_internal_ad_type;
	}
	
}
