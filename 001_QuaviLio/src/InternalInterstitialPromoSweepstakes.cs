/*
 * Promotes sweepstakes once they are enabled, unlocked at the player's level and have unclaimed
 * entries, and holds the promo back for a day after each entry claim. The last claim time is
 * saved. update_timer turns it into the single date timer that can_show checks, rebuilding it at
 * construction and on every claim. show picks a random active sweepstake and publishes its type
 * through a named value for the dialog and a static event for listeners.
 */
using System;
using CyleBex;
using CyleBex.Sweepstakes;
using UnityEngine;

// Sweepstake interstitial displayed after player has:
// - unlocked sweeps
// - Claimed ad an at least 24 hours has passed since
public class InternalInterstitialPromoSweepstakes : InternalInterstitialPromo
{
    const string SWEEPSTAKES_INTERSTITIAL_IDENTIFIER = "SweepstakesPromo";
    private const string ENTRY_CLAIMED_TIMER_IDENTIFIER = "SweepstakesEntryClaimed";
    private const string LAST_ENTRY_CLAIMED_SAVE_KEY = "SweepstakesPromo.LastEntryClaimed";
    private const int SECONDS_REQUIRED_AFTER_ENTRY_CLAIMED = 86400; // One day's worth of seconds, the number that should pass after the user claims a sweepstakes entry before we start showing the sweepstakes interstitial

    public static event Action<string> on_sweepstakes_promo_show_event;

    private NamedValueString m_sweepstakes_type;

    public InternalInterstitialPromoSweepstakes()
    {
        SweepstakesClientManager.on_sweepstakes_entry_claimed_event += on_sweepstakes_entry_claimed_listener;
        update_timer();
    }

    public override string Identifier
    {
        get
        {
            return SWEEPSTAKES_INTERSTITIAL_IDENTIFIER;
        }
    }

    public DateTime LastEntryClaimedTime
    {
        get
        {
            // With nothing saved, the current UTC time is returned, so before any claim
            // update_timer sets the timer a full day from when it runs.
            return SaveSystem.get_date(LAST_ENTRY_CLAIMED_SAVE_KEY, GCDateTime.UtcNow);
        }
        private set
        {
            SaveSystem.set_date(LAST_ENTRY_CLAIMED_SAVE_KEY, value);
        }
    }

    public override void register_named_values()
    {
        base.register_named_values();
        m_sweepstakes_type = NamedValueRegistry.Root.set_string("Sweepstakes.Promo.SweepstakesType", string.Empty);
    }

    void update_timer()
    {
        // The timer is cancelled first, so at most one timer exists under this name. While
        // sweepstakes are locked, none is added.
        TimerManager.cancel_timer(ENTRY_CLAIMED_TIMER_IDENTIFIER);

        if (MonoBehaviourSingleton<SweepstakesClientManager>.Instance.IsUnlocked)
        {
            // For example, a claim saved at time T gives a timer ending at T plus 86400 seconds.
            TimerManager.add_date_timer(ENTRY_CLAIMED_TIMER_IDENTIFIER, LastEntryClaimedTime.AddSeconds(SECONDS_REQUIRED_AFTER_ENTRY_CLAIMED), true);
        }
    }

    void on_sweepstakes_unlocked_listener()
    {
        update_timer();
    }

    void on_sweepstakes_entry_claimed_listener(string sweepstakes_type)
    {
        // The time is saved before update_timer, which reads it back through LastEntryClaimedTime.
        LastEntryClaimedTime = GCDateTime.UtcNow;
        update_timer();
    }

    public override bool can_show()
    {
        if (!base.can_show())
        {
            return false;
        }

        if (!MonoBehaviourSingleton<SweepstakesClientManager>.Instance.Enabled)
        {
            return false;
        }

        // With an UnlockLevel of 10, the promo is blocked at level 9 and allowed from level 10.
        if (MonoBehaviourSingleton<SweepstakesClientManager>.Instance.UnlockLevel > MonoBehaviourSingleton<Progression>.Instance.CurrentLevel)
        {
            return false;
        }

        if (!MonoBehaviourSingleton<SweepstakesClientManager>.Instance.HasUnclaimedEntries)
        {
            return false;
        }

        if (TimerManager.get_time_remaining(ENTRY_CLAIMED_TIMER_IDENTIFIER).TotalSeconds > 0)
        {
            return false;
        }

        return true;
    }

    public override void show(string placement_alias, string placement_id)
    {
        Sweepstake sweepstake = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveSweepstakes.get_random_entry();

        // With no active sweepstake nothing opens, and base.show is never reached, so the cooldown
        // and show time stay unchanged.
        if (sweepstake == null)
        {
            return;
        }

        // The type is set before base.show opens the dialog, so the value is already in place when
        // the dialog appears.
        m_sweepstakes_type.set_value(sweepstake.Type);

        base.show(placement_alias, placement_id);

        if (on_sweepstakes_promo_show_event != null)
        {
            on_sweepstakes_promo_show_event(sweepstake.Type);
        }
    }
}
