using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace CyleBex
{
	/// <summary>
	/// A named countdown of TimerManager that runs while the game runs: in game time (scaled, so it stands while the
	/// game is paused with timeScale 0) or in real time. It raises on_timer_alert_reached_event once when the time
	/// left comes down to its alert time (if it has one) and on_timer_finished_event once when it reaches zero;
	/// reset() starts it again from its full duration.
	/// </summary>
	public class TimerStopwatch
	{
		/// <summary>
		/// Raised with the timer's id when a timer (stopwatch or date timer of TimerManager) runs out.
		/// </summary>
		public static event Action<string> on_timer_finished_event;

		/// <summary>
		/// Raised with the timer's id when a stopwatch timer's time left comes down to its alert time.
		/// </summary>
		public static event Action<string> on_timer_alert_reached_event;

		private readonly string m_id;
		private TimeSpan m_duration;
		private TimeSpan m_alert;
		private bool m_is_realtime;
		private bool m_success_on_application_start;
		private bool m_is_paused;
		private double m_seconds_remaining;
		private bool m_alert_raised;
		private bool m_finished_raised;

		/// <summary>
		/// A timer of this id and setup that has not started yet (no time left); TimerManager starts it.
		/// </summary>
		internal TimerStopwatch(string id, TimeSpan duration, TimeSpan alert, bool is_realtime, bool success_on_application_start)
		{
			m_id = id;
			m_finished_raised = true;
			m_alert_raised = true;
			setup(duration, alert, is_realtime, success_on_application_start);
		}

		/// <summary>
		/// The time left, never below zero.
		/// </summary>
		public TimeSpan TimeRemaining
		{
			get { return TimeSpan.FromSeconds(Math.Max(0.0, m_seconds_remaining)); }
		}

		/// <summary>
		/// The timer's id in TimerManager.
		/// </summary>
		internal string Id
		{
			get { return m_id; }
		}

		/// <summary>
		/// Starts the countdown again from the full duration (unpaused); its alert and finish will be raised again.
		/// A timer that was cancelled is put back into TimerManager.
		/// </summary>
		public void reset()
		{
			start(false);
			TimerManager.register(this);
		}

		/// <summary>
		/// Changes the timer's setup, keeping its time left.
		/// </summary>
		internal void setup(TimeSpan duration, TimeSpan alert, bool is_realtime, bool success_on_application_start)
		{
			m_duration = duration < TimeSpan.Zero ? TimeSpan.Zero : duration;
			m_alert = alert < TimeSpan.Zero ? TimeSpan.Zero : alert;
			m_is_realtime = is_realtime;
			m_success_on_application_start = success_on_application_start;
		}

		/// <summary>
		/// Sets the full duration as the time left, paused or running.
		/// </summary>
		internal void start(bool is_paused)
		{
			m_seconds_remaining = m_duration.TotalSeconds;
			m_is_paused = is_paused;
			m_alert_raised = false;
			m_finished_raised = false;
		}

		/// <summary>
		/// Brings the timer to zero as finished without raising its events.
		/// </summary>
		internal void finish_silently()
		{
			m_seconds_remaining = 0.0;
			m_alert_raised = true;
			m_finished_raised = true;
		}

		/// <summary>
		/// Counts one frame down (game or real time, as the timer runs) and raises the alert and finish the first
		/// time they are reached; the alert comes first when one frame reaches both.
		/// </summary>
		internal void tick(float scaled_delta_time, float unscaled_delta_time)
		{
			if (m_is_paused || m_finished_raised)
			{
				return;
			}

			m_seconds_remaining -= m_is_realtime ? unscaled_delta_time : scaled_delta_time;

			if (!m_alert_raised && m_alert > TimeSpan.Zero && m_seconds_remaining <= m_alert.TotalSeconds)
			{
				m_alert_raised = true;
				raise(on_timer_alert_reached_event, m_id);
			}

			if (m_seconds_remaining <= 0.0)
			{
				m_seconds_remaining = 0.0;
				m_alert_raised = true;
				m_finished_raised = true;
				raise(on_timer_finished_event, m_id);
			}
		}

		/// <summary>
		/// The timer as a save record (see TimerManager.save_data).
		/// </summary>
		internal Hashtable to_save_data()
		{
			Hashtable data = new Hashtable();
			data["duration"] = m_duration.TotalSeconds;
			data["alert"] = m_alert.TotalSeconds;
			data["realtime"] = m_is_realtime;
			data["success_on_application_start"] = m_success_on_application_start;
			data["remaining"] = m_seconds_remaining;
			data["paused"] = m_is_paused;
			data["alert_raised"] = m_alert_raised;
			data["finished_raised"] = m_finished_raised;
			return data;
		}

		/// <summary>
		/// Takes back the time left and state of a save record; a timer that succeeds on application start is
		/// finished instead.
		/// </summary>
		internal void restore(Hashtable data)
		{
			if (m_success_on_application_start)
			{
				finish_silently();
				return;
			}

			// Never more than the (possibly changed) duration.
			m_seconds_remaining = Math.Min(Math.Max(0.0, read_double(data, "remaining", 0.0)), m_duration.TotalSeconds);
			m_is_paused = read_bool(data, "paused", false);
			m_alert_raised = read_bool(data, "alert_raised", false);
			m_finished_raised = read_bool(data, "finished_raised", m_seconds_remaining <= 0.0);
		}

		/// <summary>
		/// Raises on_timer_finished_event for the id (TimerManager's date timers use it too).
		/// </summary>
		internal static void raise_finished(string id)
		{
			raise(on_timer_finished_event, id);
		}

		/// <summary>
		/// A number of a save record, or the fallback when it is missing or no number.
		/// </summary>
		internal static double read_double(Hashtable data, string key, double fallback)
		{
			object value = data[key];
			if (value is int || value is long || value is double)
			{
				return Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			return fallback;
		}

		/// <summary>
		/// A flag of a save record, or the fallback when it is missing.
		/// </summary>
		internal static bool read_bool(Hashtable data, string key, bool fallback)
		{
			object value = data[key];
			return value is bool ? (bool)value : fallback;
		}

		/// <summary>
		/// Calls the listeners of a timer event, logging (not passing on) an exception of theirs.
		/// </summary>
		private static void raise(Action<string> listeners, string id)
		{
			if (listeners == null)
			{
				return;
			}

			try
			{
				listeners(id);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
