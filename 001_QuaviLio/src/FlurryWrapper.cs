using UnityEngine;

public class FlurryWrapper : Singleton<FlurryWrapper> 
{
	OfferWallManager m_offerwall_manager = null;
	static bool s_is_initialized = false;

	public void init(OfferWallManager offerwall_manager)
	{
		// The flag is static, so handlers subscribe once and a later init call keeps the first
		// offerwall manager.
		if(s_is_initialized)
			return;

		s_is_initialized = true;
			
		FlurryAdapter.OnVideoCompletedEvent += on_video_completed_handler;
		FlurryAdapter.OnVideoOrInterstitialFailedToLoadEvent += on_ad_display_failure;
		m_offerwall_manager = offerwall_manager;

	}

	/// <summary>
	/// Both handlers ignore the ad space or placement and report to IncentiveManager.
	/// </summary>
	private void on_video_completed_handler(string ad_space)
	{
		Singleton<IncentiveManager>.Instance.on_video_success();
	}
	private void on_ad_display_failure(string placement_id)
	{
		Singleton<IncentiveManager>.Instance.on_failure();
	}
}
