using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// B18: joins from their start: the Automation scene's input loop replayed in the game; the load-time ping.
/// </summary>
public class JoinTests
{
	[Fact]
	public void the_load_time_ping_finishes() { Assert.Equal("finished", (string)FreshStart.run(typeof(JoinTests), nameof(ping_at_load), Play.new_data())); }

	public static object ping_at_load(string data)
	{
		string result = null;
		Main.on_ping_finished_event += seconds => result = "finished";
		Main.on_ping_timed_out_event += seconds => result = "timed out";
		Play.start(data);
		Play.until(() => result != null, 15f, "the ping's end");
		return result;
	}

	[Fact]
	public void in_the_automation_scene_a_chosen_input_loop_replays_its_tap_in_the_game()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(JoinTests), nameof(record_a_tap_on_the_drop_button), data);
		Assert.Equal(1, (int)FreshStart.run(typeof(JoinTests), nameof(replay_the_loop), data));
	}

	/// <summary>
	/// A player's first session; the loop file that a recording of a tap on the machine's drop button saves
	/// (InputLogger.save_input_data: the step's time, screen position and touched object).
	/// </summary>
	public static object record_a_tap_on_the_drop_button(string data)
	{
		Play.start_to_machine(data);
		GameObject drop = MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject;
		Vector3 screen = Camera.main.WorldToScreenPoint(drop.GetComponent<Collider>().bounds.center);
		File.WriteAllText(Path.Combine(data, "InputLoop_drop.txt"), string.Format(CultureInfo.InvariantCulture,
			"{{\"0000000010.000000:target\": \"{0}\", \"0000000010.000000:x\": {1}, \"0000000010.000000:y\": {2}}}", drop, screen.x, screen.y));
		Engine.Quit();
		return null;
	}

	public static object replay_the_loop(string data)
	{
		Debug.WriteToConsole = false;
		Application.persistentDataPath = data;
		Program.start("Automation", true);
		Play.frames(2);
		Assert.Equal(2, AutomationSetup.PanelIndex);
		// The QA picks the loop in the list and starts the game.
		Assert.Equal("InputLoop_drop.txt", AutomationSetup.InputLoopListProperty.GetItem(0).FileName);
		AutomationSetup.InputLoopListProperty.GetItem(0).on_click();
		Assert.True(AutomationSetup.InputDataFound);
		UICamera.Click(Object.FindObjectOfType<AutomationStartGameButton>().gameObject);
		Play.until_initialized();
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		// The loop's step comes 10 seconds after the welcome screen's loading countdown.
		Play.until(() => Play.amount(PlayerResourceType.PrimaryCurrency) < coins, 30f, "the replayed tap");
		Play.frames(60 * 15);
		Assert.Equal(0, Debug.ExceptionCount);
		return coins - Play.amount(PlayerResourceType.PrimaryCurrency);
	}
}
