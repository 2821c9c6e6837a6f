using System;
using System.Collections;

/// <summary>
/// A local notification as it was handed to the device: the values of its Notification at the moment of
/// scheduling (fire time and texts are computed on every read, so they are fixed here).
/// </summary>
public class ScheduledNotification
{
	/// <summary>
	/// Takes the notification's present values.
	/// </summary>
	public ScheduledNotification(Notification notification)
	{
		Name = notification.Name;
		AlertTypeId = notification.AlertTypeId;
		FireTime = notification.FireTime;
		AlertTitleText = notification.AlertTitleText;
		AlertBodyText = notification.AlertBodyText;
		AlertActionText = notification.AlertActionText;
		TickerText = notification.TickerText;
		IconName = notification.IconName;
		ChannelId = notification.ChannelId;
		ChannelTitle = notification.ChannelTitle;
		CustomData = notification.CustomData;
		MetricId = notification.MetricId;
	}

	/// <summary>
	/// The notification's name, by which it is found again when the player opens it.
	/// </summary>
	public string Name { get; private set; }

	/// <summary>
	/// The kind of alert (its id on the device).
	/// </summary>
	public string AlertTypeId { get; private set; }

	/// <summary>
	/// When the device shows it.
	/// </summary>
	public DateTime FireTime { get; private set; }

	/// <summary>
	/// The alert's title.
	/// </summary>
	public string AlertTitleText { get; private set; }

	/// <summary>
	/// The alert's body.
	/// </summary>
	public string AlertBodyText { get; private set; }

	/// <summary>
	/// The text of the alert's button.
	/// </summary>
	public string AlertActionText { get; private set; }

	/// <summary>
	/// The status bar text.
	/// </summary>
	public string TickerText { get; private set; }

	/// <summary>
	/// The status bar icon.
	/// </summary>
	public string IconName { get; private set; }

	/// <summary>
	/// The Android channel it is shown in.
	/// </summary>
	public string ChannelId { get; private set; }

	/// <summary>
	/// The title of the Android channel.
	/// </summary>
	public string ChannelTitle { get; private set; }

	/// <summary>
	/// The data handed back to the notification's process_notification when the player opens it.
	/// </summary>
	public Hashtable CustomData { get; private set; }

	/// <summary>
	/// The id under which opening it is tracked.
	/// </summary>
	public string MetricId { get; private set; }
}
