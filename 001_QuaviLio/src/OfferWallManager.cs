/*
 * Owns the active offer wall providers and sits between them and the game.
 * set_advertising_configuration must come before activate. activate creates a provider for each
 * enabled config and wires its point and close events back here before initializing it.
 * show_offerwall opens the default provider, or a random one for All, and only when connected; the
 * showing flag stays set until the provider reports closing. Point gains from any provider are
 * re-raised through on_points_changed_event along with the provider that earned them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OfferWallManager
{
    private const string LEGACY_ACCUMULATED_POINTS_SAVE_KEY = "ACCUMULATED_POINTS";

    private AdvertisingConfiguration m_ad_config;

    private bool m_offer_wall_showing;

    protected bool m_activated;

    protected List<IOfferWall> m_offer_wall_providers = new List<IOfferWall>();

    /// <summary>
    /// All by default, meaning a random registered provider each time the wall is shown; None turns
    /// the wall off.
    /// </summary>
    private OfferWallProviders m_default_provider = OfferWallProviders.All;

    public bool IsOfferWallShowing
    {
        get { return m_offer_wall_showing; }
    }

    public event Action<int, OfferWallProviders> on_points_changed_event;

    public event Action<int, OfferWallProviders> on_points_redeemed_event;

    public virtual void activate(CoinManager coin_manager)
    {
        // Repeated calls do nothing, so providers are created at most once.
        if (m_activated)
        {
            return;
        }
		if (Application.platform == RuntimePlatform.Android)
		{
			// Attaches the calling thread to the Java VM before provider setup reaches Android
			// plugin code.
			AndroidJNI.AttachCurrentThread();
		}
        if (m_ad_config.TapJoyConfig != null && m_ad_config.TapJoyConfig.enabled)
        {
            add_new_provider(new OfferWallTapjoy(), m_ad_config);
        }
        if (m_ad_config.AarkiConfig != null && m_ad_config.AarkiConfig.enabled)
        {
            add_new_provider(new OfferWallAarki(), m_ad_config);
        }
        if (!m_activated)
        {
            m_activated = true;
        }
        // Removes any value stored under LEGACY_ACCUMULATED_POINTS_SAVE_KEY; balances are kept per
        // provider under their own keys instead.
        if (PlayerPrefs.HasKey(LEGACY_ACCUMULATED_POINTS_SAVE_KEY))
        {
            PlayerPrefs.DeleteKey(LEGACY_ACCUMULATED_POINTS_SAVE_KEY);
        }
    }

    public void set_advertising_configuration(AdvertisingConfiguration ad_config)
    {
        m_ad_config = ad_config;
    }

    public void add_new_provider(IOfferWall new_provider, AdvertisingConfiguration config)
    {
        // Handlers are attached before initialize, so any points or closes raised during
        // initialization already reach this manager.
        m_offer_wall_providers.Add(new_provider);
        new_provider.on_points_received_event +=
            new Action<int, OfferWallProviders>(point_query_handler);
        new_provider.on_offerwall_closed_event +=
            new Action(offerwall_closed_handler);
        new_provider.initialize(config);
    }

    public void set_default_provider(OfferWallProviders provider)
    {
        m_default_provider = provider;
    }

    public virtual void show_offerwall()
    {
        if (m_offer_wall_providers.Count == 0 || m_default_provider == OfferWallProviders.None)
        {
            return;
        }
        if (m_default_provider == OfferWallProviders.All)
        {
            // The index covers registered providers only, so All picks among those whose configs
            // were enabled at activation.
            var random_index = UnityEngine.Random.Range(0, m_offer_wall_providers.Count);
            var providers = m_offer_wall_providers.ToArray();
            if (providers != null)
            {
                show_specific_offerwall(providers[random_index].get_provider());
            }
        }
        else
        {
            show_specific_offerwall(m_default_provider);
        }
    }

    private void show_specific_offerwall(OfferWallProviders provider)
    {
        if (NetworkStateManager.isConnected)
        {
            // Only the first provider with a matching id is shown. With no network or no match,
            // nothing opens and the showing flag is unchanged.
            foreach (IOfferWall offer_wall in m_offer_wall_providers)
            {
                if (offer_wall.get_provider() == provider)
                {
                    m_offer_wall_showing = true;
                    offer_wall.show_offerwall();
                    break;
                }
            }
        }
    }

    public void start_point_query()
    {
        foreach (IOfferWall offer_wall in m_offer_wall_providers)
        {
            offer_wall.start_point_query();
        }
    }

    public void point_query_handler(int points, OfferWallProviders provider)
    {
        if (on_points_changed_event != null)
        {
            on_points_changed_event(points, provider);
        }
    }

    protected void call_on_points_redeemed(int num_points_redeemed, OfferWallProviders provider)
    {
        if (on_points_redeemed_event != null)
        {
            on_points_redeemed_event(num_points_redeemed, provider);
        }
    }

    private void restore_point_data()
    {
        foreach (IOfferWall offer_wall in m_offer_wall_providers)
        {
            offer_wall.restore_point_data();
        }
    }

    private void save_point_data()
    {
        foreach (IOfferWall offer_wall in m_offer_wall_providers)
        {
            offer_wall.save_point_data();
        }
    }

    public virtual void action_complete(OfferWallProviders provider, string action_id)
    {
        foreach (IOfferWall offer_wall in m_offer_wall_providers)
        {
            // Every provider with the matching id receives the action; the loop does not stop at
            // the first match.
            if (offer_wall.get_provider() == provider)
            {
                offer_wall.action_complete(action_id);
            }
        }
    }

    public bool has_active_offerwalls()
    {
        return m_offer_wall_providers.Count > 0;
    }

    public void offerwall_closed_handler()
    {
        m_offer_wall_showing = false;
    }
}
