using UnityEngine;
using Xunit;

/// <summary>
/// B21 item 4: a dialog open over the machine takes the player's taps (its background on the UI layer, the scene's
/// input blocker); once it is closed, a tap on the machine drops a coin again.
/// </summary>
public class DialogTapTests
{
	[Fact]
	public void a_tap_under_the_menu_the_quest_screen_or_the_welcome_back_drops_no_coin_and_drops_one_once_it_is_closed()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(DialogTapTests), nameof(under_menu_and_quests), data);
		FreshStart.run(typeof(DialogTapTests), nameof(under_welcome_back), data);
	}

	/// <summary>The player taps the machine's drop zone under the dialog, closes the dialog and taps it again.</summary>
	private static void tap_under_then_close(string dialog)
	{
		GameObject drop = MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject;
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		Play.touch(drop);
		Assert.Equal(coins, Play.amount(PlayerResourceType.PrimaryCurrency));
		UICamera.Click(GameObject.Find(dialog).transform.Find("CloseButton").gameObject);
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
		Engine.Quit();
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
