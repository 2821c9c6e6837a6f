/*
 * Mirrors one sweepstake's state into named values in the global registry, under keys built from
 * UIType, so the UI can read them. update_values copies the sweepstake's counts, title and grand
 * prize. It then calls update_entry_info, which picks the current or next "general" entry into
 * m_next_entry, and update_timers, which formats countdowns against NetworkTime.ProjectedDate and
 * reads that entry. The constructor registers the values and subscribes to NetworkTime's
 * date-query success event, so entry info and timers are recomputed once a network date arrives.
 * The public getters call register_named_values again if their backing field is null.
 */
using System;
using UnityEngine;
using CyleBex.Sweepstakes;

public class SweepstakeUIData : INamedValueProvider
{
    /// <summary>
    /// Last sweepstake passed to update_values; while it is null, update_timers returns without
    /// touching the timers.
    /// </summary>
    public Sweepstake Sweepstake { get; private set; }

    public SweepstakesUIType UIType { get; private set; }

    private NamedValueInt m_prize_count;
    private NamedValueInt m_grand_prize_amt;
    private NamedValueString m_grand_prize_type;
    private NamedValueBool m_unclaimed_entries;
    private NamedValueBool m_is_at_max_entries;
    private NamedValueBool m_is_drawing_today;
    private NamedValueString m_next_entry_timer;
    private NamedValueString m_next_drawing_timer;
    private NamedValueInt m_base_entry_amount;
    private NamedValueInt m_current_entries;
    private NamedValueInt m_max_entries;
    private NamedValueString m_title;
    /// <summary>
    /// Entry chosen by update_entry_info; a fresh EntryInfo fails IsValidObject, which
    /// update_timers uses to skip the next-entry countdown.
    /// </summary>
    private EntryInfo m_next_entry = new EntryInfo();

    public bool HasUnclaimedEntries
    {
        get
        {
            if (m_unclaimed_entries == null)
            {
                register_named_values();
            }
            return m_unclaimed_entries.get_value();
        }
    }

    public bool HasEntries
    {
        get
        {
            // register_named_values assigns m_unclaimed_entries and m_current_entries in the same
            // call, so checking one covers both.
            if (m_unclaimed_entries == null)
            {
                register_named_values();
            }
            return m_current_entries.get_value() > 0;
        }
    }

    public bool IsDrawingToday
    {
        get
        {
            if (m_is_drawing_today == null)
            {
                register_named_values();
            }

            return m_is_drawing_today.get_value();
        }
    }

    public int GrandPrizeAmount
    {
        get
        {
            if (m_grand_prize_amt == null)
            {
                register_named_values();
            }
            return m_grand_prize_amt.get_value();
        }
    }

    public string GrandPrizeType
    {
        get
        {
            if (m_grand_prize_type == null)
            {
                register_named_values();
            }
            return m_grand_prize_type.get_value();
        }
    }

    public SweepstakeUIData(SweepstakesUIType ui_type)
    {
        UIType = ui_type;
        register_named_values();
        NetworkTime.on_date_query_success_event += on_date_query_success_listener;
    }

    /// <summary>
    /// Each key embeds UIType, for example "SweepstakesUI.{UIType}.Title", so instances with
    /// different UI types keep separate values.
    /// </summary>
    public void register_named_values()
    {
        m_prize_count = NamedValueRegistry.Root.set_int($"SweepstakesUI.{UIType}.PrizeCount", 0);
        m_grand_prize_amt = NamedValueRegistry.Root.set_int($"SweepstakesUI.{UIType}.GrandPrizeAmount", 0);
        m_grand_prize_type = NamedValueRegistry.Root.set_string($"SweepstakesUI.{UIType}.GrandPrizeType", string.Empty);
        m_unclaimed_entries = NamedValueRegistry.Root.set_bool($"SweepstakesUI.{UIType}.UnclaimedEntries", false);
        m_is_at_max_entries = NamedValueRegistry.Root.set_bool($"SweepstakesUI.{UIType}.IsAtMaxEntries", false);
        m_is_drawing_today = NamedValueRegistry.Root.set_bool($"SweepstakesUI.{UIType}.IsDrawingToday", false);
        m_next_entry_timer = NamedValueRegistry.Root.set_string($"SweepstakesUI.{UIType}.NextEntryTimer", string.Empty);
        m_next_drawing_timer = NamedValueRegistry.Root.set_string($"SweepstakesUI.{UIType}.NextDrawingTimer", string.Empty);
        m_base_entry_amount = NamedValueRegistry.Root.set_int($"SweepstakesUI.{UIType}.BaseEntryAmount", 0);
        m_current_entries = NamedValueRegistry.Root.set_int($"SweepstakesUI.{UIType}.CurrentEntries", 0);
        m_max_entries = NamedValueRegistry.Root.set_int($"SweepstakesUI.{UIType}.MaxEntries", 0);
        m_title = NamedValueRegistry.Root.set_string($"SweepstakesUI.{UIType}.Title", string.Empty);
    }

