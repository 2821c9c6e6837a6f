/*
 * Offer pack tied to the life-cycle seasonal event, which can activate only while that event's
 * asset bundle is the active one. Its duration and countdown come from the time left until the
 * seasonal content end date. init caches that remaining time before base.init, publishes the
 * active flag to the named-value registry, subscribes to phase changes and resets an expired pack.
 * activate and deactivate keep the registry flag in step with IsOfferActive.
 */
using System;
using UnityEngine;

public class LifeCycleEventPack : OfferPackBase
{
    public override string Title => "Special Event Pack";

    public override bool IsActivationRequirementMet
    {
        get { return base.IsActivationRequirementMet && SeasonalContentManager.Instance.ActiveAssetBundle == AssetBundleType.LifeCycleEvent; }
    }

    public override string[] RequirementsDebugInfo
    {
        get
        {
            return new string[]
            {
                $"Active Theme Req Met: {(SeasonalContentManager.Instance.ActiveAssetBundle == AssetBundleType.LifeCycleEvent ? "T" : "F")}",
                $"IsContentReady: {(SeasonalContentManager.Instance.IsContentReadyForActiveDateRange ? "T" : "F")}",
                $"IsReadyRequirementMet: {(IsReadyRequirementMet ? "T" : "F")}",
            };
        }
    }

    /// <summary>
    /// Zero while waiting for activation; otherwise it is the cached remaining time, which
    /// TimeRemainingText, init and activate all refresh.
    /// </summary>
    public override TimeSpan DefaultDuration => IsWaitingForActivation ? TimeSpan.Zero : m_time_left_in_event;

    public override string TimeRemainingText
    {
        get
        {
            m_time_left_in_event = get_time_left_in_event();
            // Hours are floored from TotalHours so spans longer than a day keep counting upward.
            // For example, 1 day 2 h 5 min shows as 26:05:00.
            return string.Format("{0:00}:{1:00}:{2:00}", Math.Floor(m_time_left_in_event.TotalHours), m_time_left_in_event.Minutes, m_time_left_in_event.Seconds);
        }
    }

    public override bool IsEnabled
    {
        get
        {
            return SeasonalContentManager.Instance.IsEnabled;
        }
    }

    public override DateTime NextActivationDate => SeasonalContentManager.Instance.StartDate;

    private NamedValueBool m_life_cycle_event_pack_active = null;

    private TimeSpan m_time_left_in_event = TimeSpan.Zero;

    public override void init()
    {
        // Filled before base.init so that DefaultDuration already returns the event's remaining
        // time if the base initialisation reads it.
        m_time_left_in_event = get_time_left_in_event();
        base.init();

        m_life_cycle_event_pack_active = NamedValueRegistry.Root.set_bool("LifeCycleEventPack.IsActive", IsOfferActive);

        SeasonalContentManager.on_phase_changed_event += on_seasonal_content_phase_changed_listener;

        if (!IsWaitingForActivation && IsTimerExpired)
        {
            reset();
        }
    }

    private void on_seasonal_content_phase_changed_listener()
    {
        
    }

    public override void activate()
    {
        base.activate();
        // Requires init to have run first, because the registry entry is created there and starts
        // out null.
        m_life_cycle_event_pack_active.set_value(IsOfferActive);

        m_time_left_in_event = get_time_left_in_event();
    }

    public override void deactivate()
    {
        base.deactivate();

        m_life_cycle_event_pack_active.set_value(IsOfferActive);
        reset();
    }

    private TimeSpan get_time_left_in_event()
    {
        if (SeasonalContentManager.Instance.ActiveAssetBundle == AssetBundleType.LifeCycleEvent)
        {
            // Goes negative once the end date has passed; when any other bundle is active the
            // result is zero instead.
            return SeasonalContentManager.Instance.EndDate - GCDateTime.Now;
        }

        return TimeSpan.Zero;
    }
}
