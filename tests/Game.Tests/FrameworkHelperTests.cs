/*
 * Exercises the framework helpers through the engine stub's frame loop. Delays are measured by
 * stepping fixed 1/60 s frames, and the weighted pick runs from a fixed random seed. The
 * serialized-field check and the log filter are observed through Application.logMessageReceived,
 * whose listener is always removed in a finally block.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The maker's framework helpers that every part calls: GameHelper.wait_to_call (a delayed call on a
/// behaviour's coroutine), WeightedObjectHelper's weighted pick, Utility's check of serialized fields and
/// DebugManager's level filter.
/// </summary>
public class FrameworkHelperTests : EngineTestBase
{
	/// <summary>
	/// A plain behaviour to run coroutines on.
	/// </summary>
	private sealed class CoroutineHost : MonoBehaviour { }

	/// <summary>
	/// A behaviour with two serialized engine references, one of them left unset.
	/// </summary>
	private sealed class HookedUpBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Set by hook_up before the check, so it draws no error.
		/// </summary>
		[SerializeField] private Transform m_hooked_up = null;
		/// <summary>
		/// Serialized and left null, so it is the one field the check reports.
		/// </summary>
		[SerializeField] private GameObject m_not_hooked_up = null;
		/// <summary>
		/// Null as well, but without SerializeField on a private field it is not serialized, so the
		/// check passes over it.
		/// </summary>
		private GameObject m_not_serialized = null;

		public void hook_up(Transform target) { m_hooked_up = target; }
	}

	/// <summary>
	/// An entry with a fixed weight.
	/// </summary>
	private sealed class WeightedEntry : IWeightedObject
	{
		public WeightedEntry(string name, float weight) { Name = name; Weight = weight; }
		public string Name { get; }
		public float Weight { get; }
	}

	public FrameworkHelperTests()
	{
		// Each run_frames step then moves time on by 1/60 s: 14 frames is about 0.233 s and 17 is
		// about 0.283 s, on either side of a 0.25 s delay.
		Engine.FrameStep = 1f / 60f;
	}

	[Fact]
	public void wait_to_call_runs_the_action_once_after_the_delay_in_game_time()
	{
		CoroutineHost host = new GameObject("Host").AddComponent<CoroutineHost>();
		int calls = 0;

		GameHelper.wait_to_call(host, () => calls++, 0.25f);

		// The action runs from a coroutine, so it never fires during the wait_to_call call itself,
		// even before any frame.
		Assert.Equal(0, calls);         // never at once
		run_frames(14);                 // 0.23 s
		Assert.Equal(0, calls);
		run_frames(3);                  // 0.28 s
		Assert.Equal(1, calls);
		// Thirty more frames add no second call: the action runs only once.
		run_frames(30);
		Assert.Equal(1, calls);
	}

	[Fact]
	public void wait_to_call_in_real_time_goes_on_while_game_time_is_stopped()
	{
		CoroutineHost host = new GameObject("Host").AddComponent<CoroutineHost>();
		bool game_time_called = false;
		bool real_time_called = false;
		// With timeScale at 0, game time stands still while frames still pass real time.
		Time.timeScale = 0f;

		GameHelper.wait_to_call(host, () => game_time_called = true, 0.1f);
		GameHelper.wait_to_call(host, () => real_time_called = true, 0.1f, isRealtime: true);
		// 12 frames × 1/60 s = 0.2 s of real time, twice the 0.1 s delay.
		run_frames(12);                 // 0.2 s of real time, none of game time

		Assert.True(real_time_called);
		Assert.False(game_time_called);
	}

	[Fact]
	public void weighted_entry_counts_follow_the_weights_and_zero_weight_is_never_picked()
	{
		WeightedEntry never = new WeightedEntry("never", 0f);
		WeightedEntry light = new WeightedEntry("light", 1f);
		WeightedEntry heavy = new WeightedEntry("heavy", 3f);
		List<WeightedEntry> entries = new List<WeightedEntry> { never, light, heavy };
		Dictionary<string, int> counts = new Dictionary<string, int> { { "never", 0 }, { "light", 0 }, { "heavy", 0 } };

		// The fixed seed makes the 8000 picks the same on every run, so the ranges below cannot
		// fail at random.
		Random.InitState(1234);
		for (int i = 0; i < 8000; i++)
		{
			counts[WeightedObjectHelper.get_random_weighted_entry(entries).Name]++;
		}

		Assert.Equal(0, counts["never"]);
		// Weights 0, 1 and 3 total 4, so light is expected 8000 × 1/4 = 2000 times, with a
		// tolerance of ±200.
		Assert.InRange(counts["light"], 1800, 2200);    // expected 2000 (1/4)
		Assert.InRange(counts["heavy"], 5800, 6200);    // expected 6000 (3/4)
	}

	[Fact]
	public void serialized_field_null_check_logs_an_error_for_each_unset_serialized_reference()
	{
		GameObject game_object = new GameObject("Checked");
		HookedUpBehaviour behaviour = game_object.AddComponent<HookedUpBehaviour>();
		behaviour.hook_up(game_object.transform);
		List<string> errors = new List<string>();
		Application.LogCallback listener = (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };
		Application.logMessageReceived += listener;
		try
		{
			// Returns false when any serialized reference is unset, and logs one error for each
			// such field.
			Assert.False(Utility.serialized_field_null_check(behaviour));
		}
		finally
		{
			Application.logMessageReceived -= listener;
		}

		Assert.Single(errors);
		Assert.Contains("m_not_hooked_up", errors[0]);
	}

	[Fact]
	public void debug_manager_drops_messages_less_severe_than_its_level()
	{
		List<string> logged = new List<string>();
		Application.LogCallback listener = (message, stack, type) => logged.Add(type + ":" + message);
		// Saved and restored in finally, since LogLevel is static and would otherwise filter later
		// tests' logs.
		LogLevel previous_level = DebugManager.LogLevel;
		Application.logMessageReceived += listener;
		try
		{
			DebugManager.LogLevel = LogLevel.Warning;
			DebugManager.log(LogLevel.LogDebug, "debug detail");
			DebugManager.log(LogLevel.Info, "info detail", null);
			DebugManager.log(LogLevel.Warning, "a warning", null);
			// LogError reaches the listener as LogType.Error, hence "Error:" in the expected
			// strings.
			DebugManager.log(LogLevel.LogError, "an error");
		}
		finally
		{
			Application.logMessageReceived -= listener;
			DebugManager.LogLevel = previous_level;
		}

		Assert.Equal(new[] { "Warning:a warning", "Error:an error" }, logged);
	}
}