    public void update_values(Sweepstake sweepstake)
    {
        Sweepstake = sweepstake;
        if (Sweepstake != null)
        {
            m_title.set_value(Sweepstake.Name);
            m_max_entries.set_value(Sweepstake.MaxEntries);
            m_current_entries.set_value(Sweepstake.CurrentEntryCount);
            // With 5 of 5 entries this is true; update_entry_info reads this flag, so it must be
            // set before the call below.
            m_is_at_max_entries.set_value(Sweepstake.CurrentEntryCount >= Sweepstake.MaxEntries);
            m_prize_count.set_value(Sweepstake.TotalWinners);

            // Only the tier whose TierIdentifier is exactly "Grand Prize" feeds the grand prize
            // values.
            RewardTierInfo grand_prize_tier = Sweepstake.RewardTiers.Find(x => (x.TierIdentifier == "Grand Prize"));

            if (grand_prize_tier.Rewards != null && grand_prize_tier.Rewards.Count > 0)
            {
                // The grand prize amount and type come from the reward whose type equals the
                // premium currency enum name.
                CyleBex.Sweepstakes.RewardInfo grand_prize_reward = grand_prize_tier.Rewards.Find(x => (x.RewardType == PlayerResourceType.PremiumCurrency.ToString()));
                m_grand_prize_amt.set_value(grand_prize_reward.RewardAmount);
                m_grand_prize_type.set_value(grand_prize_reward.RewardType);
            }


        }
        else
        {
            m_title.set_value(string.Empty);
            m_max_entries.set_value(0);
            m_current_entries.set_value(0);
            m_prize_count.set_value(0);
            m_grand_prize_amt.set_value(0);
        }

        // Order matters: update_entry_info needs the max-entries flag set above, and update_timers
        // reads the m_next_entry it chooses.
        update_entry_info();
        update_timers();
    }

    private void update_entry_info()
    {
        // Resets the chosen entry so a stale one from an earlier sweepstake cannot survive.
        m_next_entry = new EntryInfo();
        // -1 means no active (found) or upcoming (future) general entry has been seen yet.
        int found_num_entries = -1;
        int future_num_entries = -1;

        if (Sweepstake != null && Sweepstake.AvailableEntries != null && Sweepstake.AvailableEntries.Count > 0)
        {
            // Find the first entry that is today.  We start with a list that is ordered by StartDate.
            foreach (EntryInfo entry in Sweepstake.AvailableEntries)
            {
                // Entries of any other type are ignored.
                if (entry.EntryType != "general")
                {
                    continue;
                }

                // Example: now 10:00, list ordered A [08:00–12:00), B starting 14:00. A is active
                // and is chosen. B is future, but its start is not earlier than A's, so A stays.
                if (NetworkTime.ProjectedDate < entry.StartDate) {
                    // On first loop this will be the starting point
                    // On second loop, it'll always be the one that should be displayed
                    // But StartDate could be less as StartDate for 2nd one could be null
                    if (!m_next_entry.IsValidObject || entry.StartDate < m_next_entry.StartDate) {
                        m_next_entry = entry;
                        future_num_entries = entry.NumEntriesAwarded;
                    }
                }
                else if (NetworkTime.ProjectedDate < entry.EndDate) {
                    m_next_entry = entry;
                    found_num_entries = entry.NumEntriesAwarded;
                }
            }

            // If we found a general entry that is not expired
            if (found_num_entries > -1)
            {
                m_base_entry_amount.set_value(found_num_entries);
                // An active entry counts as unclaimed only while the user is below the maximum
                // entries.
                m_unclaimed_entries.set_value(!m_is_at_max_entries.get_value());
            }
            else
            {
                // With no active entry, the amount shown is the upcoming entry's award, or -1 if
                // no general entry lies ahead.
                m_base_entry_amount.set_value(future_num_entries);
                m_unclaimed_entries.set_value(false);
            }
        }
        else
        {
            m_base_entry_amount.set_value(0);
            m_unclaimed_entries.set_value(false);
        }
    }

    /// <summary>
    /// Applies results not yet calculated: it sets the entry count from the result, marks the user
    /// as at max and shows a zero drawing timer.
    /// </summary>
    public void set_uncalculated_results(SweepstakesResultInfo uncalced_results)
    {
        m_current_entries.set_value(uncalced_results.UserEntryCount);

        m_is_at_max_entries.set_value(true);
        m_next_drawing_timer.set_value("00:00:00");
    }

    public void update_timers()
    {
        if (Sweepstake == null || !NetworkTime.IsLoginDateSet)
        {
            return;
        }

        // Negative spans clamp to 0, and the cast truncates fractional seconds; 20 hours left
        // (72000 s) counts as drawing today, 30 hours (108000 s) does not.
        int next_drawing_seconds = Math.Max((int)(Sweepstake.EndDate - NetworkTime.ProjectedDate).TotalSeconds, 0);
        m_is_drawing_today.set_value(next_drawing_seconds <= TimeManager.SECONDS_IN_DAY);
        string formatted_string = DateTimeUtilities.get_formatted_time_span(TimeSpan.FromSeconds(next_drawing_seconds));
        m_next_drawing_timer.set_value(formatted_string);

        if (m_next_entry.IsValidObject)
        {
            TimeSpan next_entry_span = m_next_entry.StartDate - NetworkTime.ProjectedDate;
            // Once the next entry's start has passed, the entry is chosen again instead of showing
            // a countdown; the timer text is left unchanged in this call.
            if (next_entry_span.TotalSeconds > 0)
            {
                formatted_string = DateTimeUtilities.get_formatted_time_span(next_entry_span);
                m_next_entry_timer.set_value(formatted_string);
            }
            else
            {
                update_entry_info();
            }
        }
    }

    /// <summary>
    /// A new network date can change which entry is active, so entry info is recomputed before the
    /// timers.
    /// </summary>
    private void on_date_query_success_listener(DateTime date)
    {
        update_entry_info();
        update_timers();
    }
}
