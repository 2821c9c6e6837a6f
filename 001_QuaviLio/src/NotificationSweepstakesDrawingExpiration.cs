/*
 * Reminds the player that a sweepstakes result is close to expiring, based on the ActiveResults
 * list of SweepstakesClientManager. FireTime finds the earliest ExpireDate among those results and
 * converts it to local time. Schedulable allows scheduling only when that list exists and has
 * entries, so the MaxValue starting point in FireTime survives only when the notification would
 * not be scheduled. The body text comes from a one-entry message table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CyleBex.Sweepstakes;

public class NotificationSweepstakesDrawingExpiration : Notification
{
	public override string Name
	{
		get { return "Sweepstakes"; }
	}

	public override DateTime FireTime
	{
		get
		{
			// Starting at the largest possible date means the first result always replaces it;
			// with expiries on day 5 and day 2, the loop ends on day 2.
			DateTime min_prizes_expiration_date = DateTime.MaxValue;

			List<SweepstakesResultInfo> active_results = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveResults;

			// A null list skips the scan and leaves MaxValue in place.
			if (active_results != null)
			{
				for (int i = 0; i < active_results.Count; ++i)
				{
					if (active_results[i].ExpireDate < min_prizes_expiration_date)
						min_prizes_expiration_date = active_results[i].ExpireDate;
				}
			}

			min_prizes_expiration_date.AddDays(6.0f);

			return min_prizes_expiration_date.ToLocalTime();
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
			return MESSAGES.get_random_entry();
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
		get { return MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveResults != null && MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveResults.Count > 0; }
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
		get { return "SweepstakesDrawingExpiration"; }
	}

	/// <summary>
	/// AlertBodyText picks from this table, so adding more strings here varies the text with no
	/// other change.
	/// </summary>
	static readonly string[] MESSAGES = new string[]
	{
		"[ALERT] Sweepstake result is about to expire! Come see if YOU are a winner!"
	};
}
