/*
 * Prompts players to claim seasonal rewards after an event ends. It fires a fixed number of
 * seconds after the fire time is read. It can be scheduled only during the claim phase, when the
 * current content has a claimable reward and enough time remains before ClaimEndDate.
 */
using System;
using System.Collections;
using UnityEngine;

public class NotificationSeasonalContentClaimsPending : Notification
{
	[SerializeField]
	private int m_minimum_seconds_before_claim_end = 300;

	[SerializeField]
	private int m_seconds_to_fire = 30;

	public override string Name => "Seasonal Event Claim Reminder";

	/// <summary>
	/// Relative to the moment the property is read, so each read gives a later time.
	/// </summary>
	public override DateTime FireTime => DateTime.Now.AddSeconds(m_seconds_to_fire);

	public override string AlertTypeId => Name;

	public override string AlertActionText => "Play!";

	public override string AlertBodyText
	{
		get
		{
			// Uses generic wording when no seasonal content is loaded; otherwise the text names
			// its HolidayName.
			string text = (SeasonalContentManager.Instance.CurrentSeasonalContent == null) ? "Event is Over! Claim Prizes Now!" : string.Format("{0} is Over! Claim Prizes Now!", SeasonalContentManager.Instance.CurrentSeasonalContent.HolidayName);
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
	/// With the defaults of 30 and 300, the claim window must end more than 330 seconds from now.
	/// With 5 minutes left, the notification is skipped.
	/// </summary>
	public override bool Schedulable => SeasonalContentManager.Instance.CurrentPhase == EventContentManager.EventContentPhase.Claim && SeasonalContentManager.Instance.CurrentSeasonalContent != null && SeasonalContentManager.Instance.CurrentSeasonalContent.HasClaimableReward && FireTime.AddSeconds(m_minimum_seconds_before_claim_end) < SeasonalContentManager.Instance.ClaimEndDate;

	public override string ChannelId => "Special Event Notifications";

	public override string ChannelTitle => "Special Event Notifications";

	public override string MetricId => "SeasonalContentClaimReminder";
}
