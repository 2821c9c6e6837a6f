/*
 * Reminds players when a daily sweepstakes entry opens. m_entry_index selects the entry in the
 * daily sweepstake's AvailableEntries. FireTime is that entry's StartDate converted to local time.
 * Schedulable needs the feature unlocked, a valid entry, and a StartDate after
 * NetworkTime.ProjectedDate. The body is picked at random from two fixed lines plus up to two
 * lines built from the daily and weekly grand prizes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CyleBex.Sweepstakes;
using UnityEngine;

public class NotificationSweepstakesDailyEntryAvailable : Notification
{
	[SerializeField]
	private int m_entry_index;

	public override string Name => "Sweepstakes";

	public override DateTime FireTime
	{
		get
		{
			Sweepstake daily_sweepstake = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_sweepstake_by_type(SweepstakesUIType.daily);
			if (daily_sweepstake != null)
			{
				// An entry whose IsValidObject is false falls through to default(DateTime).
				EntryInfo entryInfo = daily_sweepstake.AvailableEntries.value_or_default(m_entry_index);
				if (entryInfo.IsValidObject)
				{
					// ToLocalTime is applied here only; Schedulable compares the unconverted
					// StartDate with NetworkTime.ProjectedDate.
					return entryInfo.StartDate.ToLocalTime();
				}
			}
			return default(DateTime);
		}
	}

	public override string AlertTypeId => Name;

	public override string AlertActionText => "Play!";

	public override string AlertBodyText
	{
		get
		{
			Sweepstake daily_sweepstake = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_sweepstake_by_type(SweepstakesUIType.daily);
			if (daily_sweepstake == null)
			{
				return string.Empty;
			}
			// The two fixed lines are always added, so the list is never empty when
			// get_random_entry runs.
			List<string> body_texts = new List<string>();
			body_texts.Add(string.Format($"Over {daily_sweepstake.TotalWinners} Winners Daily! Enter for YOUR chance to WIN!"));
			body_texts.Add("It’s YOUR lucky DAY! Enter and claim YOUR chance to WIN!");
			int grand_prize_amount = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_grand_prize_amount(SweepstakesUIType.daily);
			// A prize line is added only for a positive amount and a type of "AmazonGiftCard" or
			// "PremiumCurrency"; any other type adds nothing. For example, a daily premium
			// currency prize of 100 and a weekly amount of 0 give three candidate lines.
			if (grand_prize_amount > 0)
			{
				string grand_prize_type = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_grand_prize_type(SweepstakesUIType.daily);
				if (grand_prize_type == "AmazonGiftCard")
				{
					body_texts.Add($"${grand_prize_amount} gift card? Enter daily for YOUR chance to WIN!");
				}
				else if (grand_prize_type == "PremiumCurrency")
				{
					body_texts.Add($"{grand_prize_amount} Dozer Dollars? Enter daily for YOUR chance to WIN!");
				}
			}
			// The weekly grand prize is also offered in this daily reminder, with the same "enter
			// daily" wording.
			int weekly_grand_prize_amount = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_grand_prize_amount(SweepstakesUIType.weekly);
			if (weekly_grand_prize_amount > 0)
			{
				string weekly_grand_prize_type = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_grand_prize_type(SweepstakesUIType.weekly);
				if (weekly_grand_prize_type == "AmazonGiftCard")
				{
					body_texts.Add($"${weekly_grand_prize_amount} gift card? Enter daily for YOUR chance to WIN!");
				}
				else if (weekly_grand_prize_type == "PremiumCurrency")
				{
					body_texts.Add($"{weekly_grand_prize_amount} Dozer Dollars? Enter daily for YOUR chance to WIN!");
				}
			}
			return body_texts.get_random_entry();
		}
	}

	public override string AlertTitleText => MonoBehaviourSingleton<Main>.Instance.AppName;

	public override string TickerText => AlertBodyText;

	public override string IconName => (!Platforms.IsHaunted) ? ((!Platforms.IsJackpot) ? "default_notification_icon" : "cdc_status_bar_icon") : "cdh_status_bar_icon";

	public override Hashtable CustomData => null;

	public override bool Schedulable
	{
		get
		{
			if (!MonoBehaviourSingleton<SweepstakesClientManager>.Instance.IsUnlocked)
			{
				return false;
			}
			Sweepstake daily_sweepstake = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_sweepstake_by_type(SweepstakesUIType.daily);
			if (daily_sweepstake == null)
			{
				return false;
			}
			EntryInfo entryInfo = daily_sweepstake.AvailableEntries.value_or_default(m_entry_index);
			// An entry that starts at or before the projected network time is not schedulable.
			return entryInfo.IsValidObject && entryInfo.StartDate > NetworkTime.ProjectedDate;
		}
	}

	public override string ChannelId => "Game Notifications";

	public override string ChannelTitle => "Game Notifications";

	public override string MetricId => "SweepstakesDailyClaimAvailable";
}
