/*
 * Describes the local notification announcing that a new daily quest is active, timed for the
 * daily quest manager's expiry date. It can be scheduled only when the current quests are
 * completed and their rewards claimed. Its type id reuses Name, the ticker reuses the body text,
 * and the icon is picked by platform flag with a default fallback.
 */
using System.Collections;
using System;
using UnityEngine;

public class NotificationDailyQuestAvailable : Notification
{
	public override String Name => "Daily Quests";


	public override DateTime FireTime => MonoBehaviourSingleton<DailyQuestManager>.Instance.ExpiryDate;

	public override String AlertTypeId => Name;

	public override String AlertActionText => "Play!";

	public override String AlertBodyText => "Today's quest is active now!";

	public override String AlertTitleText => MonoBehaviourSingleton<Main>.Instance.AppName;

	public override String TickerText => AlertBodyText;

	public override String IconName => Platforms.IsHaunted ? "cdh_status_bar_icon": Platforms.IsJackpot ? "cdc_status_bar_icon": "default_notification_icon";

	public override Hashtable CustomData => null;

	public override bool Schedulable => MonoBehaviourSingleton<DailyQuestManager>.Instance.AreQuestsCompleted && MonoBehaviourSingleton<DailyQuestManager>.Instance.AreRewardsClaimed;

	public override string ChannelId => "Game Notifications";
	public override string ChannelTitle => "Game Notifications";

	public override string MetricId => "DailyQuests";
}
