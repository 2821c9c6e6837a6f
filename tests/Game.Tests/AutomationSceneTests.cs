using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The Automation scene from its start, by taps: the tester records an input loop in a run of the
/// game, then in the scene picks a case of a case study, applies it, picks the loop and starts; the game goes on with the
/// chosen case and replays the loop's taps, as often as the settings panel says, following its switches.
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
	/// The tester starts the game from the scene and records two taps on the machine's drop button (the test begins
	/// input logging through AutomationSetup.start_input_logging, names the loop on the device's keyboard and ends it
	/// through InputLogger.end_logging, what the debug menu's input logging lines call); the places of the coins they drop.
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

	[Fact]
	public void the_settings_panel_sets_the_repeat_count_by_taps_and_the_switches_which_the_replay_follows()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(AutomationSceneTests), nameof(record_two_taps), data);
		FreshStart.run(typeof(AutomationSceneTests), nameof(set_and_replay), data);
	}

	/// <summary>
	/// The settings panel (shown first): the count down (at 0 already), typed on the device's keyboard past the top, up
	/// (at 999 already), typed again and down; each switch on. The loop picked then replays twice, a screenshot at each
	/// step, and the game quits.
	/// </summary>
	public static object set_and_replay(string data)
	{
		Play.start(data, "Automation");
		Play.frames(3);
		GameObject settings = GameObject.Find("SettingsPanel");
		UICamera.Click(Play.child(settings, "RepeatDownButton"));
		Assert.Equal(0, AutomationSetup.TimesToRepeat);
		type_repeats(settings, "1000");
		Assert.Equal(999, AutomationSetup.TimesToRepeat);
		UICamera.Click(Play.child(settings, "RepeatUpButton"));
		Assert.Equal(999, AutomationSetup.TimesToRepeat);
		type_repeats(settings, "3");
		UICamera.Click(Play.child(settings, "RepeatDownButton"));
		Assert.Equal(2, AutomationSetup.TimesToRepeat);
		UICamera.Click(Play.child(settings, "AutoExitButton"));
		UICamera.Click(Play.child(settings, "ScreenshotsButton"));
		UICamera.Click(Play.child(settings, "AutoCloseInterstitialsButton"));
		Assert.True(AutomationSetup.ExitWhenFinished && MonoBehaviourSingleton<AutomationSetup>.Instance.SaveScreenshots && AutomationSetup.AutoCloseInterstitial);
		int screenshots = 0;
		Application.logMessageReceived += (message, stack, kind) => screenshots += message.StartsWith("Application.CaptureScreenshot") ? 1 : 0;
		UICamera.Click(GameObject.Find("InputLoopsButton"));
		UICamera.Click(Play.child(GameObject.Find("InputLoopsPanel"), "InputLoop_drop.txt"));
		UICamera.Click(GameObject.Find("StartGameButton"));
		Play.to_machine();
		Play.until(() => Engine.QuitRequested, 60f, "the loop replayed twice, then the quit");
		Assert.Contains("Repeat number 1/2. Step 2.", File.ReadAllText(AutomationSetup.MetricsFileName));
		Assert.Equal(4, screenshots);
		return null;
	}

	/// <summary>The tester taps the count and types it on the device's keyboard.</summary>
	private static void type_repeats(GameObject settings, string count)
	{
		UICamera.Click(Play.child(settings, "RepeatCountButton"));
		AutomationSetup.s_keyboard_input.text = count;
		AutomationSetup.s_keyboard_input.done = true;
		Play.frames(1);
	}

	/// <summary>Where the coins that come on the field meanwhile lie (x, from left to right).</summary>
	private static float[] coins_dropped_while(System.Action play)
	{
		ItemCollectable[] before = MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.ToArray();
		play();
		return MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Except(before).Select(c => c.transform.position.x).OrderBy(x => x).ToArray();
	}
}
