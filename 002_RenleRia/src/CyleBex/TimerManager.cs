using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using RenleRia;
using UnityEngine;

namespace CyleBex
{
	/// <summary>
	/// Named timers that outlive the objects that start them: stopwatch timers (TimerStopwatch, counting down while
	/// the game runs) and date timers (running out at a date of GCDateTime's clock, whether the game runs or not).
	/// Both raise TimerStopwatch.on_timer_finished_event once with their id when they run out. save_data() writes
	/// them all to the save (one key of its own), init() at start reads them back. The manager ticks itself from
	/// UnityEventManager's frame event as soon as it has a timer.
	/// </summary>
	public static class TimerManager
	{
		private const string SAVE_KEY = "CyleBex.TimerManager.Timers";
		private const string TYPE_STOPWATCH = "stopwatch";
		private const string TYPE_DATE = "date";

		private static readonly Dictionary<string, TimerStopwatch> s_stopwatch_timers = new Dictionary<string, TimerStopwatch>();

		/// <summary>
		/// Date timers: id -> end date (UTC).
		/// </summary>
		private static readonly Dictionary<string, DateTime> s_date_timers = new Dictionary<string, DateTime>();

		/// <summary>
		/// Date timers that have run out and raised their event (or were cleared).
		/// </summary>
		private static readonly HashSet<string> s_finished_date_timers = new HashSet<string>();

		/// <summary>
		/// The frame event source the manager listens to (a new one after the old one was destroyed).
		/// </summary>
		private static UnityEventManager s_event_host = null;

		/// <summary>
		/// Reads the saved timers back (once, at start). A stopwatch timer that was added before this keeps its
		/// setup but takes the saved time left (unless it succeeds on application start: then it is finished); a
		/// date timer that was added before this keeps the date it was given. Date timers whose date passed while
		/// the game was closed raise their event on the next frame.
		/// </summary>
		public static void init()
		{
			ArrayList records = JSONUtility.decode_json(SaveSystem.get_string(SAVE_KEY, string.Empty)) as ArrayList;
			if (records != null)
			{
				foreach (object item in records)
				{
					Hashtable record = item as Hashtable;
					string id = record != null ? record["id"] as string : null;
					if (id == null)
					{
						continue;
					}

					if (record["type"] as string == TYPE_DATE)
					{
						restore_date_timer(id, record);
					}
					else if (record["type"] as string == TYPE_STOPWATCH)
					{
						restore_stopwatch_timer(id, record);
					}
				}
			}

			ensure_ticking();
		}

		/// <summary>
		/// Writes every timer (its setup, time left or end date, and which events it has raised) to the save, and
		/// the save to disk: the game calls this after its own disk write, so the timers would otherwise wait for
		/// the next one (and be lost at a quit).
		/// </summary>
		public static void save_data()
		{
			ArrayList records = new ArrayList();

			foreach (KeyValuePair<string, TimerStopwatch> pair in s_stopwatch_timers)
			{
				Hashtable record = pair.Value.to_save_data();
				record["id"] = pair.Key;
				record["type"] = TYPE_STOPWATCH;
				records.Add(record);
			}

			foreach (KeyValuePair<string, DateTime> pair in s_date_timers)
			{
				Hashtable record = new Hashtable();
				record["id"] = pair.Key;
				record["type"] = TYPE_DATE;
				record["end"] = pair.Value.ToString("o", CultureInfo.InvariantCulture);
				record["finished_raised"] = s_finished_date_timers.Contains(pair.Key);
				records.Add(record);
			}

			SaveSystem.set_string(SAVE_KEY, JSONUtility.encode_json(records));
			SaveSystem.save_game_state("CoinDozerSave", false);
		}

		/// <summary>
		/// Adds a stopwatch timer of this id that runs out after duration, with an alert when alert is left (none
		/// when zero), in game time or, with isRealtime, in real time. It starts running at once (or paused, with
		/// isPaused, until reset()), except with success_on_application_start: such a timer counts as finished when
		/// the application starts (now, and again after a restart) and only runs after a reset(). If the id has a
		/// timer already, that one is returned with the new setup and its time left unchanged.
		/// </summary>
		public static TimerStopwatch add_stopwatch_timer(string id, TimeSpan duration, TimeSpan alert = default(TimeSpan), bool isPaused = false, bool isRealtime = false, bool success_on_application_start = false)
		{
			TimerStopwatch timer;
			if (s_stopwatch_timers.TryGetValue(id, out timer))
			{
				timer.setup(duration, alert, isRealtime, success_on_application_start);
			}
			else
			{
				timer = new TimerStopwatch(id, duration, alert, isRealtime, success_on_application_start);
				if (success_on_application_start)
				{
					timer.finish_silently();
				}
				else
				{
					timer.start(isPaused);
				}
				s_stopwatch_timers[id] = timer;
			}

			ensure_ticking();
			return timer;
		}

