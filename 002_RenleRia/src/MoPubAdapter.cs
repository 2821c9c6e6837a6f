/*
 * Drives a MoPub banner through GCMoPubBanner; the interstitial members are empty. initialize,
 * skipped in the editor, records the instance in a static field, sets the callback handler and
 * initializes the banner only when a banner id is configured. set_mopub_banner_override can turn
 * the banner on later with another id through that static instance, so it needs initialize to have
 * run first outside the editor.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class MoPubAdapter : AdWrapperBase, IInterstitial, IBanner {
	
	private static MoPubAdapter s_instance = null;
	
	/// <summary>
	/// Set when a banner id exists or an override is given; shutdown destroys the banner only when
	/// this is true.
	/// </summary>
	private bool m_banner_available = false;

	public MoPubAdapter()
	{        
	}

	public override string get_identity()
	{
		return "MoPub";
	}

	public override void initialize(string callback_handler)
	{
		if(Application.isEditor==true)
		{
			return;
		}

		s_instance = this;
		m_banner_available = AppIDs.has_string_id(ValidAppIDs.MoPubBannerID);	
		GCMoPubBanner.set_callback_handler(callback_handler);
		
		if(m_banner_available==true)
		{
			GCMoPubBanner.init(AppIDs.MoPubBannerID);
		}
	}

	public override void shutdown()
	{	
		if(m_banner_available==true)
		{
			((IBanner)this).disable();
		}
	}
	
	public override void enable_test_mode()
	{		
	}

	public override void create_platform_banner(Dictionary<string, object> value_table)
	{		
	}

	public override void create_platform_interstitial(Dictionary<string, object> value_table)
	{		
	}
	
	public static void set_mopub_interstitial_override(string interstitial_id)
	{
	}
	
	public static void set_mopub_banner_override(string banner_id)
	{
		// Marking the banner available makes shutdown destroy it later.
		s_instance.m_banner_available = true;
		GCMoPubBanner.init(banner_id);
	}

#region IInterstitial inherited methods

	void IInterstitial.show(string placement_alias, string placement_id)
	{
	}
	
	void IInterstitial.cache(string placement_alias, string placement_id)
	{
	}

    bool IInterstitial.has_cached(string placement_id)
    {
    	return false;
    }
	
	void IInterstitial.on_pause()
	{
	}

	void IInterstitial.on_unpause()
	{
	}
	
	void IInterstitial.on_quit()
	{
	}
#endregion

#region IBanner inherited methods
	
	/// <summary>
	/// Returns false in the editor or when offline, so the caller knows no banner was created;
	/// otherwise the refresh rate and position go straight to create_banner.
	/// </summary>
	bool IBanner.enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in)
	{
		if(Application.isEditor==true)
		{
			return false;
		}

		if(NetworkStateManager.isConnected==false)
		{
			return false;
		}

		GCMoPubBanner.create_banner(refresh_frequency_in_sec, position);
		return true;
	}
	
	void IBanner.disable()
	{
		GCMoPubBanner.destroy_banner();
	}

	void IBanner.show()
	{
		GCMoPubBanner.show_banner();
	}
	
	void IBanner.hide()
	{
		GCMoPubBanner.hide_banner();			
	}
	
	void IBanner.next()
	{
		GCMoPubBanner.refresh_banner();	
	}

#endregion

}
