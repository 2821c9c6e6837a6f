/*
 * Connects the ad system to IronSource offerwall, rewarded video and interstitial features through
 * GCIronSource calls. initialize either sets up at once or waits for NetworkStateManager to report
 * a connection, then internal_setup initializes each enabled feature and marks it in static flags
 * that later show, cache and has_cached calls check. Placement ids containing "offerwall" or
 * "offer_wall", in any case, go to the offerwall and all others to rewarded video. In the editor,
 * show and cache send load-failure messages to the callback handler object instead of requesting
 * ads. While the offerwall is enabled, a coroutine polls the offerwall account on a backoff
 * schedule that show resets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class IronSourceAdapter : AdWrapperBase, IIncentivized, IInterstitial {

	const string GET_POINTS_HEARTBEAT_COROUTINE_NAME = "get_points_heartbeat_coroutine";
	const string DEFAULT_OFFERWALL_PLACEMENT = "offerwall";
	const string DEFAULT_OFFERWALL_PLACEMENT_SNAKE = "offer_wall";
	/// <summary>
	/// Static, so shared by every instance; set only by internal_setup and never cleared here. They
	/// let show, cache and has_cached return quietly for features that were disabled or not yet set
	/// up.
	/// </summary>
	private static bool s_offerwall_initialized = false;
	private static bool s_incent_video_initialized = false;
	private static bool s_interstitial_initialized = false;

	private GameObject m_ad_system_object;
	/// <summary>
	/// Running total of the waits scheduled by the heartbeat since the last show reset it.
	/// </summary>
	private float m_heartbeat_elapsed = 0.0f;

	/// <summary>
	/// Polling backoff in seconds; the heartbeat moves one entry forward per poll and then stays on
	/// the last entry.
	/// </summary>
	[SerializeField] private float[] m_get_points_heartbeat_seconds = {1.0f, 2.0f, 4.0f, 8.0f, 10.0f, 15.0f};
	[SerializeField] private bool m_offer_wall_enabled = true;
	[SerializeField] private bool m_incent_video_enabled = true;
	[SerializeField] private bool m_interstitial_enabled = true;
	[SerializeField] private UserIDType m_user_id_type = UserIDType.UserGUID;
	[SerializeField] private bool m_client_side_rewarding_enabled = true;
	
	public IronSourceAdapter()
	{        
	}

	private string m_callback_handler = string.Empty;

	/// <summary>
	/// 5 is the last index of the default six-entry table; internal_setup recomputes it from the
	/// serialized table, so polling starts at the slowest interval until a show.
	/// </summary>
	private int m_heartbeat_index = 5;

	public override string get_identity()
	{
		return "IronSource";
	}

	public override void initialize(string callback_handler)
	{
		// The handler object is looked up by name here; the editor paths look it up again if this
		// returned null.
		m_ad_system_object = GameObject.Find(callback_handler);
		m_callback_handler = callback_handler;

		// When offline, setup is deferred until the first connected event.
		if(NetworkStateManager.isConnected==false)
		{
			NetworkStateManager.OnConnectedEvent += on_connected_changed_listener;
		}
		else
		{
			internal_setup();
		}
	}

	private void internal_setup()
	{
		string user_id = UserIDs.get_user_id(m_user_id_type);

		UserIDs.on_user_id_changed_event += on_user_id_changed_listener;
		
		// Start polling at the slowest interval; only a show call moves it back to the fastest.
		m_heartbeat_index = m_get_points_heartbeat_seconds.Length-1;
		
		GCIronSource.set_callback_handler(m_callback_handler);

		if(Debug.isDebugBuild==true)
		{
			GCIronSource.enable_logging();
		}

		GCIronSource.init(AppIDs.get_string_id(ValidAppIDs.IronSourceAppKey), user_id);

		if(m_offer_wall_enabled==true)
		{
			GCIronSource.init_offerwall(m_client_side_rewarding_enabled);
			// shutdown is empty, so nothing here stops this coroutine.
			CoroutineManager.Instance.start_coroutine(this, GET_POINTS_HEARTBEAT_COROUTINE_NAME, get_points_heartbeat_coroutine());
			s_offerwall_initialized = true;
		}

		if(m_incent_video_enabled==true)
		{
			GCIronSource.init_rewarded_video(m_client_side_rewarding_enabled);
			s_incent_video_initialized = true;
		}

		if(m_interstitial_enabled==true)
		{
			GCIronSource.init_interstitial();
			s_interstitial_initialized = true;
		}
	}

	private void on_connected_changed_listener(bool connected)
	{
		if(connected==true)
		{
			// Unsubscribing before setup keeps setup from running again on later connects; false
			// events are ignored and keep the subscription.
			NetworkStateManager.OnConnectedEvent -= on_connected_changed_listener;
			internal_setup();
		}
	}			

	private void on_user_id_changed_listener(UserIDType user_id_type)
	{
		// Changes to other id types are ignored; only the configured type is pushed to IronSource.
		if(m_user_id_type==user_id_type)
		{
			set_user_id(UserIDs.get_user_id(m_user_id_type));
		}
    }

	public void set_user_id(string user_id)
	{
		GCIronSource.set_user_id(user_id);
	} 
	
	public override void shutdown()
	{	
	}
	
	public override void enable_test_mode()
	{		
	}

	public override void create_platform_interstitial(Dictionary<string, object> value_table)
	{		
	}
	
	public override void create_platform_incentivized(Dictionary<string, object> value_table)
	{
	}
	
	public override void create_platform_banner(Dictionary<string, object> value_table)
	{
	}

#region IIncentivized inherited methods

	void IIncentivized.show(string placement_alias, string placement_id)
	{
		if(Application.isEditor == true)
		{
			if(m_ad_system_object==null)
			{
				m_ad_system_object = GameObject.Find(m_callback_handler);
			}
			
			// The message argument joins identity and alias, e.g. alias "reward1" gives
			// "IronSource_reward1".
			m_ad_system_object.SendMessage("incentivized_failed_to_load_listener",get_identity() + "_" + placement_alias);
			m_ad_system_object.SendMessage("track_incentivized_failed_to_load_listener",get_identity() + "_" + placement_alias);
			return;
		}
		
		// Any show restarts polling at the fastest interval, so a reward earned from the ad is
		// checked for soon.
		m_heartbeat_index = 0;
		m_heartbeat_elapsed = 0.0f;

		// Matching is case-insensitive, e.g. "Main_OfferWall" becomes "main_offerwall" and
		// contains "offerwall"; "offer_wall" does not contain "offerwall", hence the second test.
		string placement_id_lower = placement_id.ToLower();

		if(placement_id_lower.Contains(DEFAULT_OFFERWALL_PLACEMENT)==true || placement_id_lower.Contains(DEFAULT_OFFERWALL_PLACEMENT_SNAKE)==true)
		{
			if(s_offerwall_initialized==false)
			{
				return;
			}

			GCIronSource.show_offerwall(placement_alias);
		}
		else
		{
			if(s_incent_video_initialized==false)
			{
				return;
			}

			// The last argument is false for show and true for cache; the same request call serves
			// both.
			GCIronSource.request_incentivized(placement_alias, placement_id, false);
		}
	}
	
	void IIncentivized.cache(string placement_alias, string placement_id)
	{
		if(Application.isEditor == true)
		{
			if(m_ad_system_object==null)
			{
				m_ad_system_object = GameObject.Find(m_callback_handler);
			}
			
			m_ad_system_object.SendMessage("incentivized_failed_to_load_listener",get_identity() + "_" + placement_alias);
			m_ad_system_object.SendMessage("track_incentivized_failed_to_load_listener",get_identity() + "_" + placement_alias);
			return;
		}

		string placement_id_lower = placement_id.ToLower();

		// The offerwall has nothing to cache, so offerwall ids are a silent no-op.
		if(placement_id_lower.Contains(DEFAULT_OFFERWALL_PLACEMENT)==true || placement_id_lower.Contains(DEFAULT_OFFERWALL_PLACEMENT_SNAKE)==true)
		{	
			return;
		}
		else
		{
			if(s_incent_video_initialized==false)
			{
				return;
			}

			GCIronSource.request_incentivized(placement_alias, placement_id, true);
		}
    }

    /// <summary>
    /// Offerwall ids always report not cached; has_cached_incentivized takes no id, so the answer
    /// covers rewarded video as a whole.
    /// </summary>
    bool IIncentivized.has_cached(string placement_id)
    {
    	string placement_id_lower = placement_id.ToLower();
    	
    	if(placement_id_lower.Contains(DEFAULT_OFFERWALL_PLACEMENT)==true || placement_id_lower.Contains(DEFAULT_OFFERWALL_PLACEMENT_SNAKE)==true)
		{	
			return false;
		}

		if(s_incent_video_initialized==false)
		{
			return false;
		}

    	return GCIronSource.has_cached_incentivized();
    }
	
	void IIncentivized.on_pause()
	{
	}

	void IIncentivized.on_unpause()
	{
	}
	
	void IIncentivized.on_quit()
	{
	}	

#endregion

#region IInterstitial inherited methods

	void IInterstitial.show(string placement_alias, string placement_id)
	{
		if(Application.isEditor == true)
		{
			if(m_ad_system_object==null)
			{
				Debug.Log(m_callback_handler);
				m_ad_system_object = GameObject.Find(m_callback_handler);
			}
			
			m_ad_system_object.SendMessage("interstitial_failed_to_load_listener",get_identity() + "_" + placement_alias);
			m_ad_system_object.SendMessage("track_interstitial_failed_to_load_listener",get_identity() + "_" + placement_alias);
			return;
		}
		
		m_heartbeat_index = 0;
		m_heartbeat_elapsed = 0.0f;

		if(s_interstitial_initialized==false)
		{
			return;
		}

		GCIronSource.request_interstitial(placement_alias, placement_id, false);
	}
	
	void IInterstitial.cache(string placement_alias, string placement_id)
	{
		// This check runs before the editor check, so editor calls made before setup return
		// without sending failure messages.
		if(s_interstitial_initialized==false)
		{
			return;
		}

		if(Application.isEditor == true)
		{
			if(m_ad_system_object==null)
			{
				m_ad_system_object = GameObject.Find(m_callback_handler);
			}
			
			m_ad_system_object.SendMessage("interstitial_failed_to_load_listener",get_identity() + "_" + placement_alias);
			m_ad_system_object.SendMessage("track_interstitial_failed_to_load_listener",get_identity() + "_" + placement_alias);
			return;
		}

		GCIronSource.request_interstitial(placement_alias, placement_id, true);
    }

    bool IInterstitial.has_cached(string placement_id)
    {
    	if(s_interstitial_initialized==false)
		{
			return false;
		}

    	// No id is passed, so every placement gets the same answer.
    	return GCIronSource.has_cached_interstitial();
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

	private void send_get_points_request()
    {
        GCIronSource.check_offerwall_account();
    }

    
    /// <summary>
    /// Reads the index before advancing it, so after a reset the waits are 1, 2, 4, 8, 10, 15, then
    /// 15 forever, with a poll after each. A reset during a wait lets that wait finish; the next
    /// one uses index 0.
    /// </summary>
    private IEnumerator get_points_heartbeat_coroutine()
    {
        while (true)
        {
            int current_index = m_heartbeat_index;
            
            if (m_heartbeat_index < m_get_points_heartbeat_seconds.Length-1)
            {
                m_heartbeat_index++;
            }

            m_heartbeat_elapsed += m_get_points_heartbeat_seconds[current_index];
            
            yield return new WaitForSeconds(m_get_points_heartbeat_seconds[current_index]);
                 
            send_get_points_request();
        }
    }
}
