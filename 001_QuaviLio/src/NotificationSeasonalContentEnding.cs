/*
 * Warns that the active seasonal event is ending, firing an A/B-configured number of hours before
 * EndDate with fixed text. It is scheduled only during the active phase and while that fire time
 * is still ahead.
 */
using System;
using System.Collections;

public class NotificationSeasonalContentEnding : Notification
{
	public override string Name => "Seasonal Event Ending";

	/// <summary>
	/// Example: EndDate at 20:00 with a value of 6 gives 14:00. After 14:00, Schedulable is false
	/// even though the event is still active.
	/// </summary>
	public override DateTime FireTime => SeasonalContentManager.Instance.EndDate.Subtract(TimeSpan.FromHours(ABVariables.NOTIFICATION_SEASONAL_CONTENT_BEFORE_EXPIRATION_HOURS.Value));

	public override string AlertTypeId => Name;

	public override string AlertActionText => "Play!";

	public override string AlertBodyText
	{
		get
		{
			string text = "Event Almost Over! Get Limited Time Prizes before they're gone!";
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

	public override bool Schedulable => SeasonalContentManager.Instance.CurrentPhase == EventContentManager.EventContentPhase.Active && FireTime > DateTime.Now;

	public override string ChannelId => "Special Event Notifications";

	public override string ChannelTitle => "Special Event Notifications";

	public override string MetricId => "SeasonalContentEnding";
}
