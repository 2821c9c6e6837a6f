using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The machine's timed bonus toasts, from the start: the timer shows one test's slide-in button at a time while
/// its test passes, and the toast's tap buys its bonus, plays its video or opens its feature.
/// </summary>
public class BonusToastTests
{
	private static DialogManager dialogs() { return MonoBehaviourSingleton<DialogManager>.Instance; }

	/// <summary>The HUD's slide-in button of that identifier: its toast.</summary>
	private static GameObject toast(string identifier) { return Play.hud_button(identifier + "/Toast"); }

	private static System.Collections.Generic.IEnumerable<ItemTypePuzzle> puzzle_pieces() { return MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.OfType<ItemTypePuzzle>(); }

	private static int giant_coins() { return MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count(item => item is Coin coin && coin.GroupId == "Giant"); }

	/// <summary>The start, then the player at the toasts' level drops a coin, which takes the tap-here hint away.</summary>
	private static void start(string data)
	{
		Play.start_to_machine(data);
		Play.reach_level(ABVariables.TOAST_GLOBAL_MIN_LEVEL.Value);
		Play.close_tutorials();
		Play.touch(MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject);
	}

	/// <summary>The player plays on until the timer shows that toast, the only one.</summary>
	private static GameObject wait_for_toast(string identifier)
	{
		Play.until(() => toast(identifier).activeSelf, 120f, identifier + " toast");
		Assert.Single(MonoBehaviourSingleton<HUDManager>.Instance.CurrentHUDTop.GetComponentsInChildren<ToastBase>());
		return toast(identifier);
	}

	[Fact]
	public void a_bought_toast_applies_its_bonus_with_enough_dollars_and_offers_dollars_without_and_toasts_hide_at_their_duration() { FreshStart.run(typeof(BonusToastTests), nameof(bought), Play.new_data()); }

	public static object bought(string data)
	{
		start(data);
		// Not before the delay after the start; then the first toast, a new daily quest, stays for its duration.
		GameObject quests = wait_for_toast("DailyQuestsRewardUnlockedNewQuest");
		Assert.True(Time.realtimeSinceStartup > ABVariables.TOAST_GLOBAL_DELAY_AFTER_APP_START.Value);
		float shown = Time.unscaledTime;
		Play.until(() => !quests.activeSelf, 10f, "the toast hidden");
		Assert.InRange(Time.unscaledTime - shown, ABVariables.TOAST_DAILY_QUESTS_DURATION.Value, ABVariables.TOAST_DAILY_QUESTS_DURATION.Value + 1f);
		// The giant coin toast: with the dollars, the player's confirmation drops a giant coin.
		int dollars = Play.amount(PlayerResourceType.PremiumCurrency);
		Play.buy(wait_for_toast("GiantCoin"));
		Assert.Equal(dollars - ABVariables.PREMIUM_CURRENCY_COST_GIANT_COIN.Value, Play.amount(PlayerResourceType.PremiumCurrency));
		Play.until(() => giant_coins() == 1, 3f, "a giant coin");
		// The next time, without them, the not-enough-dollars dialog opens and nothing drops.
		Play.buy(wait_for_toast("GiantCoin"));
		Assert.True(dialogs().is_dialog_open("NotEnoughCurrency"));
		Play.frames(120);
		Assert.Equal(1, giant_coins());
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void a_video_toast_plays_its_video_which_pays_its_bonus_then_the_machine_runs_and_toasts_come_again() { FreshStart.run(typeof(BonusToastTests), nameof(video), Play.new_data()); }

	public static object video(string data)
	{
		start(data);
		int dollars = Play.amount(PlayerResourceType.PremiumCurrency);
		// The video's loading blocker pauses the machine; it goes with the video.
		UICamera.Click(wait_for_toast("GiantCoinVideo"));
		Play.until(() => giant_coins() == 1, 5f, "a giant coin for the video");
		Assert.Equal(dollars, Play.amount(PlayerResourceType.PremiumCurrency));
		Assert.False(MachineProxy.CurrentMachine.IsPaused);
		// A video watched, the HUD's free coins button plays one too.
		UICamera.Click(Play.hud_button("FreeCoinsButton"));
		Play.frames(2);
		Assert.True(MachineProxy.CurrentMachine.IsPaused);
		Play.until(() => !MachineProxy.CurrentMachine.IsPaused, 5f, "the machine running after the free coins video");
		Play.until(() => MonoBehaviourSingleton<HUDManager>.Instance.CurrentHUDTop.GetComponentsInChildren<ToastBase>().Length > 0, 60f, "a toast again");
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void the_prize_box_video_toast_brings_prizes() { FreshStart.run(typeof(BonusToastTests), nameof(prize_box_video), Play.new_data()); }

