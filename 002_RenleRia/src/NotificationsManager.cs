using System;
using System.Collections;
using System.Collections.Generic;
using LocalNotifications;
using UnityEngine;

/// <summary>
/// Local notifications. When the app goes to the background or quits, every Notification in the scene that is
/// schedulable and fires in the future is handed to the device's scheduler (with the values it has at that moment);
/// when the app comes back, they are all cancelled, so the player is only reminded while away. The player's opt-out
/// (NotificationsEnabled) is saved; while it is off nothing is scheduled.
/// </summary>
public class NotificationsManager : Singleton<NotificationsManager>
{
	/// <summary>
	/// Where the player's setting is saved.
	/// </summary>
	private const string NOTIFICATIONS_ENABLED_SAVE_KEY = "NotificationsManager::NotificationsEnabled";

	/// <summary>
	/// Name of the event tracked when the player opens a notification.
	/// </summary>
	private const string NOTIFICATION_OPENED_EVENT_NAME = "NotificationOpened";

	private bool m_notifications_enabled;

	/// <summary>
	/// Reads the player's setting (from the old app's setting when this one was never saved; on by default) and
	/// hooks scheduling and cancelling onto the app going to and coming back from the background.
	/// </summary>
	public NotificationsManager()
	{
		bool legacy_enabled = SaveSystemHelper.load_bool(GameSaveKeys.get_save_key(GameSaveKeys.Ids.LegacyNotificationsEnabled), true);
		m_notifications_enabled = SaveSystemHelper.load_bool(NOTIFICATIONS_ENABLED_SAVE_KEY, legacy_enabled);

		SessionManager.OnApplicationPauseEvent += on_application_pause_listener;
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
		SessionManager.OnApplicationQuitEvent += schedule_notifications;
		Notification.on_notification_pressed_event += on_notification_pressed_listener;
	}

	/// <summary>
	/// Whether the player lets the game schedule notifications; saved on change. Turning it off cancels what is
	/// scheduled.
	/// </summary>
	public bool NotificationsEnabled
	{
		get { return m_notifications_enabled; }
		set
		{
			m_notifications_enabled = value;
			SaveSystemHelper.save_bool(NOTIFICATIONS_ENABLED_SAVE_KEY, value);
			if (!value)
			{
				cancel_all_notifications();
			}
		}
	}

	/// <summary>
	/// Schedules every notification of the scene that is schedulable and fires after now (replacing what was
	/// scheduled before). Nothing is scheduled while the player has notifications turned off.
	/// </summary>
	public void schedule_notifications()
	{
		cancel_all_notifications();
		if (!m_notifications_enabled)
		{
			return;
		}

		DateTime now = GCDateTime.Now;
		foreach (Notification notification in UnityEngine.Object.FindObjectsOfType<Notification>())
		{
			if (!notification.Schedulable)
			{
				continue;
			}
			// Fire time and texts are computed on every read: the device keeps the values of this moment.
			DateTime fire_time = notification.FireTime;
			if (fire_time <= now)
			{
				continue;
			}
			LocalNotificationCenter.Schedule(new LocalNotification
			{
				Id = notification.Name,
				Title = notification.AlertTitleText,
				Body = notification.AlertBodyText,
				ActionText = notification.AlertActionText,
				TickerText = notification.TickerText,
				IconName = notification.IconName,
				ChannelId = notification.ChannelId,
				ChannelTitle = notification.ChannelTitle,
				FireTime = fire_time,
				Data = notification.CustomData,
			});
			DebugManager.log(LogLevel.LogDebug, "NotificationsManager: scheduled " + notification.Name + " for " + fire_time.ToString("o"));
		}
	}

	/// <summary>
	/// Cancels every scheduled notification.
	/// </summary>
	public void cancel_all_notifications()
	{
		LocalNotificationCenter.CancelAll();
	}

	/// <summary>
	/// The device's report that the player opened the app from a notification: the scene's notification of that
	/// name processes its custom data (which may grant its reward). Unknown names are ignored.
	/// </summary>
	public void on_notification_opened(string notification_name, Hashtable custom_data)
	{
		foreach (Notification notification in UnityEngine.Object.FindObjectsOfType<Notification>())
		{
			if (notification.Name == notification_name)
			{
				notification.process_notification(custom_data);
				return;
			}
		}
		DebugManager.log(LogLevel.LogWarning, "NotificationsManager: no notification named " + notification_name);
	}

	private void on_application_pause_listener(bool start_new_session_on_resume)
	{
		schedule_notifications();
	}

	private void on_application_resume_listener(bool is_new_session)
	{
		cancel_all_notifications();
	}

	private void on_notification_pressed_listener(string metric_id)
	{
		Metrics.track_event(new MetricEventData(NOTIFICATION_OPENED_EVENT_NAME, metric_id, null));
	}
}
