/*
 * Offer pack gated on is_first_weekend_of_month, using a configurable Friday start hour and a
 * configurable Monday end hour, and blocked whenever a seasonal sale overlaps the weekend. Its
 * duration is the time left in the weekend, counted from the pack's StartDate and computed on init
 * and on activate. NextActivationDate returns the next weekend's start only when that weekend
 * would pass the same checks, and default(DateTime) otherwise. Deactivation always resets the
 * pack.
 */
using System;
using UnityEngine;

public class MegaWeekendPack : OfferPackBase
{
    [SerializeField]
    private float m_requirement_friday_minimum_hour = 17f; // 5pm

    [SerializeField]
    private float m_requirement_monday_maximum_hour = 6f; // 6am

    public override bool IsActivationRequirementMet
    {
        get
        {
            DateTime end_of_weekend = get_end_of_current_or_next_weekend(GCDateTime.Now, m_requirement_monday_maximum_hour);
            // is_sale_time is true when no seasonal sale overlaps the span from now to the end of
            // the current or next weekend.
            bool is_sale_time = !ShopSaleManager.Instance.is_during_seasonal_sale(GCDateTime.Now, end_of_weekend);

            return base.IsActivationRequirementMet && is_sale_time && is_first_weekend_of_month(GCDateTime.Now, m_requirement_friday_minimum_hour, m_requirement_monday_maximum_hour);
        }
    }

    public override string[] RequirementsDebugInfo
    {
        get
        {
            DateTime end_of_weekend = get_end_of_current_or_next_weekend(GCDateTime.Now, m_requirement_monday_maximum_hour);

            return new[]
            {
                $"NoThemeSale: {(!ShopSaleManager.Instance.is_during_seasonal_sale(GCDateTime.Now, end_of_weekend) ? "T" : "F")}",
                $"1st Weekend: {(is_first_weekend_of_month(GCDateTime.Now, m_requirement_friday_minimum_hour, m_requirement_monday_maximum_hour) ? "T" : "F")}"
            };
        }
    }

    private TimeSpan m_time_left_in_weekend = TimeSpan.Zero;

    public override void init()
    {
        base.init();

        if (!IsWaitingForActivation && IsTimerExpired)
        {
            reset();
        }
        // Computed after any reset, so it uses whatever StartDate that reset leaves behind.
        m_time_left_in_weekend = get_time_left_in_weekend(StartDate, m_requirement_friday_minimum_hour, m_requirement_monday_maximum_hour);
    }

    public override TimeSpan DefaultDuration => IsWaitingForActivation ? TimeSpan.Zero : m_time_left_in_weekend;

    public override DateTime NextActivationDate
    {
        get
        {
            DateTime start_of_next_weekend = get_start_of_next_weekend(GCDateTime.Now, m_requirement_friday_minimum_hour);
            DateTime end_of_weekend = get_end_of_current_or_next_weekend(start_of_next_weekend, m_requirement_monday_maximum_hour);

            // Applies the same sale and first-weekend tests as activation, but evaluates them at
            // the next weekend's start rather than at the current time.
            if (IsReadyRequirementMet && !ShopSaleManager.Instance.is_during_seasonal_sale(start_of_next_weekend, end_of_weekend) && is_first_weekend_of_month(start_of_next_weekend, m_requirement_friday_minimum_hour, m_requirement_monday_maximum_hour))
            {
                return start_of_next_weekend;
            }

            // default(DateTime) means no predicted activation, because the next weekend fails at
            // least one check.
            return default(DateTime);
        }
    }

    public override void activate()
    {
        base.activate();
        m_time_left_in_weekend = get_time_left_in_weekend(StartDate, m_requirement_friday_minimum_hour, m_requirement_monday_maximum_hour);
    }

    public override void deactivate()
    {
        base.deactivate();
        reset();
    }
}
