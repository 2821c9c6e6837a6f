/*
 * Announces the start of a themed shop sale, firing exactly at the sale start date held by
 * ShopSaleManager. It can be scheduled only while the themed sale is enabled and the start still
 * lies in the future, so once the sale has begun it is no longer scheduled. The text combines the
 * sale name with the discount text and is converted for iOS.
 */
using System;
using System.Collections;
using UnityEngine;

public class NotificationThemedSaleStarted : Notification
{
	public override string Name
	{
		get { return "Sale Started"; }
	}

	public override DateTime FireTime
	{
		// No offset is applied; the start date itself is the fire time.
		get { return MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleStartDate; }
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
			var msg = $"{MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleDisplayName} sale has started! {MonoBehaviourSingleton<ShopSaleManager>.Instance.ShopSaleText} on all purchases!";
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
		// The stored start date is compared directly with local DateTime.Now.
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
		get { return "ThemedSaleStart"; }
	}
}
