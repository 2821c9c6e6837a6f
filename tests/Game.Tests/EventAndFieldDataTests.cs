using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The data that the crafting event, the Haunted machine's tutorials, the coin wave and the tutorial
/// prompts need, each run from the start with the player's input.
/// </summary>
public class EventAndFieldDataTests
{
	[Fact]
	public void a_coin_wave_lays_its_coins_on_the_field() { FreshStart.run(typeof(EventAndFieldDataTests), nameof(coin_wave), Play.new_data()); }

	public static object coin_wave(string data)
	{
		Play.start_to_machine(data);
		int coins = Play.basic_coins_on_field();
		Play.debug_menu("[Machine]", "Coin Wave");
		Play.frames(2);
		Assert.Equal(coins + 3, Play.basic_coins_on_field());
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void a_tutorial_prompt_takes_the_tap_over_the_drop_zone() { FreshStart.run(typeof(EventAndFieldDataTests), nameof(prompt_takes_the_tap), Play.new_data()); }

	public static object prompt_takes_the_tap(string data)
	{
		Play.start(data);
		Play.until_initialized();
		Play.frames(2);
		// A new player's first prompt pauses the game over the machine: a tap on the drop zone under it drops nothing.
		Assert.True(MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing);
		GameObject drop = MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject;
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		Play.touch(drop);
		Assert.Equal(coins, Play.amount(PlayerResourceType.PrimaryCurrency));
		// With the prompt closed, the same tap drops a coin.
		Play.close_tutorials();
		Play.touch(drop);
		Assert.Equal(coins - 1, Play.amount(PlayerResourceType.PrimaryCurrency));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void on_the_haunted_machine_from_the_select_screen_a_moon_coin_shows_its_prompt_which_closes_and_play_goes_on() { FreshStart.run(typeof(EventAndFieldDataTests), nameof(moon_coin), Play.new_data()); }

	public static object moon_coin(string data)
	{
		// The default app offers the Haunted machine on its select screen, and the machine's prompts with it.
		Play.start_to_machine(data);
		ReachByTapsTests.reach_unlock_level();
		ReachByTapsTests.select_machine("Haunted");
		Assert.Equal("Haunted", MachineProxy.CurrentMachineIdentifier);
		Coin moon = Coin.spawn(MachineProxy.CurrentMachine.get_coin_prefab_from_type("Moon"), new Vector3(0f, 0.3f, 0.5f), Quaternion.identity, Coin.CoinSpawnType.Normal);
		Play.enter_trigger(MachineProxy.CurrentMachine.GetComponentInChildren<DetectorCollection>(), moon);
		// The moon coin's prompt pauses play; a tap at once is too quick to close it.
		HauntedTutorialManager tutorials = MonoBehaviourSingleton<HauntedTutorialManager>.Instance;
		Play.until(() => tutorials.GetComponentInChildren<OnClickUseCallbackRegistry>() != null, 5f, "the moon coin's prompt");
		Assert.Equal(0f, Time.timeScale);
		GameObject ok = tutorials.GetComponentInChildren<OnClickUseCallbackRegistry>().gameObject;
		UICamera.Click(ok);
		Play.frames(1);
		Assert.Equal(0f, Time.timeScale);
		Play.frames(90);
		UICamera.Click(ok);
		Play.frames(2);
		Assert.Null(tutorials.GetComponentInChildren<OnClickUseCallbackRegistry>());
		Assert.Equal(1f, Time.timeScale);
		// Play goes on: a tap on the drop zone drops a coin.
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		Play.touch(MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject);
		Assert.Equal(coins - 1, Play.amount(PlayerResourceType.PrimaryCurrency));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void the_crafting_event_runs_its_phases_from_the_start()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(EventAndFieldDataTests), nameof(claim_a_crafting_chest), data);
		FreshStart.run(typeof(EventAndFieldDataTests), nameof(crafting_event_on), data);
		FreshStart.run(typeof(EventAndFieldDataTests), nameof(claim_the_event_tiers), data);
		// After the event's end date (stubs/Leanplum/LeanplumVariables.json), by the game's clock, its claim phase; after
		// its claim end date, it is over.
		File.WriteAllText(Path.Combine(data, "GCDateTime.txt"), "2100-01-01T12:00:00Z");
		Assert.Equal(EventContentManager.EventContentPhase.Claim.ToString(), FreshStart.run(typeof(EventAndFieldDataTests), nameof(crafting_event_phase), data));
		File.WriteAllText(Path.Combine(data, "GCDateTime.txt"), "2100-01-08T12:00:00Z");
		Assert.Equal(EventContentManager.EventContentPhase.Inactive.ToString(), FreshStart.run(typeof(EventAndFieldDataTests), nameof(crafting_event_phase), data));
	}

