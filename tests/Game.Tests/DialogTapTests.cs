using UnityEngine;
using Xunit;

/// <summary>
/// A dialog or screen open over the machine takes the player's taps (its background on
/// the UI layer, the scene's input blocker); once it is closed, or after a tap on a HUD button that opens nothing, taps
/// on the machine drop coins again.
/// </summary>
public class DialogTapTests
{
	[Fact]
	public void a_tap_under_the_menu_the_quest_screen_the_machine_select_screen_the_spin_wheel_after_a_level_up_or_the_welcome_back_drops_no_coin_and_drops_one_once_it_is_closed()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(DialogTapTests), nameof(under_menu_and_quests), data);
		FreshStart.run(typeof(DialogTapTests), nameof(under_welcome_back), data);
	}

	/// <summary>The player taps the machine's drop zone under the dialog, closes the dialog and taps it again.</summary>
	private static void tap_under_then_close(string dialog, string close_button = "CloseButton")
	{
		GameObject drop = MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject;
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		Play.touch(drop);
		Assert.Equal(coins, Play.amount(PlayerResourceType.PrimaryCurrency));
		UICamera.Click(GameObject.Find(dialog).transform.Find(close_button).gameObject);
		Play.frames(30);
		Play.touch(drop);
		Assert.Equal(coins - 1, Play.amount(PlayerResourceType.PrimaryCurrency));
		Assert.Equal(0, Debug.ExceptionCount);
	}

	public static object under_menu_and_quests(string data)
	{
		Play.start_to_machine(data);
		UICamera.Click(Play.hud_button("MenuButton"));
		Play.frames(30);
		tap_under_then_close("ScreenMenu");
		UICamera.Click(Play.hud_button("DailyQuestButton"));
		Play.frames(30);
		tap_under_then_close("DailyQuestScreen");
		UICamera.Click(Play.hud_button("MachineSelectButton"));
		Play.frames(30);
		tap_under_then_close("ScreenMachineSelect", "BackButton");
		// Two levels from the debug menu bring the spin wheel's prompts, which open its screen over the machine.
		Play.debug_menu("[Resources]", "+100 XP", "+100 XP");
		Play.close_tutorials();
		tap_under_then_close("SpinWheelScreen");
		Engine.Quit();
		return null;
	}

	[Fact]
	public void after_a_tap_on_a_hud_button_that_opens_nothing_taps_on_the_machine_drop_coins_again() { FreshStart.run(typeof(DialogTapTests), nameof(after_hud_tap), Play.new_data()); }

	public static object after_hud_tap(string data)
	{
		Play.start_to_machine(data);
		GameObject drop = MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject;
		// The machine button at level 1, with no other machine to go to, opens nothing; the lifted touch hovers nothing,
		// so the first touch on the machine after it drops a coin.
		UICamera.Click(Play.hud_button("MachineButton"));
		Play.frames(30);
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		Play.touch(drop);
		Assert.Equal(coins - 1, Play.amount(PlayerResourceType.PrimaryCurrency));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	public static object under_welcome_back(string data)
	{
		Play.start(data);
		Play.until(() => DialogWelcomeBack.IsDisplayed, 30f, "welcome back shown");
		Play.until_initialized(30f);
		Play.until(() => !DialogWelcomeBack.DisableBackButton, 10f, "welcome back loaded");
		tap_under_then_close("DialogWelcomeBack");
		return null;
	}
}
