/*
 * Makes an offer pack available only while ShopSaleManager reports a themed sale as active, and
 * takes its title, enabled flag and countdown text from that manager. Init, activate and
 * deactivate each call the base pack first. Init and activate then cache the sale time left for
 * StartDate; DefaultDuration returns that cached value, or zero while the pack is still waiting
 * for activation. Deactivation always resets the pack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * @class SeasonalSalePack
 * @brief OfferPack implementation restricted to being available during a Sale phase.
**/
public class SeasonalSalePack : OfferPackBase
{
    // Runtime
    private TimeSpan m_time_left_in_seasonal_sale = TimeSpan.Zero;

    // properties.
    public override string Title
    {
        get { return MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleDisplayName + " Sale Pack"; }
    }
    public override bool IsActivationRequirementMet
    {
        // Both the base requirements and an active themed sale must hold; if either is false, the
        // pack cannot activate.
        get { return base.IsActivationRequirementMet && MonoBehaviourSingleton<ShopSaleManager>.Instance.IsThemedSaleActive; }
    }
    public override string[] RequirementsDebugInfo
    {
        get {
            List<string> list = new List<string>();
            list.Add(string.Format("ThemedSaleActive: {0}", (MonoBehaviourSingleton<ShopSaleManager>.Instance.IsThemedSaleActive ? "T" : "F")));
            return list.ToArray();
        }
    }
    public override TimeSpan DefaultDuration
    {
        get
        {
            // A pack still waiting for activation reports no duration, whatever time was cached
            // earlier.
            if (IsWaitingForActivation)
                return TimeSpan.Zero;

            return m_time_left_in_seasonal_sale;
        }
    }
    public override string TimeRemainingText{ get { return MonoBehaviourSingleton<ShopSaleManager>.Instance.SaleTimeRemainingText; } }
    public override bool IsEnabled { get { return MonoBehaviourSingleton<ShopSaleManager>.Instance.IsThemedSaleEnabled; } }

    // init
    public override void init()
    {
        // Let base finish init.
        base.init();

        // See if we missed the Sale - if the timer is zero or exiceds the max duration.
        if (! IsWaitingForActivation
        &&  IsTimerExpired)
        {
            // Runs before the time left is computed below, so that computation reads StartDate
            // after any reset.
            reset();
        }

        // Calculate time.
        m_time_left_in_seasonal_sale = MonoBehaviourSingleton<ShopSaleManager>.Instance.get_time_left_in_seasonal_sale(StartDate);
    }

    // activations.
    public override void activate()
    {
        base.activate();

        // Calculate time.
        m_time_left_in_seasonal_sale = MonoBehaviourSingleton<ShopSaleManager>.Instance.get_time_left_in_seasonal_sale(StartDate);
    }
    public override void deactivate()
    {
        base.deactivate();

        reset();
    }
}