		/// <summary>
		/// Adds (or moves) a date timer of this id that runs out at end, by GCDateTime's clock; isUtc tells that end
		/// is a UTC date (GCDateTime.UtcNow based), otherwise it is a local one (GCDateTime.Now based).
		/// </summary>
		public static void add_date_timer(string id, DateTime end, bool isUtc)
		{
			DateTime end_utc = isUtc ? DateTime.SpecifyKind(end, DateTimeKind.Utc) : end.ToUniversalTime();
			s_date_timers[id] = end_utc;
			s_finished_date_timers.Remove(id);
			ensure_ticking();
		}

		/// <summary>
		/// The time the timer of this id has left; zero when it has run out or there is no such timer.
		/// </summary>
		public static TimeSpan get_time_remaining(string id)
		{
			TimerStopwatch timer;
			if (s_stopwatch_timers.TryGetValue(id, out timer))
			{
				return timer.TimeRemaining;
			}

			DateTime end;
			if (s_date_timers.TryGetValue(id, out end))
			{
				TimeSpan remaining = end - GCDateTime.UtcNow;
				return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
			}

			return TimeSpan.Zero;
		}

		/// <summary>
		/// Removes the timer of this id (stopwatch or date), without raising its events; it is no longer saved.
		/// </summary>
		public static void cancel_timer(string id)
		{
			s_stopwatch_timers.Remove(id);
			s_date_timers.Remove(id);
			s_finished_date_timers.Remove(id);
		}

		/// <summary>
		/// Brings the timer of this id to zero without raising its events; it stays, so its holder can reset() it.
		/// </summary>
		public static void clear_timer(string id)
		{
			TimerStopwatch timer;
			if (s_stopwatch_timers.TryGetValue(id, out timer))
			{
				timer.finish_silently();
			}

			if (s_date_timers.ContainsKey(id))
			{
				s_date_timers[id] = GCDateTime.UtcNow;
				s_finished_date_timers.Add(id);
			}
		}

		/// <summary>
		/// Puts a stopwatch timer (back) under its id, unless the id has another timer by now.
		/// </summary>
		internal static void register(TimerStopwatch timer)
		{
			if (!s_stopwatch_timers.ContainsKey(timer.Id))
			{
				s_stopwatch_timers[timer.Id] = timer;
			}
			ensure_ticking();
		}

		/// <summary>
		/// Restores a saved stopwatch timer: the saved time left goes to a timer of the id added before init, or a
		/// new timer is made from the record.
		/// </summary>
		private static void restore_stopwatch_timer(string id, Hashtable record)
		{
			TimerStopwatch timer;
			if (!s_stopwatch_timers.TryGetValue(id, out timer))
			{
				timer = new TimerStopwatch(id,
					TimeSpan.FromSeconds(TimerStopwatch.read_double(record, "duration", 0.0)),
					TimeSpan.FromSeconds(TimerStopwatch.read_double(record, "alert", 0.0)),
					TimerStopwatch.read_bool(record, "realtime", false),
					TimerStopwatch.read_bool(record, "success_on_application_start", false));
				s_stopwatch_timers[id] = timer;
			}

			timer.restore(record);
		}

		/// <summary>
		/// Restores a saved date timer, unless the id was given a date already.
		/// </summary>
		private static void restore_date_timer(string id, Hashtable record)
		{
			DateTime end;
			string end_text = record["end"] as string;
			if (s_date_timers.ContainsKey(id) || end_text == null ||
				!DateTime.TryParse(end_text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out end))
			{
				return;
			}

			s_date_timers[id] = end.ToUniversalTime();
			if (TimerStopwatch.read_bool(record, "finished_raised", false))
			{
				s_finished_date_timers.Add(id);
			}
		}

		/// <summary>
		/// Listens to the frame event of the current UnityEventManager (again, if the one listened to is gone).
		/// </summary>
		private static void ensure_ticking()
		{
			if (s_event_host != null)
			{
				return;
			}

			s_event_host = UnityEventManager.Instance;
			s_event_host.on_unity_update_event += on_unity_update_listener;
		}

		/// <summary>
		/// Counts the stopwatch timers down by the frame's time and runs out the date timers whose date has come.
		/// Works on copies, since listeners may add or cancel timers.
		/// </summary>
		private static void on_unity_update_listener(float delta_time)
		{
			float unscaled_delta_time = Time.unscaledDeltaTime;
			foreach (TimerStopwatch timer in new List<TimerStopwatch>(s_stopwatch_timers.Values))
			{
				timer.tick(delta_time, unscaled_delta_time);
			}

			if (s_date_timers.Count == 0)
			{
				return;
			}

			DateTime now = GCDateTime.UtcNow;
			foreach (KeyValuePair<string, DateTime> pair in new List<KeyValuePair<string, DateTime>>(s_date_timers))
			{
				DateTime end;
				if (pair.Value > now || s_finished_date_timers.Contains(pair.Key) ||
					!s_date_timers.TryGetValue(pair.Key, out end) || end != pair.Value)
				{
					continue;
				}

				s_finished_date_timers.Add(pair.Key);
				TimerStopwatch.raise_finished(pair.Key);
			}
		}
	}
}
