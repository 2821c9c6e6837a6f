/*
 * Announces that the current themed shop sale will end soon, reading its timing and text from the
 * ShopSaleManager singleton. FireTime steps back from the sale end date by the hour count held in
 * ABVariables. Schedulable accepts the notification only while the themed sale is enabled and that
 * moment is still in the future. The body text joins the sale's display name with its discount
 * text and is adapted for iOS.
 */
using System;
using System.Collections;
using UnityEngine;

public class NotificationThemedSaleEnding : Notification
{
	public override string Name
	{
		get { return "Sale Ending"; }
	}

	public override DateTime FireTime
	{
		get
		{
			// With no end date (MinValue: no themed sale) the default date, which Schedulable rejects as past.
			if (MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleEndDate == default(DateTime))
				return default(DateTime);
			// For example, a sale ending at 20:00 with a setting of 6 hours fires at 14:00.
			return MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleEndDate.Subtract(TimeSpan.FromHours(ABVariables.NOTIFICATION_THEMED_SALES_BEFORE_EXPIRATION_HOURS.Value));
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
			var msg = $"{MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleDisplayName} Sale is almost over! {MonoBehaviourSingleton<ShopSaleManager>.Instance.ShopSaleText} on all purchases!";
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
		// When the lead time is longer than the time left in the sale, FireTime is already past
		// and nothing is scheduled.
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
		get { return "ThemedSaleEnding"; }
	}
}
