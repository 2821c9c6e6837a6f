/*
 * Describes a local notification for a daily or weekly sweepstakes drawing, with the drawing
 * chosen per instance by the serialized sweepstakes type. Each property that depends on the
 * drawing asks the SweepstakesClientManager singleton about that type. FireTime reads the
 * drawing's end date, AlertBodyText picks a message by grand prize type and amount, and
 * Schedulable decides whether the notification is used at all. The other properties return fixed
 * strings or forward to sibling properties, so TickerText and AlertTypeId stay in step with
 * AlertBodyText and Name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CyleBex.Sweepstakes;
using UnityEngine;

public class NotificationSweepstakesDrawingActive : Notification
{
	/// <summary>
	/// Selects which drawing this instance reports on; only daily and weekly lead to a body text or
	/// a metric id.
	/// </summary>
	[SerializeField] private SweepstakesUIType m_sweepstakes_type;

	public override string Name
	{
		get { return "Sweepstakes"; }
	}

	public override DateTime FireTime
	{
		get
		{
			var sweepstake = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_sweepstake_by_type(m_sweepstakes_type);
			// With no drawing of this type the default DateTime is returned, because DateTime is a
			// value type and cannot be null.
			return sweepstake != null ? sweepstake.EndDate : default(DateTime);
		}
	}

	public override string AlertTypeId
	{
		get { return Name; }
	}

	public override string AlertActionText
	{
		get { return "Play!"; }
	}

	public override string AlertBodyText
	{
		get
		{
			string prize_type = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_grand_prize_type(m_sweepstakes_type);
			int prize_amount = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_grand_prize_amount(m_sweepstakes_type);
			// Each case adds two phrasings, and one of them is chosen at random below, so repeated
			// notifications vary their wording.
			List<string> messages = new List<string>();

			// The gift card templates put a dollar sign before {0}, so an amount of 25 reads "$25
			// gift card"; the currency templates print the bare number.
			if (prize_type == "AmazonGiftCard")
			{
				switch (m_sweepstakes_type)
				{
					case SweepstakesUIType.daily:
						messages.Add("!WINNER ALERT! Come see if YOU are today’s winner of a ${0} gift card!");
						messages.Add("${0} gift card? Come see if YOU are today’s winner!");
						break;
					case SweepstakesUIType.weekly:
						messages.Add("!WINNER ALERT! Come see if YOU are this week’s winner of ${0} gift card!");
						messages.Add("${0} gift card? Come see if YOU are this week’s winner!");
						break;
				}
			}
			else if (prize_type == "PremiumCurrency")
			{
				switch (m_sweepstakes_type)
				{
					case SweepstakesUIType.daily:
						messages.Add("!WINNER ALERT! Come see if YOU are today’s winner of {0} Dozer Dollars!");
						messages.Add("{0} Dozer Dollars? Come see if YOU are today’s winner!");
						break;
					case SweepstakesUIType.weekly:
						messages.Add("!WINNER ALERT! Come see if YOU are this week’s winner of {0} Dozer Dollars!");
						messages.Add("{0} Dozer Dollars? Come see if YOU are this week’s winner!");
						break;
				}
			}
			else
				return string.Empty;

			var message = messages.get_random_entry();
			// {0} takes the grand prize amount; for example, a weekly currency drawing with 500
			// gives "500 Dozer Dollars? Come see if YOU are this week’s winner!".
			return string.Format(message, prize_amount);
		}
	}

	public override string AlertTitleText
	{
		get { return MonoBehaviourSingleton<Main>.Instance.AppName; }
	}

	public override string TickerText
	{
		get { return AlertBodyText; }
	}

	public override string IconName
	{
		get
		{
			if (Platforms.IsHaunted)
				return "cdh_status_bar_icon";

			if (Platforms.IsJackpot)
				return "cdc_status_bar_icon";

			return "default_notification_icon";
		}
	}

	public override Hashtable CustomData
	{
		get { return null; }
	}

	public override bool Schedulable
	{
		get
		{
			// The manager must be enabled and the player must have entries in this drawing; after
			// that, a grand prize of zero or less still blocks scheduling.
			if (!MonoBehaviourSingleton<SweepstakesClientManager>.Instance.Enabled
			    || !MonoBehaviourSingleton<SweepstakesClientManager>.Instance.has_entries(m_sweepstakes_type))
				return false;

			int prize_amount = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_grand_prize_amount(m_sweepstakes_type);

			return prize_amount > 0;
		}
	}

	public override string ChannelId
	{
		get { return "Game Notifications"; }
	}

	public override string ChannelTitle
	{
		get { return "Game Notifications"; }
	}

	public override string MetricId
	{
		get
		{
			// Keeps daily and weekly drawings apart in metrics; any other type gets an empty id.
			switch (m_sweepstakes_type)
			{
				case SweepstakesUIType.daily: return "DailyDrawingActive";
				case SweepstakesUIType.weekly: return "WeeklyDrawingActive";
			}

			return string.Empty;
		}
	}
}
