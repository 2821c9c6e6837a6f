/*
 * Hands the inspector-assigned banner objects to the ad system at startup, when one exists.
 */
using UnityEngine;

public class BannerCount : MonoBehaviour
{
	[SerializeField] private GameObject[] m_internal_banners;

	private void Start()
	{
		if (StateScript.s_ad_system_script != null)
		{
			StateScript.s_ad_system_script.internal_banner_setup(m_internal_banners);
		}
	}
}
