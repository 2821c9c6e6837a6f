/*
 * Tells the player a seasonal prize can drop again, firing at SeasonalContentManager's
 * NextSpawnResetDate. The body is the current content's PrizeSpawnText, or a generic line when no
 * content is loaded, and is converted on iOS.
 */
using System;
using System.Collections;

public class NotificationSeasonalContentPrizeReady : Notification
{
	private const string SEASONAL_CONTENT_PRIZE_SYSTEM_ID = "SeasonalPrize";

	public override string Name => "Seasonal Prize Ready";

	/// <summary>
	/// Schedulable compares this same date against EndDate, so a reset at or after the event's end
	/// is never scheduled.
	/// </summary>
	public override DateTime FireTime => SeasonalContentManager.Instance.NextSpawnResetDate;

	public override string AlertTypeId => Name;

	public override string AlertActionText => "Play!";

	public override string AlertBodyText
	{
		get
		{
			// PrizeSpawnText is used as given; no format arguments are applied to it.
			string text = (SeasonalContentManager.Instance.CurrentSeasonalContent == null) ? "Seasonal Prize ready to drop!" : SeasonalContentManager.Instance.CurrentSeasonalContent.PrizeSpawnText;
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

	/// <summary>
	/// Only during the active phase, and only if the reset falls before the event end and is still
	/// in the future.
	/// </summary>
	public override bool Schedulable => SeasonalContentManager.Instance.CurrentPhase == EventContentManager.EventContentPhase.Active && SeasonalContentManager.Instance.NextSpawnResetDate < SeasonalContentManager.Instance.EndDate && FireTime > DateTime.Now;

	public override string ChannelId => "Special Event Notifications";

	public override string ChannelTitle => "Special Event Notifications";

	public override string MetricId => "SeasonalPrizeSpawnReady";
}
