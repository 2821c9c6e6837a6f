using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Metrics as the game feeds it (CoinDozerMetricsHandler, Loading's reused event data), local notifications
/// scheduled and cancelled around the background, and the prediction report failing without its server.
/// </summary>
public class MetricsAndNotificationTests : EngineTestBase
{
	/// <summary>
	/// A notification like the game's reminders: fires in an hour, schedulable as set.
	/// </summary>
	private class ReminderNotification : Notification
	{
		public bool m_schedulable = true;
		public override string Name => m_schedulable ? "Reminder" : "Held back";
		public override string AlertTypeId => Name;
		public override DateTime FireTime => GCDateTime.Now.AddHours(1);
		public override string AlertActionText => "Play!";
		public override string AlertBodyText => "Your coins are waiting";
		public override string AlertTitleText => "Coin Pusher";
		public override string TickerText => AlertBodyText;
		public override string IconName => "default_notification_icon";
		public override bool Schedulable => m_schedulable;
		public override Hashtable CustomData => new Hashtable { { "FireTime", FireTime.ToString("o") } };
		public override string MetricId => "Reminder";
		public override string ChannelId => "Reminders";
		public override string ChannelTitle => "Reminders";
	}

	public override void Dispose()
	{
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		SessionManager.start_new_session_on_resume = true;
		base.Dispose();
	}

	[Fact]
	public void a_remove_ads_press_reaches_metrics_with_its_source_and_the_progression_snapshot()
	{
		Metrics.initialize("player-1", true);
		new GameObject("Metrics").AddComponent<CoinDozerMetricsHandler>().init();

		// What RemoveAdsBanner does when the player taps it.
		CoinDozerMetricsHandler.track_remove_ads_event("Pressed", "RemoveAdsBanner");

		MetricEventData tracked = Metrics.Instance.RecordedEvents.Last();
		Assert.Equal("RemoveAds", tracked.EventName);
		Assert.Equal("Pressed", tracked.Subtype1);
		Assert.Equal("RemoveAdsBanner", tracked.Data["Source"]);
		Assert.Contains("\"SessionsPlayed\"", tracked.Data["ProgressionSnapshot"]);
		Assert.Contains("\"SessionsPlayed\"", Metrics.Instance.GlobalEventDataJsonString);
	}

	[Fact]
	public void each_tracked_event_keeps_its_own_data_when_the_caller_reuses_the_dictionary()
	{
		Metrics.initialize("player-1", true);

		// Loading sends its three boot events from one dictionary, changing "Type" in between.
		Dictionary<string, string> event_parameters = new Dictionary<string, string> { { "Source", "LeanPlum" } };
		event_parameters["Type"] = "VariableDownloadComplete";
		Metrics.track_event(new MetricEventData("Plugins", "Performance", event_parameters));
		event_parameters["Type"] = "FullBootupComplete";
		Metrics.track_event(new MetricEventData("Plugins", "Performance", event_parameters));

		IList<MetricEventData> events = Metrics.Instance.RecordedEvents;
		Assert.Equal("VariableDownloadComplete", events[events.Count - 2].Data["Type"]);
		Assert.Equal("FullBootupComplete", events[events.Count - 1].Data["Type"]);
	}

	[Fact]
	public void going_to_the_background_schedules_the_schedulable_notifications_and_coming_back_cancels_them()
	{
		new GameObject("SessionManager").AddComponent<SessionManager>();
		GameObject notifications = new GameObject("Notifications");
		notifications.AddComponent<ReminderNotification>();
		notifications.AddComponent<ReminderNotification>().m_schedulable = false;
		NotificationsManager manager = NotificationsManager.Instance;
		manager.NotificationsEnabled = true;

		Engine.Pause(true);
		Assert.Equal(new[] { "Reminder" }, manager.ScheduledNotifications.Select(n => n.Name));
		Assert.Equal("Reminders", manager.ScheduledNotifications[0].ChannelId);

		Engine.Pause(false);
		Assert.Empty(manager.ScheduledNotifications);

		// With the player's opt-out nothing is scheduled.
		manager.NotificationsEnabled = false;
		Engine.Pause(true);
		Assert.Empty(manager.ScheduledNotifications);
		Engine.Pause(false);
	}

	[Fact]
	public void a_model_report_while_offline_fails_and_keeps_no_result()
	{
		List<RealTimePredictionApiRelay.ErrorCode> failures = new List<RealTimePredictionApiRelay.ErrorCode>();
		Action<string, RealTimePredictionApiRelay.ErrorCode> listener = (model_id, error) => failures.Add(error);
		RealTimePredictionManager.on_model_result_failed_event += listener;
		try
		{
			Singleton<RealTimePredictionManager>.Instance.initialize();
			Application.internetReachability = NetworkReachability.NotReachable;

			// What ChurnModel does once it is enabled.
			Singleton<RealTimePredictionManager>.Instance.start_model_tracking("Churn");
		}
		finally
		{
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			RealTimePredictionManager.on_model_result_failed_event -= listener;
		}

		Assert.Equal(new[] { RealTimePredictionApiRelay.ErrorCode.NO_CONNECTION }, failures);
		Assert.Empty(Singleton<RealTimePredictionManager>.Instance.get_model_results("Churn"));
	}
}
