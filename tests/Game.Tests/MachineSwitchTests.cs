using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// B8: the five machines, each loaded and set up from the start, and the switch between them at the level that
/// unlocks it.
/// </summary>
public class MachineSwitchTests
{
	/// <summary>The HUD's machine button: the callback it calls.</summary>
	private static void press_change_machine()
	{
		Play.frames(30);
		Assert.True(Menus.IsHUDButtonReady);
		DefaultCallbackRegistry.Instance.call("Menus.change_machine", 0, null);
	}

	/// <summary>
	/// A player who has played up to the level at which the other machines unlock: 2300 XP, level 25 by the game's
	/// level table, in the saved state (the game works the level out from the XP when it loads), then the game is
	/// left. (Levelling up in play reaches the puzzle unlock at level 2, which needs the puzzle boards, B13.)
	/// </summary>
	public static object played_to_unlock_level(string data)
	{
		Play.start_to_machine(data);
		SaveSystemHelper.delete_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerLevel));
		SaveSystemHelper.set_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerXp), 2300);
		Engine.Pause(true);
		return null;
	}

	[Fact]
	public void at_the_unlock_level_each_machine_loads_and_the_last_one_is_where_the_player_comes_back()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(MachineSwitchTests), nameof(played_to_unlock_level), data);
		FreshStart.run(typeof(MachineSwitchTests), nameof(each_machine), data);
		Assert.Equal("Haunted", (string)FreshStart.run(typeof(MachineSwitchTests), nameof(coming_back), data));
	}

	public static object each_machine(string data)
	{
		Play.start_to_machine(data);
		Assert.Equal(MachineProxy.LOWEST_DOZER_UNLOCK_LEVEL, MonoBehaviourSingleton<Progression>.Instance.CurrentLevel);
		// The HUD's machine button goes to the other machine of the list and back.
		press_change_machine();
		Assert.IsType<MachineCasino>(MachineProxy.CurrentMachine);
		press_change_machine();
		Assert.IsType<MachineOriginal>(MachineProxy.CurrentMachine);
		// A machine's select button loads it by name.
		foreach (string id in new[] { "Jackpot", "Pirates", "Haunted" })
		{
			MonoBehaviourSingleton<MachineProxy>.Instance.load_machine(id, "MSS");
			Play.frames(30);
			Assert.Equal(id, MachineProxy.CurrentMachineIdentifier);
		}
		Assert.IsType<MachineHaunted>(MachineProxy.CurrentMachine);
		Engine.Pause(true);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	public static object coming_back(string data)
	{
		Play.start_to_machine(data);
		Play.frames(60);
		Assert.Equal(0, Debug.ExceptionCount);
		return MachineProxy.CurrentMachineIdentifier;
	}

	[Fact]
	public void below_the_unlock_level_the_machine_button_keeps_the_machine() { FreshStart.run(typeof(MachineSwitchTests), nameof(below_unlock_level), Play.new_data()); }

	public static object below_unlock_level(string data)
	{
		Play.start_to_machine(data);
		Assert.True(MonoBehaviourSingleton<Progression>.Instance.CurrentLevel < MachineProxy.LOWEST_DOZER_UNLOCK_LEVEL);
		press_change_machine();
		Assert.Equal("RedBrick", MachineProxy.CurrentMachineIdentifier);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}
}
