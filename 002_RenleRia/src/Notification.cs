/*
 * Abstract Unity component describing a notification: subclasses supply its texts, fire time,
 * icon, channel and custom data. The base press handling raises one static event carrying the
 * metric id, so subscribers hear presses from every subclass.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class Notification : MonoBehaviour
{
	#region abstract methods

	public abstract string Name
	{
		get;
	}

	public abstract string AlertTypeId
	{
		get;
	}

	public abstract DateTime FireTime
	{
		get;
	}

	public abstract string AlertActionText
	{
		get;
	}

	public abstract string AlertBodyText
	{
		get;
	}

	public abstract string AlertTitleText
	{
		get;
	}

	public abstract string TickerText
	{
		get;
	}

	public abstract string IconName
	{
		get;
	}

	public abstract bool Schedulable
	{
		get;
	}

	public abstract Hashtable CustomData
	{
		get;
	}

	public abstract string MetricId
	{
		get;
	}

	public abstract string ChannelId
	{
		get;
	}

	public abstract string ChannelTitle
	{
		get;
	}

	#endregion

	#region events
	public static event Action<string> on_notification_pressed_event;
	#endregion

	#region protected utility methods
	protected static string convert_string_for_ios(string str)
	{
		// Doubles each percent sign, so "Save 50%" becomes "Save 50%%".
		return str.Replace("%", "%%");
	}
	#endregion

	public virtual void process_notification(Hashtable custom_data)
	{
		// The event is null when nothing subscribes, so the call is skipped; custom_data goes
		// unused here.
		if (on_notification_pressed_event != null)
			on_notification_pressed_event(this.MetricId);
	}
}
