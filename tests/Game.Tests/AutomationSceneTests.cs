using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// B12, B22 (4): the Automation scene from its start, by taps: the tester records an input loop in a run of the game,
/// then in the scene picks a case of a case study, applies it, picks the loop and starts; the game goes on with the
/// chosen case and replays the loop's taps.
/// </summary>
public class AutomationSceneTests
{
	[Fact]
	public void a_case_and_a_recorded_input_loop_picked_by_taps_start_the_game_which_replays_the_loop()
	{
		string data = Play.new_data();
		float[] recorded = (float[])FreshStart.run(typeof(AutomationSceneTests), nameof(record_two_taps), data);
		float[] replayed = (float[])FreshStart.run(typeof(AutomationSceneTests), nameof(choose_and_replay), data);
		Assert.Equal(recorded.Select(x => System.Math.Round(x, 3)), replayed.Select(x => System.Math.Round(x, 3)));
	}

	/// <summary>
	/// The tester starts the game from the scene and records two taps on the machine's drop button (the debug menu's
	/// Begin and End Input Logging, the loop named on the device's keyboard); the places of the coins they drop.
	/// </summary>
	public static object record_two_taps(string data)
	{
		Play.start(data, "Automation");
		Play.frames(3);
		UICamera.Click(GameObject.Find("StartGameButton"));
		Play.to_machine();
		// A loop's first step replays 10 seconds on, the later ones counted from it: the game takes a first tap later.
		Play.frames(600);
		MonoBehaviourSingleton<AutomationSetup>.Instance.start_input_logging();
		AutomationSetup.s_keyboard_input.text = "drop";
		AutomationSetup.s_keyboard_input.done = true;
		Play.frames(1);
		GameObject drop = MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject;
		float[] dropped = coins_dropped_while(() => { Play.touch(drop, -0.3f); Play.frames(30); Play.touch(drop, 0.3f); });
		InputLogger.end_logging();
		Engine.Quit();
		return dropped;
	}

	public static object choose_and_replay(string data)
	{
		Play.start(data, "Automation");
		Play.frames(3);
		GameObject studies = GameObject.Find("CaseStudiesPanel");
		UICamera.Click(GameObject.Find("CaseStudiesButton"));
		UICamera.Click(Play.child(studies, "Offer Wall"));
		UICamera.Click(Play.child(studies, "TapJoy"));
		UICamera.Click(Play.child(studies, "ApplyButton"));
		UICamera.Click(GameObject.Find("InputLoopsButton"));
		UICamera.Click(Play.child(GameObject.Find("InputLoopsPanel"), "InputLoop_drop.txt"));
		UICamera.Click(GameObject.Find("StartGameButton"));
		Play.to_machine();
		Assert.Equal((int)OfferWallProviders.TapJoy, PlayerPrefs.GetInt("OFFERWALL_TEST_CASE"));
		// The loop's first step comes 10 seconds after the welcome back's loading countdown (the welcome back closed by
		// then, as a player does); it runs once.
		int on_field = MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count;
		float[] dropped = coins_dropped_while(() =>
		{
			Play.until(() => MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count >= on_field + 2, 20f, "the replayed taps");
			Play.frames(600);
		});
		Assert.Contains("Repeat number 0/1. Step 2.", File.ReadAllText(AutomationSetup.MetricsFileName));
		Assert.Equal(0, Debug.ExceptionCount);
		return dropped;
	}

	/// <summary>Where the coins that come on the field meanwhile lie (x, from left to right).</summary>
	private static float[] coins_dropped_while(System.Action play)
	{
		ItemCollectable[] before = MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.ToArray();
		play();
		return MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Except(before).Select(c => c.transform.position.x).OrderBy(x => x).ToArray();
	}
}
