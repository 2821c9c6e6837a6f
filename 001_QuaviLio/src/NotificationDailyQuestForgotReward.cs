/*
 * Describes a reminder notification sent when daily quests are completed but their rewards are
 * still unclaimed. FireTime is computed on each read as 30 seconds after that moment, so it
 * depends on when the scheduler asks. It shares its Name, channels and metric id with the
 * daily-quest-available notification, and picks its icon the same way.
 */
using System.Collections;
using System;
using UnityEngine;

public class NotificationDailyQuestForgotReward : Notification
{
	public override String Name => "Daily Quests";

	public override DateTime FireTime => DateTime.Now.AddSeconds(30);

	public override String AlertTypeId => Name;

	public override String AlertActionText => "Claim Reward!";

	public override String AlertBodyText => "Oops! You forgot to claim your Daily Reward";

	public override String AlertTitleText => MonoBehaviourSingleton<Main>.Instance.AppName;

	public override String TickerText => AlertBodyText;

	public override String IconName => Platforms.IsHaunted ? "cdh_status_bar_icon" : Platforms.IsJackpot ? "cdc_status_bar_icon" : "default_notification_icon";

	public override Hashtable CustomData => null;

	public override bool Schedulable => MonoBehaviourSingleton<DailyQuestManager>.Instance.AreQuestsCompleted && MonoBehaviourSingleton<DailyQuestManager>.Instance.AreRewardsClaimed == false;

	public override string ChannelId => "Game Notifications";
	public override string ChannelTitle => "Game Notifications";

	public override string MetricId => "DailyQuests";
}
