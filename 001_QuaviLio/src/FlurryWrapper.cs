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
	/// Both handlers report to IncentiveManager. Flurry sends no amount, so a completed video counts
	/// as a one-unit rewarded video (not an offer wall) with the ad space as the network's placement id.
	/// </summary>
	private void on_video_completed_handler(string ad_space)
	{
		RewardInfo info = new RewardInfo( "Flurry", string.Empty, ad_space, false, 1, string.Empty, string.Empty );
		MonoBehaviourSingleton<IncentiveManager>.Instance.on_video_success( ref info );
	}
	private void on_ad_display_failure(string placement_id)
	{
		MonoBehaviourSingleton<IncentiveManager>.Instance.on_display_failure( "Flurry", placement_id );
	}
}
