/*
 * The timer tests register ids carrying a per-test prefix with the static TimerManager. They
 * advance the engine clock frame by frame at a fixed step of 1/60 s and count the finish and alert
 * events that TimerStopwatch raises for those ids. Calling save_data, cancel_timer and init in
 * that order models a restart, showing which timers come back from the save with their time and
 * which start out finished again. The coroutine test checks that CoroutineManager keys coroutines
 * by owner together with name. The JSON tests encode and decode nested Hashtable and ArrayList
 * values, pretty-print them, read MiniJson lists and tables, and expect null for broken input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using CyleBex;
using RenleRia;
using UnityEngine;
using Xunit;

/// <summary>
/// CyleBex.TimerManager's stopwatch and date timers (run by the frame loop, saved and read back), the coroutines of
/// CoroutineManager, and the JSON helpers with the shapes the RenleRia layer sends.
/// </summary>
public class TimerAndJsonTests : EngineTestBase
{
	/// <summary>
	/// Timer ids are static state, so every test uses ids of its own.
	/// </summary>
	private readonly string m_prefix = "Test." + Guid.NewGuid().ToString("N") + ".";

	/// <summary>
	/// Ids of this test's timers that finished or reached their alert, one entry per event, so that
	/// repeats can be counted.
	/// </summary>
	private readonly List<string> m_finished = new List<string>();
	private readonly List<string> m_alerts = new List<string>();

	public TimerAndJsonTests()
	{
		// A fixed step of 1/60 s turns frame counts into seconds: 60 frames are one second and 88
		// frames about 1.47 s.
		Engine.FrameStep = 1f / 60f;
		TimerStopwatch.on_timer_finished_event += on_finished;
		TimerStopwatch.on_timer_alert_reached_event += on_alert;
	}

	public override void Dispose()
	{
		TimerStopwatch.on_timer_finished_event -= on_finished;
		TimerStopwatch.on_timer_alert_reached_event -= on_alert;
		base.Dispose();
	}

	/// <summary>
	/// Events from other tests' timers are dropped by the prefix check, since the events are static
	/// and shared.
	/// </summary>
	private void on_finished(string id) { if (id.StartsWith(m_prefix)) m_finished.Add(id); }
	private void on_alert(string id) { if (id.StartsWith(m_prefix)) m_alerts.Add(id); }

	/// <summary>
	/// Counts the entries equal to the id, so a second event for the same timer would show as 2.
	/// </summary>
	private int count(List<string> events, string id) { return events.FindAll(e => e == id).Count; }

	[Fact]
	public void stopwatch_timer_raises_alert_and_finish_once_at_their_time()
	{
		string id = m_prefix + "Dismiss";
		// A 2 s timer whose alert point is 0.5 s before the end, so the alert is expected once 1.5
		// s have passed.
		TimerManager.add_stopwatch_timer(id, TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(0.5), false, true, false);

		run_frames(88);     // 1.47 s
		Assert.Empty(m_alerts);
		run_frames(4);      // 1.53 s: 0.47 s left
		Assert.Equal(1, count(m_alerts, id));
		Assert.Empty(m_finished);

		run_frames(25);     // 1.95 s
		Assert.Empty(m_finished);
		// At 117 frames, about 1.95 s, some 0.05 s remain, inside the 0.01–0.1 range.
		Assert.InRange(TimerManager.get_time_remaining(id).TotalSeconds, 0.01, 0.1);
		run_frames(4);      // 2.02 s
		Assert.Equal(1, count(m_finished, id));

		// Two more seconds of frames must raise neither event again, and the remaining time stays
		// at zero rather than going negative.
		run_frames(120);
		Assert.Equal(1, count(m_finished, id));
		Assert.Equal(1, count(m_alerts, id));
		Assert.Equal(TimeSpan.Zero, TimerManager.get_time_remaining(id));
	}

	[Fact]
	public void game_time_timer_stands_while_time_scale_is_zero_and_real_time_timer_runs()
	{
		string game_time = m_prefix + "GameTime";
		string real_time = m_prefix + "RealTime";
		TimerStopwatch game_timer = TimerManager.add_stopwatch_timer(game_time, TimeSpan.FromSeconds(1), isPaused: false, success_on_application_start: false);
		TimerManager.add_stopwatch_timer(real_time, TimeSpan.FromSeconds(1), default(TimeSpan), false, true, false);

		// With the time scale at zero, 90 frames (1.5 s) finish only the real-time timer, and the
		// game-time timer still shows its full second.
		Time.timeScale = 0f;
		run_frames(90);

		Assert.Equal(new List<string> { real_time }, m_finished);
		Assert.Equal(1.0, game_timer.TimeRemaining.TotalSeconds, 3);
	}

	[Fact]
	public void success_on_application_start_timer_is_finished_until_reset_and_again_after_a_restart()
	{
		string id = m_prefix + "Cooldown";
		// With success_on_application_start set, the timer begins with nothing remaining, as if
		// its wait had already passed.
		TimerStopwatch cooldown = TimerManager.add_stopwatch_timer(id, TimeSpan.FromSeconds(10), isPaused: false, success_on_application_start: true);
		Assert.Equal(TimeSpan.Zero, cooldown.TimeRemaining);

		cooldown.reset();
		// After the reset the 10 s count runs, and 60 frames leave about 9 s.
		run_frames(60);
		Assert.InRange(cooldown.TimeRemaining.TotalSeconds, 8.9, 9.1);

		// A new start: the saved cooldown is not carried over.
		TimerManager.save_data();
		TimerManager.cancel_timer(id);
		TimerManager.init();
		// Zero remaining, with no finish event in the frames after it, shows that the re-created
		// timer counts as already done rather than finishing anew.
		Assert.Equal(TimeSpan.Zero, TimerManager.get_time_remaining(id));
		run_frames(10);
		Assert.Empty(m_finished);
	}

	[Fact]
	public void date_timer_runs_out_by_the_clock_once()
	{
		string id = m_prefix + "ChestOpened";
		// This timer ends by the wall clock 300 ms ahead, so frame time alone cannot finish it;
		// the 400 ms sleep below passes that point.
		TimerManager.add_date_timer(id, GCDateTime.UtcNow.AddMilliseconds(300), true);

		run_frames(1);
		Assert.Empty(m_finished);
		Assert.True(TimerManager.get_time_remaining(id) > TimeSpan.Zero);

		Thread.Sleep(400);
		// One frame after the sleep is enough to notice the end and raise the finish event once;
		// the 30 frames after it add none.
		run_frames(1);
		Assert.Equal(1, count(m_finished, id));
		Assert.Equal(TimeSpan.Zero, TimerManager.get_time_remaining(id));

		run_frames(30);
		Assert.Equal(1, count(m_finished, id));
	}

	[Fact]
	public void timers_keep_their_time_through_save_and_init()
	{
		string heartbeat = m_prefix + "Heartbeat";
		string day_wait = m_prefix + "DayWait";
		TimerManager.add_stopwatch_timer(heartbeat, TimeSpan.FromSeconds(10), default(TimeSpan), false, true, false);
		TimerManager.add_date_timer(day_wait, GCDateTime.UtcNow.AddHours(1), true);
		// 120 frames are 2 s, leaving about 8 s on the 10 s stopwatch when it is saved.
		run_frames(120);

		TimerManager.save_data();
		// As a new start: nothing of the timers is left in memory, the save is read back from disk.
		TimerManager.cancel_timer(heartbeat);
		TimerManager.cancel_timer(day_wait);
		SaveSystem.load_game_state();
		// Reading the save back does not re-create the timers by itself; only init does, as the
		// zero here and the roughly 8 s after init show.
		Assert.Equal(TimeSpan.Zero, TimerManager.get_time_remaining(heartbeat));

		TimerManager.init();

		Assert.InRange(TimerManager.get_time_remaining(heartbeat).TotalSeconds, 7.9, 8.1);
		// The date timer keeps its end date, so after the 2 s run it still has just under an hour
		// left.
		Assert.InRange(TimerManager.get_time_remaining(day_wait).TotalMinutes, 59.0, 60.0);

		// The restored timer goes on counting and still runs out once.
		run_frames(60 * 8 + 10);
		// The 480 + 10 frames cover the 8 s left plus a margin, so the stopwatch finishes exactly
		// once while the hour-long date timer does not.
		Assert.Equal(1, count(m_finished, heartbeat));
		Assert.Equal(0, count(m_finished, day_wait));
	}

	[Fact]
	public void coroutine_of_an_owner_stops_by_name_and_a_restart_replaces_it()
	{
		object owner = new object();
		int ticks_a = 0;
		int ticks_b = 0;

		CoroutineManager.Instance.start_coroutine(owner, "poll", count_frames(() => ticks_a++));
		run_frames(5);
		// Six ticks after five frames means one tick when the coroutine starts and then one tick
		// per frame.
		Assert.Equal(6, ticks_a);

		// Same owner and name: the first one is replaced.
		CoroutineManager.Instance.start_coroutine(owner, "poll", count_frames(() => ticks_b++));
		run_frames(5);
		// The replaced coroutine stops at once, so ticks_a stays at 6 while the new one counts its
		// own 6.
		Assert.Equal(6, ticks_a);
		Assert.Equal(6, ticks_b);

		// Another owner's coroutine of the same name is not touched by the stop.
		int ticks_other = 0;
		CoroutineManager.Instance.start_coroutine(new object(), "poll", count_frames(() => ticks_other++));
		// The stop ends only owner's "poll", so ticks_b stays at 6 while the other owner's
		// coroutine reaches 6 by itself.
		CoroutineManager.Instance.stop_coroutine(owner, "poll");
		run_frames(5);
		Assert.Equal(6, ticks_b);
		Assert.Equal(6, ticks_other);
	}

	/// <summary>
	/// Endless coroutine that calls tick and then yields null to wait one frame; it ends only when
	/// it is stopped.
	/// </summary>
	private static IEnumerator count_frames(Action tick)
	{
		while (true)
		{
			tick();
			yield return null;
		}
	}

	[Fact]
	public void json_round_trips_the_nested_tables_of_the_api_layer()
	{
		// Covers the kinds of value the API layer sends: text with quotes and a newline, an int, a
		// long beyond int range, a double, a bool, a null, and nested tables and lists.
		Hashtable body = new Hashtable
		{
			{ "appid", "1234" },
			{ "score", 42 },
			{ "lifetime", 9000000000L },
			{ "ratio", 0.25 },
			{ "name", "Zoë \"the\" pusher\n" },
			{ "ok", true },
			{ "none", null },
			{ "scores", new ArrayList { 1, "2", new Hashtable { { "type", "daily" }, { "values", new ArrayList { 3, 4.5 } } } } },
			{ "err", new Hashtable { { "code", "E1" }, { "message", "bad" } } },
		};

		string json = JSONUtility.encode_json(body);
		Hashtable decoded = JSONUtility.decode_json(json) as Hashtable;

		Assert.NotNull(decoded);
		// Compared by value, because numbers may come back as a different numeric type than the
		// one sent.
		assert_same_json_value(body, decoded);
		Assert.Equal("E1", (string)((Hashtable)decoded["err"])["code"]);
		Assert.IsType<ArrayList>(decoded["scores"]);

		// The feedback mail's layout keeps the same content.
		string pretty = JSONFormatter.format(json, "    ");
		// With a four-space indent, the keys of the nested err object sit at eight spaces.
		Assert.Contains("\n    \"err\": {\n        \"", pretty);
		assert_same_json_value(body, JSONUtility.decode_json(pretty));
	}

	[Fact]
	public void saved_key_list_and_input_table_read_back_through_the_mini_json_calls()
	{
		string[] chest_keys = { "Basic", "Gold" };
		// The JSON text made by to_json from the string array reads back as a list of objects
		// holding the same strings; empty text reads as null.
		List<object> keys = MiniJsonExtensions.list_from_json(chest_keys.to_json());
		Assert.Equal(new List<object> { "Basic", "Gold" }, keys);
		Assert.Null(MiniJsonExtensions.list_from_json(string.Empty));

		SortedDictionary<string, object> input = new SortedDictionary<string, object>
		{
			{ "1.5:x", 0.1f },
			{ "1.5:target", "Coin" },
		};
		Hashtable table = MiniJsonExtensions.hash_table_from_json(MiniJsonExtensions.to_json((IDictionary)input));
		// The float 0.1f must come back as a value whose text is "0.1", not the longer expansion
		// of its binary value.
		Assert.Equal("0.1", table["1.5:x"].ToString());
		Assert.Equal("Coin", table["1.5:target"]);
	}

	[Fact]
	public void malformed_json_decodes_to_null()
	{
		// Truncated JSON, an HTML error page, and an array where a table is expected all give null
		// instead of throwing.
		Assert.Null(JSONUtility.decode_json("{\"data\": [1, 2"));
		Assert.Null(JSONUtility.decode_json("<html>502</html>"));
		Assert.Null(MiniJsonExtensions.hash_table_from_json("[1, 2]"));
	}

	/// <summary>
	/// Compares a value with what came back from JSON: the same keys, items, texts and bools, numbers by value.
	/// </summary>
	private static void assert_same_json_value(object expected, object actual)
	{
		// Null must stay null; tables are then checked key by key, lists item by item, each value
		// recursing.
		if (expected == null)
		{
			Assert.Null(actual);
		}
		else if (expected is IDictionary expected_table)
		{
			IDictionary actual_table = Assert.IsAssignableFrom<IDictionary>(actual);
			Assert.Equal(expected_table.Count, actual_table.Count);
			foreach (DictionaryEntry entry in expected_table)
			{
				Assert.True(actual_table.Contains(entry.Key), "missing key " + entry.Key);
				assert_same_json_value(entry.Value, actual_table[entry.Key]);
			}
		}
		else if (expected is IList expected_list)
		{
			IList actual_list = Assert.IsAssignableFrom<IList>(actual);
			Assert.Equal(expected_list.Count, actual_list.Count);
			for (int i = 0; i < expected_list.Count; i++)
			{
				assert_same_json_value(expected_list[i], actual_list[i]);
			}
		}
		else if (expected is string || expected is bool)
		{
			Assert.Equal(expected, actual);
		}
		else
		{
			// Numbers are compared as doubles, so 42 sent as an int and read back as a long or a
			// double still counts as equal.
			Assert.Equal(Convert.ToDouble(expected), Convert.ToDouble(actual));
		}
	}
}
