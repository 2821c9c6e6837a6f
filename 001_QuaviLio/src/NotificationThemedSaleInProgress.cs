/*
 * Reminds the player partway into a themed shop sale that it is still running. FireTime adds the
 * hour count held in ABVariables to the sale start date from ShopSaleManager. Schedulable requires
 * the sale to be enabled and that moment to lie ahead. The message has the same structure as the
 * other themed sale notifications, with its own wording and metric id.
 */
using System;
using System.Collections;
using UnityEngine;

public class NotificationThemedSaleInProgress : Notification
{
	public override string Name
	{
		get { return "Sale In Progress"; }
	}

	public override DateTime FireTime
	{
		get
		{
			// For example, a start at 09:00 with 4 hours gives 13:00. A default start date
			// produces a time near the start of the DateTime range, which Schedulable then rejects
			// as past.
			return MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleStartDate.AddHours(ABVariables.NOTIFICATION_THEMED_SALES_AFTER_START_HOURS.Value);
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
			var msg = $"{MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleDisplayName} Sale! {MonoBehaviourSingleton<ShopSaleManager>.Instance.ShopSaleText} on all purchases!";
			// On iOS the text goes through the base class's convert_string_for_ios; other
			// platforms send it unchanged.
			return Platforms.IsiOS ? convert_string_for_ios(msg) : msg;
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
		// If the player opens the game after the computed moment, FireTime is already past and
		// this reminder is not scheduled.
		get { return MonoBehaviourSingleton<ShopSaleManager>.Instance.IsThemedSaleEnabled && FireTime > DateTime.Now; }
	}

	public override string ChannelId
	{
		get { return "Special Event Notifications"; }
	}

	public override string ChannelTitle
	{
		get { return "Special Event Notifications"; }
	}

	public override string MetricId
	{
		get { return "ThemedSaleInProgress"; }
	}
}
