/*
 * Connects the game to the Aarki offer wall on android through AarkiAndroid and turns Aarki's
 * running balance into point gains. When the current AarkiConfiguration is enabled, initialize
 * registers the app and the balance listeners and restores the last seen balance from PlayerPrefs.
 * start_point_query asks for the balance, and the retrieved listener reports only the increase
 * over the saved balance through on_points_received_event before saving the new one. Returning to
 * the app after show_offerwall is what raises on_offerwall_closed_event.
 */
using System;
using UnityEngine;

public class OfferWallAarki : IOfferWall
{
    private const string AARKI_BALANCE_SAVE_KEY = "AARKI_BALANCE";

    /// <summary>
    /// Last balance seen; it is static, so every instance shares it, and it is persisted under
    /// AARKI_BALANCE_SAVE_KEY.
    /// </summary>
    private static int s_aarki_balance;

    private static string s_aarki_placement_id = string.Empty;

    /// <summary>
    /// Guards register_callbacks and unregister_callbacks so the listeners are never added or
    /// removed twice.
    /// </summary>
    private bool m_enabled;

    public event Action<int, OfferWallProviders> on_points_received_event;

    public event Action on_offerwall_closed_event;

    OfferWallProviders IOfferWall.get_provider()
    {
        return OfferWallProviders.Aarki;
    }

    void IOfferWall.shutdown()
    {
        ((IOfferWall) this).unregister_callbacks();
    }

    void IOfferWall.restore_point_data()
    {
        s_aarki_balance = PlayerPrefs.GetInt(AARKI_BALANCE_SAVE_KEY);
    }

    void IOfferWall.save_point_data()
    {
        PlayerPrefs.SetInt(AARKI_BALANCE_SAVE_KEY, s_aarki_balance);
    }

    void IOfferWall.action_complete(string action_id)
    {
    }

    void IOfferWall.initialize(AdvertisingConfiguration config)
    {
        AarkiConfiguration aarkiConfig = config.AarkiConfig;
        if (aarkiConfig != null && aarkiConfig.enabled)
        {
            ((IOfferWall) this).register_callbacks();
            AarkiAndroid.registerApp(aarkiConfig.client_security_key, aarkiConfig.application_id);
            s_aarki_placement_id = config.AarkiConfig.offer_wall_placement_id;
            ((IOfferWall) this).restore_point_data();
        }
    }

    void IOfferWall.register_callbacks()
    {
        if (!m_enabled)
        {
            m_enabled = true;
            AarkiAndroidManager.userBalanceFailedEvent += platform_aarki_user_balance_failed_listener;
            AarkiAndroidManager.userBalanceRetrievedEvent += platform_aarki_user_balance_retrieved_listener;
        }
    }

    void IOfferWall.unregister_callbacks()
    {
        if (m_enabled)
        {
            m_enabled = false;
            AarkiAndroidManager.userBalanceFailedEvent -= platform_aarki_user_balance_failed_listener;
            AarkiAndroidManager.userBalanceRetrievedEvent -= platform_aarki_user_balance_retrieved_listener;
        }
    }

    void IOfferWall.show_offerwall()
    {
        // Subscribed once per showing; the listener removes itself on the next resume, so each
        // show raises exactly one close.
        SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
        AarkiAndroid.showOfferWall(s_aarki_placement_id);
    }

    void IOfferWall.start_point_query()
    {
        if (!NetworkStateManager.isConnected)
        {
            return;
        }
        AarkiAndroid.checkBalance(s_aarki_placement_id);
    }

    private void platform_aarki_user_balance_failed_listener(string placement_id, string status)
    {
    }

    private void platform_aarki_user_balance_retrieved_listener(string placement_id, int balance)
    {
        if (on_points_received_event != null)
        {
            // Example: a saved 100 and a reported 130 give 30 points. A reported 90 gives 0, and
            // the saved balance drops to 90 so later gains count from there.
            on_points_received_event(Math.Max(balance - s_aarki_balance, 0),
                OfferWallProviders.Aarki);
        }
        s_aarki_balance = balance;
        ((IOfferWall) this).save_point_data();
    }

    private void platform_aarki_failed_load_offer()
    {
        if (on_offerwall_closed_event != null)
        {
            on_offerwall_closed_event();
        }
    }

    private void platform_aarki_ignore_offer()
    {
        if (on_offerwall_closed_event != null)
        {
            on_offerwall_closed_event();
        }
    }

    private void on_application_resume_listener(bool should_start_new_session)
    {
        SessionManager.OnApplicationResumeEvent -= on_application_resume_listener;
        if (on_offerwall_closed_event != null)
        {
            on_offerwall_closed_event();
        }
    }
}
