/*
 * Promotes a crafting event while its phase is active, holding the promo back for a day after an
 * event starts and after each crafting event chest claim. The delay lives in per-theme timers
 * named from CHEST_OPENED_TIMER_IDENTIFIER. The claim listener always restarts the current theme's
 * timer, while the event-start listener starts one only when none has time left. can_show requires
 * the current theme's timer to have run out, and activating the promo closes the dialog and opens
 * the crafting screen.
 */
using CyleBex;

public class InternalInterstitialPromoCraftingEvent : InternalInterstitialPromo
{
    /// <summary>
    /// This must match the Identifier of a registered InternalInterstitialPromoSerialData, since
    /// the base constructor looks that data up by it.
    /// </summary>
    const string CRAFTING_EVENT_INTERSTITIAL_IDENTIFIER = "CraftingEventPromo";
    const string CHEST_OPENED_TIMER_IDENTIFIER = "CraftingEventChestOpened.{0}";
    const int SECONDS_REQUIRED_AFTER_CHEST_OPENED = 86400; // One day's worth of seconds, the number that should pass after the user opens the crafting event chest before we start showing the crafting event interstitial

    public InternalInterstitialPromoCraftingEvent()
    {
        CraftingEventManager.on_event_started_event += on_event_started_listener;
        RewardedChestManager.on_claim_rewards_clicked_event += on_chest_claimed_listener;
    }

    public override string Identifier
    {
        get
        {
            return CRAFTING_EVENT_INTERSTITIAL_IDENTIFIER;
        }
    }

    void on_event_started_listener(string theme_type)
    {
        string chest_opened_timer = string.Format(CHEST_OPENED_TIMER_IDENTIFIER, theme_type);

        // Only a timer with no time left is replaced, so an event start leaves alone a day that is
        // already counting down from a chest claim.
        if (TimerManager.get_time_remaining(chest_opened_timer).TotalSeconds <= 0)
        {
            TimerManager.cancel_timer(chest_opened_timer);
            TimerManager.add_date_timer(chest_opened_timer, GCDateTime.UtcNow.AddSeconds(SECONDS_REQUIRED_AFTER_CHEST_OPENED), true);
        }
    }

    void on_chest_claimed_listener(RewardedChestSource source, string chest_type)
    {
        if (source != RewardedChestSource.CraftingEvent)
        {
            return;
        }

        if (!CraftingEventManager.Instance.IsPhaseActive)
        {
            return;
        }

        // The timer name is built from the current theme, so it matches the name can_show builds.
        string chest_opened_timer = string.Format(CHEST_OPENED_TIMER_IDENTIFIER, CraftingEventManager.Instance.CurrentThemeType.ToString());

        // The timer is always restarted, so a claim at time T makes the promo eligible again only
        // after T plus 86400 seconds.
        TimerManager.cancel_timer(chest_opened_timer);
        TimerManager.add_date_timer(chest_opened_timer, GCDateTime.UtcNow.AddSeconds(SECONDS_REQUIRED_AFTER_CHEST_OPENED), true);
    }

    public override bool can_show()
    {
        if (!base.can_show())
        {
            return false;
        }

        if (!CraftingEventManager.Instance.IsPhaseActive)
        {
            return false;
        }

        string chest_opened_timer = string.Format(CHEST_OPENED_TIMER_IDENTIFIER, CraftingEventManager.Instance.CurrentThemeType.ToString());

        if (TimerManager.get_time_remaining(chest_opened_timer).TotalSeconds > 0)
        {
            return false;
        }

        return true;
    }

    protected override void on_activate_clicked(int index, UnityEngine.GameObject button)
    {
        // The base call closes the dialog and re-enables the banner before the crafting screen
        // opens.
        base.on_activate_clicked(index, button);

        // Send the player to the crafting screen
        MonoBehaviourSingleton<CraftingManager>.Instance.on_show_crafting_screen_receiver(index, button);
    }


}