	public static object prize_box_video(string data)
	{
		start(data);
		int prizes = MonoBehaviourSingleton<ItemStorage>.Instance.count_items("Prize", null, null);
		UICamera.Click(wait_for_toast("PrizeBoxVideo"));
		Play.until(() => MonoBehaviourSingleton<ItemStorage>.Instance.count_items("Prize", null, null) > prizes, 10f, "a prize for the video");
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void an_untapped_impulse_save_toast_stays_for_its_duration() { FreshStart.run(typeof(BonusToastTests), nameof(impulse_save_stays), Play.new_data()); }

	public static object impulse_save_stays(string data)
	{
		start(data);
		// Once the toasts have begun, the puzzles' first piece falls into the gutter.
		wait_for_toast("DailyQuestsRewardUnlockedNewQuest");
		Play.enter_trigger(MachineProxy.CurrentMachine.GetComponentInChildren<DetectorGutter>(), puzzle_pieces().Single());
		GameObject impulse_save = wait_for_toast("ImpulseSave");
		float shown = Time.unscaledTime;
		Play.until(() => !impulse_save.activeSelf, 20f, "the toast hidden");
		Assert.True(Time.unscaledTime - shown >= MachineProxy.CurrentMachine.GetComponentInChildren<BonusTestImpulse>().Duration, "hidden after " + (Time.unscaledTime - shown) + " s");
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void during_the_crafting_events_preview_its_toast_opens_the_preview_dialog()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(EventAndFieldDataTests), nameof(EventAndFieldDataTests.claim_a_crafting_chest), data);
		// The day of the event's preview (stubs/Leanplum/LeanplumVariables.json), by the game's clock.
		File.WriteAllText(Path.Combine(data, "GCDateTime.txt"), "2020-01-01T12:00:00Z");
		FreshStart.run(typeof(BonusToastTests), nameof(preview), data);
	}

	public static object preview(string data)
	{
		start(data);
		Assert.Equal(EventContentManager.EventContentPhase.Preview, CraftingEventManager.Instance.CurrentPhase);
		UICamera.Click(wait_for_toast("CraftingEventPreview"));
		Play.frames(2);
		Assert.True(dialogs().is_dialog_open("DialogCraftingEventPreview"));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void a_puzzle_piece_lost_in_the_gutter_shows_the_impulse_save_toast_whose_dialog_buys_it_back() { FreshStart.run(typeof(BonusToastTests), nameof(impulse_save), Play.new_data()); }

	public static object impulse_save(string data)
	{
		Play.start_to_machine(data);
		// The puzzles' level drops the first piece, which falls into the gutter: the toast shows at once.
		Play.reach_level(ABVariables.PUZZLE_UNLOCK_LEVEL.Value);
		Play.close_tutorials();
		ItemTypePuzzle piece = puzzle_pieces().Single();
		Play.enter_trigger(MachineProxy.CurrentMachine.GetComponentInChildren<DetectorGutter>(), piece);
		Play.frames(2);
		Assert.Empty(puzzle_pieces());
		UICamera.Click(wait_for_toast("ImpulseSave"));
		Play.frames(2);
		// Its dialog's confirmation, with the dollars, brings the piece back onto the field.
		int dollars = Play.amount(PlayerResourceType.PremiumCurrency);
		UICamera.Click(dialogs().get_dialog("DialogImpulseSave").transform.Find("ConfirmButton").gameObject);
		Play.frames(2);
		Assert.False(dialogs().is_dialog_open("DialogImpulseSave"));
		Assert.Equal(dollars - ABVariables.PREMIUM_CURRENCY_COST_IMPULSE_SAVE.Value, Play.amount(PlayerResourceType.PremiumCurrency));
		Assert.Equal(piece.ItemId, puzzle_pieces().Single().ItemId);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}
}
