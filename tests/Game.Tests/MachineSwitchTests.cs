using UnityEngine;
using Xunit;

/// <summary>
/// The switch between machines below the level that unlocks it, and the starts that other tests share: a player
/// at the unlock level, and one who comes back (each machine by taps: ReachByTapsTests).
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
	/// left. (Levelling up in play reaches the puzzle unlock at level 2, which needs the puzzle boards.)
	/// </summary>
	public static object played_to_unlock_level(string data)
	{
		Play.start_to_machine(data);
		SaveSystemHelper.delete_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerLevel));
		SaveSystemHelper.set_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerXp), 2300);
		Engine.Pause(true);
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
