using UnityEngine;
using System;
using System.Collections.Generic;

/**
 * @class SeasonalEventPack2
 * @brief OfferPack implementation restricted to being available during date ranges.
**/
public class SeasonalEventPack2 : OfferPackBase
{
    // Inspector.
    [SerializeField] private string m_seasonal_event_start_date_leanplum_id;
    [SerializeField] private string m_seasonal_event_end_date_leanplum_id;

    // Runtime Specific.
    private TimeSpan m_time_left_in_seasonal_event = TimeSpan.Zero;
    private DateTime m_fixed_start_date = DateTime.MinValue;
    private DateTime m_fixed_end_date = DateTime.MinValue;

    // properties
    public override string Title
    {
        get
        {
            // A null current content still yields a title, so the pack can be listed before
            // seasonal content has loaded.
            if (SeasonalContentManager.Instance.CurrentSeasonalContent == null)
                return "Holiday Pack";

            return SeasonalContentManager.Instance.CurrentSeasonalContent.HolidayName + " Pack";
        }
    }
    public override bool IsActivationRequirementMet
    {
        get
        {
            // All three must hold: the base rules, the fixed date window, and seasonal content
            // being ready for the active range.
            return base.IsActivationRequirementMet
                && IsActivationRequirementDateMet
                && SeasonalContentManager.Instance.IsContentReadyForActiveDateRange;
        }
    }
    public override string[] RequirementsDebugInfo
    {
        get
        {
            List<string> list = new List<string>();
            list.Add(string.Format("Date Req Met: {0}", (IsActivationRequirementDateMet ? "T" : "F")));
            list.Add(string.Format("IsContentReady: {0}", (SeasonalContentManager.Instance.IsContentReadyForActiveDateRange ? "T" : "F")));
            list.Add(string.Format("IsReadyRequirementMet: {0}", (IsReadyRequirementMet ? "T" : "F")));
            list.Add(string.Format("Fixed Start Date: {0}", m_fixed_start_date));
            list.Add(string.Format("Fixed End Date: {0}", m_fixed_end_date));
            return list.ToArray();
        }
    }
    /// <summary>
    /// The window is half-open, so the pack is available from the exact start moment until just
    /// before the end. With both dates left at the minimum value it is never met.
    /// </summary>
    private bool IsActivationRequirementDateMet
    {
        get { return m_fixed_start_date <= GCDateTime.Now && GCDateTime.Now < m_fixed_end_date; }
    }
    public override TimeSpan DefaultDuration
    {
        get
        {
            // A pack still waiting to activate has no duration of its own yet.
            if (IsWaitingForActivation)
                return TimeSpan.Zero;

            return m_time_left_in_seasonal_event;
        }
    }
    public override string TimeRemainingText
    {
        get
        {
            // refresh
            m_time_left_in_seasonal_event = get_time_left_in_seasonal_event();

            // display format
            string formatted_string = string.Format("{0:00}:{1:00}:{2:00}",
                                                        Math.Floor(m_time_left_in_seasonal_event.TotalHours),
                                                        m_time_left_in_seasonal_event.Minutes,
                                                        m_time_left_in_seasonal_event.Seconds);
            return formatted_string;
        }
    }
    public override bool IsEnabled { get { return SeasonalContentManager.Instance.IsEnabled; } }
    public override DateTime NextActivationDate { get { return m_fixed_start_date; } }

    // init
    public override void init()
    {
        // Load Leanplum fixed dates.
        DateTime start_date_fallback = new DateTime();
        DateTime end_date_fallback = new DateTime();
        string start_date_raw = ABVariables.get_string(m_seasonal_event_start_date_leanplum_id, start_date_fallback.ToString());
        string end_date_raw = ABVariables.get_string(m_seasonal_event_end_date_leanplum_id, end_date_fallback.ToString());

        // Validate & Convert to DateTime().
        if (DateTime.TryParse(start_date_raw, out m_fixed_start_date) && m_fixed_start_date == DateTime.MinValue)   // The fallback or an invalid date left the minimum value.
            Debug.LogWarning("SeasonalEventPack:init [Possible Invalid Leanplum DateTime] Start Date is Invalid. Expected Format: DateTime.ToString()   Input: " + start_date_raw);
        // TryParse writes the minimum value on failure, and the warning only fires when parsing
        // succeeds. A failed parse therefore leaves the minimum date silently, and the window can
        // never open.
        if (DateTime.TryParse(end_date_raw, out m_fixed_end_date) && m_fixed_end_date == DateTime.MinValue)          // The fallback or an invalid date left the minimum value.
            Debug.LogWarning("SeasonalEventPack:init [Possible Invalid Leanplum DateTime] End Date is Invalid. Expected Format: DateTime.ToString()     Input: " + end_date_raw);

        // Validate Requirements.
        if (m_fixed_end_date <= m_fixed_start_date)                                         // If the end is erroneously before the start booleans could flip making us think we're in and out of the dates redundantly. 
            Debug.LogWarning("SeasonalEventPack:init [End Date is before Start Date] Start Date:" + m_fixed_start_date.ToString() + "  End Date: " + m_fixed_end_date.ToString());

        // Initialize Timer
        m_time_left_in_seasonal_event = get_time_left_in_seasonal_event();

        // Init remaining.
        base.init();

        // Register Callback.
        SeasonalContentManager.on_phase_changed_event += on_seasonal_content_phase_changed_listener;

        // If we're out of the date range then reset this.
        if (!IsWaitingForActivation
        && IsTimerExpired)
        {
            // Only after base.init() has restored state can an expired, non-waiting pack be
            // detected and cleared here.
            reset();
        }
    }
    /// <summary>
    /// Left empty on purpose, so a mid-event config update does not restart the countdown.
    /// </summary>
    private void on_seasonal_content_phase_changed_listener()
    {
        // Do Nothing.   -Leanplum may update mid-event and that's causing the countdown to reset (refresh) daily. Not expected or intended.
    }

    // activations
    public override void activate()
    {
        base.activate();

        // Refresh.
        m_time_left_in_seasonal_event = get_time_left_in_seasonal_event();
    }
    public override void deactivate()
    {
        base.deactivate();

        // Resets after base deactivation, so the next activation starts from a clean timer.
        reset();
    }

    // logic
    private TimeSpan get_time_left_in_seasonal_event()
    {
        if (IsActivationRequirementDateMet)
        {
            // Example: end at 18:00 and now at 15:30 leaves 2h30m. This is never negative, because
            // the date check requires now to be before the end.
            TimeSpan time = m_fixed_end_date - GCDateTime.Now;
            return time;
        }

        return TimeSpan.Zero;
    }
}
