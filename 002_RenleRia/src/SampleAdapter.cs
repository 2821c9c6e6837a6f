/*
 * Skeleton adapter that fulfils the interstitial and banner contracts without doing anything: it
 * reports identity "SampleAdapter", never has an interstitial cached, and claims banner enabling
 * succeeded.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class SampleAdapter : AdWrapperBase, IInterstitial, IBanner {
	
	public SampleAdapter()
	{        
	}

	public override string get_identity()
	{
		return "SampleAdapter";
	}

	public override void initialize(string callback_handler)
	{
        
	}

	public override void shutdown()
	{	
        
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
	/// Reports success without creating a banner, so callers treat the banner as enabled.
	/// </summary>
	bool IBanner.enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in)
	{
        return true;
    }
	
	void IBanner.disable()
	{
	}

	void IBanner.show()
	{
	}
	
	void IBanner.hide()
	{
	}
	
	void IBanner.next()
	{
	}

#endregion

}
