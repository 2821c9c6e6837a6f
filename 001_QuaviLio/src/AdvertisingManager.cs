/*
 * Chooses which offer wall provider this install uses and keeps that choice across sessions in
 * PlayerPrefs. initialize must run before the manager is used: it keeps the object alive across
 * scene loads and gives the OfferWallManager the AdvertisingConfiguration found on the same
 * GameObject. get_offer_wall_test_case reuses a saved choice while it is still enabled and not
 * deprecated. Otherwise it draws a new one at random, saves it and raises
 * on_provider_choosen_event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AdvertisingConfiguration))]
public class AdvertisingManager : MonoBehaviour
{
    private const string OFFERWALL_TEST_CASE_KEY = "OFFERWALL_TEST_CASE";

    /// <summary>
    /// Providers that are never chosen even if their config is enabled; the static constructor
    /// fills this once with NativeX and Aarki.
    /// </summary>
    private static readonly List<OfferWallProviders> m_deprecated_advertisers;

    private OfferWallManager m_offer_wall_manager;

    static AdvertisingManager()
    {
        var offer_wall_providers = new List<OfferWallProviders>();
        offer_wall_providers.Add(OfferWallProviders.NativeX);
        offer_wall_providers.Add(OfferWallProviders.Aarki);
        m_deprecated_advertisers = offer_wall_providers;
        on_provider_choosen_event = null;
    }

    public static event Action<OfferWallProviders> on_provider_choosen_event;

    public void initialize(OfferWallManager offer_wall_manager)
    {
        DontDestroyOnLoad(this);
        m_offer_wall_manager = offer_wall_manager;
        if (m_offer_wall_manager != null)
        {
            m_offer_wall_manager.set_advertising_configuration(GetComponent<AdvertisingConfiguration>());
        }
    }

    public OfferWallProviders get_offer_wall_test_case()
    {
        var result = OfferWallProviders.None;
        AdvertisingConfiguration ad_config = GetComponent<AdvertisingConfiguration>();
        if (PlayerPrefs.HasKey(OFFERWALL_TEST_CASE_KEY))
        {
            // A saved value is dropped, and a new draw happens below, if its provider has since
            // been disabled or deprecated.
            result = (OfferWallProviders) PlayerPrefs.GetInt(OFFERWALL_TEST_CASE_KEY, 65535);
            if (!ad_config.is_config_enabled(result))
            {
                result = OfferWallProviders.None;
            }
            else if (m_deprecated_advertisers.Contains(result))
            {
                result = OfferWallProviders.None;
            }
        }
        if (result == OfferWallProviders.None)
        {
            var enabled_providers = new List<OfferWallProviders>();
            // Tries every enum value from None up to 65535 and keeps the enabled, non-deprecated ones. Because All
            // needs both configs enabled, it joins the pool only when both are on.
            for (var i = OfferWallProviders.None; (int) i < 65535; i++)
            {
                if (ad_config.is_config_enabled(i) && !m_deprecated_advertisers.Contains(i))
                {
                    enabled_providers.Add(i);
                }
            }
            // With no enabled, non-deprecated provider, nothing is saved and no event fires, so
            // the next call tries again.
            if (enabled_providers.Count == 0)
            {
                return OfferWallProviders.None;
            }
            result = enabled_providers[UnityEngine.Random.Range(0, enabled_providers.Count)];
            // Saved so that later calls return the same provider without firing the event again.
            PlayerPrefs.SetInt(OFFERWALL_TEST_CASE_KEY, (int) result);
            if (on_provider_choosen_event != null)
            {
                on_provider_choosen_event(result);
            }
        }
        return result;
    }
}
