/*
 * Announces the start of a seasonal event at SeasonalContentManager's StartDate, using fixed text
 * that is converted on iOS. It is scheduled only once the player's current level reaches the A/B
 * unlock level and the start date is still ahead.
 */
using System;
using System.Collections;

public class NotificationSeasonalContentBeginning : Notification
{
	public override string Name => "Seasonal Event Starting";

	public override DateTime FireTime => SeasonalContentManager.Instance.StartDate;

	public override string AlertTypeId => Name;

	public override string AlertActionText => "Play!";

	public override string AlertBodyText
	{
		get
		{
			string text = "New Seasonal Event Begun! Get Limited Time Prizes Now!";
			if (Platforms.IsiOS)
			{
				return convert_string_for_ios(text);
			}
			return text;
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
			// The level check comes first. For example, unlock level 10 and current level 9 give
			// false whatever the date.
			if (MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= ABVariables.SEASONAL_CONTENT_UNLOCK_LEVEL.Value)
			{
				return FireTime > DateTime.Now;
			}
			return false;
		}
	}

	public override string ChannelId => "Special Event Notifications";

	public override string ChannelTitle => "Special Event Notifications";

	public override string MetricId => "SeasonalEventBeginning";
}
