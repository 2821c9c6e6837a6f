/*
 * Connects the game to the TapJoy offer wall through TapjoyPlugin and turns earned points into
 * game rewards by spending them. When the current TapJoyConfiguration is enabled, initialize
 * restores the saved balance, registers listeners and requests a connect. A successful connect,
 * and each later app resume, starts a point query. A positive query result is stored and spent in
 * full, and only the spend confirmation reports the points through on_points_received_event.
 * Closing the offer wall view raises on_offerwall_closed_event.
 */
using System;
using UnityEngine;

public class OfferWallTapjoy : IOfferWall
{
    private const string TAPJOY_BALANCE_SAVE_KEY = "TAPJOY_BALANCE";

    /// <summary>
    /// Static, so every instance shares it; it holds the amount from the last query until the spend
    /// confirms, and the remaining amount afterwards.
    /// </summary>
    private static int s_tapjoy_balance;

    private bool m_enabled;

    public event Action<int, OfferWallProviders> on_points_received_event;

    public event Action on_offerwall_closed_event;

    OfferWallProviders IOfferWall.get_provider()
    {
        return OfferWallProviders.TapJoy;
    }

    void IOfferWall.initialize(AdvertisingConfiguration config)
    {
        TapJoyConfiguration tapjoyConfig = config.TapJoyConfig;
        if (tapjoyConfig != null && tapjoyConfig.enabled)
        {
            // The connect listeners are one-shot: whichever of the two fires removes both.
            TapjoyPlugin.connectCallFailed +=
                new Action(tapjoy_connect_failed_listener);
            TapjoyPlugin.connectCallSucceeded +=
                new Action(tapjoy_connect_succeeded_listener);

            ((IOfferWall) this).restore_point_data();
            ((IOfferWall) this).register_callbacks();
            // Called last, so the connect listeners are already subscribed when the request goes
            // out.
            TapjoyPlugin.RequestTapjoyConnect(tapjoyConfig.application_id, tapjoyConfig.application_secret_key);
        }
    }

    void IOfferWall.shutdown()
    {
        ((IOfferWall) this).unregister_callbacks();
    }

    void IOfferWall.register_callbacks()
    {
        if (!m_enabled)
        {
            m_enabled = true;
            TapjoyPlugin.showOffersFailed +=
                new Action(tapjoy_show_offers_failed_listener);
            TapjoyPlugin.spendTapPointsFailed +=
                new Action(tapjoy_spend_points_failed_listener);
            TapjoyPlugin.spendTapPointsSucceeded +=
                new Action<int>(tapjoy_spend_points_succeeded_listener);
            TapjoyPlugin.getTapPointsFailed +=
                new Action(tapjoy_get_points_failed_listener);
            TapjoyPlugin.getTapPointsSucceeded +=
                new Action<int>(tapjoy_get_points_succeeded_listener);
            TapjoyPlugin.viewClosed +=
                new Action<TapjoyViewType>(tapjoy_view_closed_listener);
            // Each app resume triggers a fresh point query, which start_point_query skips when
            // offline.
            SessionManager.OnApplicationResumeEvent +=
                new Action<bool>(on_application_resume_listener);
        }
    }

    void IOfferWall.unregister_callbacks()
    {
        if (m_enabled)
        {
            m_enabled = false;
            TapjoyPlugin.showOffersFailed -=
                new Action(tapjoy_show_offers_failed_listener);
            TapjoyPlugin.spendTapPointsFailed -=
                new Action(tapjoy_spend_points_failed_listener);
            TapjoyPlugin.spendTapPointsSucceeded -=
                new Action<int>(tapjoy_spend_points_succeeded_listener);
            TapjoyPlugin.getTapPointsFailed -=
                new Action(tapjoy_get_points_failed_listener);
            TapjoyPlugin.getTapPointsSucceeded -=
                new Action<int>(tapjoy_get_points_succeeded_listener);
        }
    }

    void IOfferWall.show_offerwall()
    {
        TapjoyPlugin.ShowOffers();
    }

    void IOfferWall.start_point_query()
    {
        if (!NetworkStateManager.isConnected)
        {
            return;
        }
        TapjoyPlugin.GetTapPoints();
    }

    void IOfferWall.restore_point_data()
    {
        s_tapjoy_balance = PlayerPrefs.GetInt(TAPJOY_BALANCE_SAVE_KEY);
    }

    void IOfferWall.save_point_data()
    {
        PlayerPrefs.SetInt(TAPJOY_BALANCE_SAVE_KEY, s_tapjoy_balance);
    }

    void IOfferWall.action_complete(string action_id)
    {
        TapjoyPlugin.ActionComplete(action_id);
    }

    private void tapjoy_show_offers_failed_listener()
    {
    }

    private void tapjoy_view_closed_listener(TapjoyViewType view_type)
    {
        // Only the offer wall view counts as closing; other TapJoy view types are ignored.
        if (view_type == TapjoyViewType.OFFERWALL && on_offerwall_closed_event != null)
        {
            on_offerwall_closed_event();
        }
    }

    private void tapjoy_spend_points_failed_listener()
    {
    }

    private void tapjoy_get_points_failed_listener()
    {
    }

    /// <summary>
    /// Example: a query returns 40, so the balance becomes 40 and all 40 are spent, but nothing is
    /// reported yet. A result of zero or less is stored without spending.
    /// </summary>
    private void tapjoy_get_points_succeeded_listener(int amount)
    {
        s_tapjoy_balance = amount;
        if (amount > 0)
        {
            TapjoyPlugin.SpendTapPoints(amount);
        }
    }

    /// <summary>
    /// Reports the amount stored by the query rather than remaining_amount, then keeps
    /// remaining_amount. Continuing the example, 40 points are reported and the balance becomes
    /// whatever TapJoy says is left.
    /// </summary>
    private void tapjoy_spend_points_succeeded_listener(int remaining_amount)
    {
        if (on_points_received_event != null)
        {
            on_points_received_event(s_tapjoy_balance, OfferWallProviders.TapJoy);
        }
        s_tapjoy_balance = remaining_amount;
    }

    private void tapjoy_connect_failed_listener()
    {
        TapjoyPlugin.connectCallFailed -=
            new Action(tapjoy_connect_failed_listener);
        TapjoyPlugin.connectCallSucceeded -=
            new Action(tapjoy_connect_succeeded_listener);
    }

    private void tapjoy_connect_succeeded_listener()
    {
        TapjoyPlugin.connectCallFailed -=
            new Action(tapjoy_connect_failed_listener);
        TapjoyPlugin.connectCallSucceeded -=
            new Action(tapjoy_connect_succeeded_listener);
        ((IOfferWall) this).start_point_query();
    }

    private void on_application_resume_listener(bool should_start_new_session)
    {
        ((IOfferWall) this).start_point_query();
    }
}