	/// <summary>A new player at the crafting level buys a chest with keys and claims it; the event waits for a returning player.</summary>
	public static object claim_a_crafting_chest(string data)
	{
		Play.start_to_machine(data);
		Play.reach_level(ABVariables.CRAFTING_SYSTEM_UNLOCK_LEVEL.Value);
		Play.close_tutorials();
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.CraftingItemCommon, 10, PlayerResourceChangeType.Debug);
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.CraftingItemUncommon, 10, PlayerResourceChangeType.Debug);
		UICamera.Click(Play.hud_button("CraftingButton"));
		Play.frames(2);
		UICamera.Click(MonoBehaviourSingleton<DialogManager>.Instance.get_dialog("CraftingScreen").transform.Find("BoostChestButton").gameObject);
		Play.open_and_claim_chest("the chest");
		Play.frames(120);
		Assert.Equal(EventContentManager.EventContentPhase.Inactive, CraftingEventManager.Instance.CurrentPhase);
		Assert.Equal(0, Debug.ExceptionCount);
		Engine.Quit();
		return null;
	}

	/// <summary>
	/// Back on the same day: the event goes through its preview to its active phase, its prompts lead through the
	/// crafting screen, and the debug menu's "Set Date Range to Today" keeps it on until the day ends.
	/// </summary>
	public static object crafting_event_on(string data)
	{
		var phases = new List<EventContentManager.EventContentPhase>();
		CraftingEventManager.on_phase_changed_event += () => phases.Add(CraftingEventManager.Instance.CurrentPhase);
		Play.start_to_machine(data);
		CraftingEventManager crafting_event = CraftingEventManager.Instance;
		Assert.Equal(new[] { EventContentManager.EventContentPhase.Preview, EventContentManager.EventContentPhase.Active }, phases);
		Assert.Equal(AssetBundleType.CraftingEventFrostCoin, crafting_event.CurrentThemeType);
		Assert.True(crafting_event.HasShownEventTutorial);
		Play.debug_menu("[Game Systems]", "[Crafting]", "[Crafting Event]", "Set Date Range to Today");
		Play.frames(120);
		Assert.Equal(GCDateTime.Today.AddDays(1).AddSeconds(-1), crafting_event.EndDate);
		Assert.Equal(EventContentManager.EventContentPhase.Active, crafting_event.CurrentPhase);
		Assert.Equal(0, Debug.ExceptionCount);
		Engine.Quit();
		return null;
	}

	/// <summary>
	/// The player buys the event's two tier chests with keys on the crafting screen and claims each: the keys are spent,
	/// the chest's coins and prize land, and the chest flies to the event's bar, after which the screen takes taps again
	/// (the back button too). The second tier brings the grand prize dialog, which unlocks the frost coin.
	/// </summary>
	public static object claim_the_event_tiers(string data)
	{
		Play.start_to_machine(data);
		CraftingEventManager crafting_event = CraftingEventManager.Instance;
		GameObject frost_coin = MachineProxy.CurrentMachine.get_coin_prefab_from_type("InstantBoostFrost");
		Assert.False(FeaturePrerequisite.are_feature_prerequisites_met(frost_coin));
		UICamera.Click(Play.hud_button("CraftingButton"));
		Play.frames(2);
		claim_event_tier(3, 2, 0, 20, 40);
		Assert.False(crafting_event.ChestPurchaseBusy);
		Assert.Null(GameObject.Find("DialogCraftingEventGrandPrize"));
		claim_event_tier(5, 3, 1, 40, 80);
		Play.until(() => GameObject.Find("DialogCraftingEventGrandPrize") != null, 5f, "the grand prize dialog");
		Assert.True(FeaturePrerequisite.are_feature_prerequisites_met(frost_coin));
		UICamera.Click(GameObject.Find("DialogCraftingEventGrandPrize").transform.Find("CloseButton").gameObject);
		Play.frames(2);
		Assert.False(crafting_event.ChestPurchaseBusy);
		Assert.True(MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.AreHardwareButtonsEnabled);
		Assert.True(MonoBehaviourSingleton<CraftingManager>.Instance.CraftingScreenShowing);
		UICamera.Click(MonoBehaviourSingleton<DialogManager>.Instance.get_dialog("CraftingScreen").transform.Find("CloseButton").gameObject);
		Play.frames(2);
		Assert.Equal(0, MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs);
		Assert.Equal(0, Debug.ExceptionCount);
		Engine.Quit();
		return null;
	}

	/// <summary>The player, given the tier's keys, taps the event chest on the crafting screen, opens and claims it.</summary>
	private static void claim_event_tier(int event_keys, int common_keys, int uncommon_keys, int coins_min, int coins_max)
	{
		PlayerResourceManager resources = MonoBehaviourSingleton<PlayerResourceManager>.Instance;
		resources.add_amount(PlayerResourceType.CraftingItemSpecialEvent, event_keys, PlayerResourceChangeType.Debug);
		resources.add_amount(PlayerResourceType.CraftingItemCommon, common_keys, PlayerResourceChangeType.Debug);
		resources.add_amount(PlayerResourceType.CraftingItemUncommon, uncommon_keys, PlayerResourceChangeType.Debug);
		int[] keys = held_keys();
		int coins = Play.basic_coins_on_field();
		int prizes = MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count(i => i is ItemTypePrize);
		UICamera.Click(MonoBehaviourSingleton<DialogManager>.Instance.get_dialog("CraftingScreen").transform.Find("SpecialEventChestButton").gameObject);
		Assert.Equal(new[] { keys[0] - event_keys, keys[1] - common_keys, keys[2] - uncommon_keys }, held_keys());
		Play.open_and_claim_chest("the event chest");
		Play.frames(2);
		Assert.False(MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.AreHardwareButtonsEnabled);
		RewardedChestManager chests = MonoBehaviourSingleton<RewardedChestManager>.Instance;
		Play.until(() => MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.AreHardwareButtonsEnabled && !chests.RewardsAreSpawning && !chests.HasPendingRewards, 10f, "the event chest claimed");
		Assert.InRange(Play.basic_coins_on_field() - coins, coins_min, coins_max);
		Assert.Equal(prizes + 1, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count(i => i is ItemTypePrize));
	}

	private static int[] held_keys()
	{
		return new[] { Play.amount(PlayerResourceType.CraftingItemSpecialEvent), Play.amount(PlayerResourceType.CraftingItemCommon), Play.amount(PlayerResourceType.CraftingItemUncommon) };
	}

	public static object crafting_event_phase(string data)
	{
		Play.start_to_machine(data);
		Play.frames(120);
		Assert.Equal(0, Debug.ExceptionCount);
		return CraftingEventManager.Instance.CurrentPhase.ToString();
	}
}
