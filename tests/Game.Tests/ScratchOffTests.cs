using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The scratch-off from the start: a token from the scratch-off coin at the unlock level, the game it launches, the
/// tickets played by tapping fields, their points counted towards the chest tiers and the tier's chest paid.
/// </summary>
public class ScratchOffTests
{
	private static bool named_bool(string name) { return ((NamedValueBool)NamedValueRegistry.Root.get_named_value(name)).get_value(); }

	private static ScratchOffField[] fields() { return MonoBehaviourSingleton<ScratchOffManager>.Instance.GetComponentsInChildren<ScratchOffField>(); }

	/// <summary>
	/// The player taps away the prompts and closes the dialogs that show, until none shows or waits to show: the
	/// spin wheel's first prompts, which open the wheel and spin it, and those that the levels bring.
	/// </summary>
	private static void close_prompts_and_dialogs()
	{
		TutorialManager tutorials = MonoBehaviourSingleton<TutorialManager>.Instance;
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		for (int i = 0; i < 30 && (tutorials.IsTutorialShowing || tutorials.CurrentTutorial != null || dialogs.NumDialogs > 0); i++)
		{
			Play.frames(90);
			SpinWheel wheel = Object.FindObjectOfType<SpinWheel>();
			if (tutorials.IsTutorialShowing) Play.close_tutorial();
			else if (dialogs.NumDialogs > 0 && (wheel == null || !wheel.IsBusy)) UICamera.Click(dialogs.get_dialog(dialogs.NumDialogs - 1).transform.Find("CloseButton").gameObject);
		}
		Assert.False(tutorials.IsTutorialShowing || tutorials.CurrentTutorial != null || dialogs.NumDialogs > 0);
	}

	[Fact]
	public void a_scratch_off_coin_launches_the_game_and_its_tickets_fill_the_tiers_and_pay_the_chest() { FreshStart.run(typeof(ScratchOffTests), nameof(scratch_off), Play.new_data()); }

	public static object scratch_off(string data)
	{
		// The QA override file scripts the second cycle's round types: its first ticket lucky, the later ones standard.
		System.IO.Directory.CreateDirectory(data);
		System.IO.File.WriteAllText(System.IO.Path.Combine(data, "ABVariables.json"), "{ \"ScratchOff.InitialScoreValues.1\": [\"Lucky\", \"Standard\", \"Standard\", \"Standard\", \"Standard\", \"Standard\", \"Standard\"] }");
		Play.start_to_machine(data);
		ScratchOffManager game = MonoBehaviourSingleton<ScratchOffManager>.Instance;
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		// The player has a spin for the spin wheel's first prompts, which the levels on the way bring.
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.SpinWheelSpins, 1, PlayerResourceChangeType.Debug);
		Play.reach_level(ABVariables.SCRATCH_OFF_UNLOCK_LEVEL.Value);
		close_prompts_and_dialogs();
		// The unlock turns a coin on the field into a scratch-off coin; pushed into the pit, it pays a token.
		Coin coin = MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.OfType<Coin>().First(c => c.GroupId == "ScratchOff");
		Play.enter_trigger(MachineProxy.CurrentMachine.GetComponentInChildren<DetectorCollection>(), coin);
		Play.until(() => Play.amount(PlayerResourceType.ScratchOffTokens) == 1, 10f, "a token");
		Play.until(() => dialogs.is_dialog_open("ScratchOffStart"), 20f, "the start dialog");
		Assert.True(ScratchOffManager.IsGameShowing);
		UICamera.Click(GameObject.Find("DialogScratchOffStart").transform.Find("PlayButton").gameObject);
		Assert.Equal(0, Play.amount(PlayerResourceType.ScratchOffTokens));
		Play.frames(2);
		Assert.False(dialogs.is_dialog_open("ScratchOffStart"));
		int points = 0;
		for (int round = 0; round < 6 && game.CurrentRewardTier < 1; round++)
		{
			if (round > 0)
			{
				// Keep playing: a new ticket for dozer dollars, no token.
				int dollars = Play.amount(PlayerResourceType.PremiumCurrency);
				if (dollars < game.KeepPlayingCost) MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, game.KeepPlayingCost, PlayerResourceChangeType.Debug);
				dollars = Play.amount(PlayerResourceType.PremiumCurrency);
				UICamera.Click(GameObject.Find("KeepPlayingButton"));
				Assert.Equal(dollars - game.KeepPlayingCost, Play.amount(PlayerResourceType.PremiumCurrency));
			}
			Play.until(() => named_bool("ScratchOff.ScratchFieldActive"), 20f, "the fields to tap");
			// Three fields tapped show their values, which are the ticket's points; a fourth tap shows nothing.
			ScratchOffField[] tapped = fields().Skip(round % 3).Take(4).ToArray();
			foreach (ScratchOffField field in tapped) Play.touch(field.gameObject);
			Assert.False(tapped[3].IsRevealed);
			points += tapped.Take(3).Sum(field => field.FieldValue);
			Assert.Equal(points, game.CurrentPointsEarned);
			Play.until(() => named_bool("ScratchOff.ShowInfoWidgetButtons"), 60f, "the replay options");
			// The points fill the tiers: past the first tier's 100 the chest goes up a tier and the bar counts on.
			int tier0 = ABVariables.SCRATCH_OFF_CHEST_POINT_REQUIREMENTS[0].Value;
			Assert.Equal(points >= tier0 ? 1 : 0, game.CurrentRewardTier);
			Assert.Equal(points >= tier0 ? points - tier0 : points, game.CurrentPointsTowardsNextTier);
			if (round == 0)
			{
				// After the first ticket the keep-playing prompt shows.
				Play.until(() => MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing, 5f, "the keep-playing prompt");
				Assert.Equal(414, MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorial.ResourceId.ID);
				Play.close_tutorial();
			}
		}
		Assert.Equal(1, game.CurrentRewardTier);
		// The tier reached: its chest, opened and claimed, spawns its coins on the machine.
		int on_field = MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count;
		UICamera.Click(GameObject.Find("ReplayOptions").transform.Find("ClaimButton").gameObject);
		Play.open_and_claim_chest("the chest screen");
		Play.until(() => !Menus.IsScreenLocked, 30f, "the rewards spawned");
		Assert.Equal(1, MonoBehaviourSingleton<RewardedChestManager>.Instance.get_chest(RewardedChestSource.ScratchOff, "Tier1").TimesCollected);
		Assert.True(MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count > on_field);
		Assert.False(ScratchOffManager.IsGameShowing);
		Assert.Equal(0, game.CurrentPointsEarned);
		// The next token launches the game again, and a new ticket counts from nothing.
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.ScratchOffTokens, 1, PlayerResourceChangeType.Debug);
		Play.until(() => dialogs.is_dialog_open("ScratchOffStart"), 20f, "the start dialog again");
		UICamera.Click(GameObject.Find("DialogScratchOffStart").transform.Find("PlayButton").gameObject);
		Play.until(() => named_bool("ScratchOff.ScratchFieldActive"), 20f, "the fields to tap again");
		foreach (ScratchOffField field in fields().Take(3)) Play.touch(field.gameObject);
		Assert.Equal(fields().Take(3).Sum(field => field.FieldValue), game.CurrentPointsEarned);
		// The cycle's first ticket is its scripted lucky one: the fields show the lucky values (50s).
		Assert.Equal(new[] { 50, 50, 50 }, fields().Take(3).Select(field => field.FieldValue));
		Play.until(() => named_bool("ScratchOff.ShowInfoWidgetButtons"), 60f, "the replay options");
		Assert.True(GameObject.Find("KeepPlayingButton") != null);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}
}
