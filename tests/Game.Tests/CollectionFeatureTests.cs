using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Prizes and collections, puzzles, premium items and powers, boosts, crafting, seasonal content, from the start.
/// </summary>
public class CollectionFeatureTests
{
	private static T[] on_field<T>() where T : ItemCollectable { return MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.OfType<T>().ToArray(); }

	private static Component pit() { return MachineProxy.CurrentMachine.GetComponentInChildren<DetectorCollection>(); }

	private static DialogManager dialogs() { return MonoBehaviourSingleton<DialogManager>.Instance; }

	/// <summary>A HUD bonus button, then the button of the confirmation dialog that it opens.</summary>
	private static void buy_from_hud(string item) { Play.buy(Play.hud_button(item + "Button")); }

	[Fact]
	public void puzzles_unlock_at_their_level_pieces_fill_the_board_a_full_board_pays_and_no_piece_is_sold_when_none_can_drop() { FreshStart.run(typeof(CollectionFeatureTests), nameof(puzzles), Play.new_data()); }

	public static object puzzles(string data)
	{
		Play.start_to_machine(data);
		PuzzleManager puzzles = MonoBehaviourSingleton<PuzzleManager>.Instance;
		// Below their level no piece can drop: the HUD's puzzle piece button is off and sells nothing.
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, 10, PlayerResourceChangeType.Debug);
		UICamera.Click(Play.hud_button("PuzzlePieceButton"));
		Play.frames(2);
		Assert.False(dialogs().is_dialog_open("BonusItemConfirmation"));
		// Below their level the puzzles button of the prize screen shows the locked dialog.
		UICamera.Click(Play.hud_button("PrizesButton"));
		Play.frames(2);
		UICamera.Click(GameObject.Find("PrizeScreen").transform.Find("PuzzlesButton").gameObject);
		Play.frames(2);
		Assert.True(dialogs().is_dialog_open("PuzzlesLocked"));
		Assert.NotEqual(ScreenType.Puzzle, Menus.CurrentScreen);
		Menus.set_screen(ScreenType.Main);
		Play.frames(2);
		// The unlock drops the first piece of the first board; the pit collects it into the board and the puzzle screen opens.
		Play.reach_level(ABVariables.PUZZLE_UNLOCK_LEVEL.Value);
		ItemTypePuzzle first = Assert.Single(on_field<ItemTypePuzzle>());
		Assert.Equal("coindozer", first.GroupId);
		Play.enter_trigger(pit(), first);
		Play.frames(2);
		PuzzleBoard board = puzzles.get_board("coindozer");
		Assert.Equal(1, board.NumPiecesCollected);
		Assert.Equal(ScreenType.Puzzle, Menus.CurrentScreen);
		Transform screen = GameObject.Find("PuzzleScreenRedBrick").transform;
		UICamera.Click(screen.Find("Piece1Button").gameObject);
		Assert.True(dialogs().is_dialog_open("PuzzleInfo"));
		UICamera.Click(dialogs().get_dialog("PuzzleInfo").transform.Find("CloseButton").gameObject);
		Play.frames(30);
		Assert.False(dialogs().is_dialog_open("PuzzleInfo"));
		UICamera.Click(screen.Find("CloseButton").gameObject);
		Play.frames(2);
		Assert.Equal(ScreenType.Main, Menus.CurrentScreen);
		// Pieces bought with dozer dollars from the HUD, each collected; the last fills the board, which pays.
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		int xp = MonoBehaviourSingleton<Progression>.Instance.CurrentXP;
		for (int piece = 2; piece <= 3; piece++)
		{
			int dollars = Play.amount(PlayerResourceType.PremiumCurrency);
			buy_from_hud("PuzzlePiece");
			Assert.True(Play.amount(PlayerResourceType.PremiumCurrency) < dollars);
			ItemTypePuzzle bought = Assert.Single(on_field<ItemTypePuzzle>());
			Assert.Equal(piece.ToString(), bought.ItemId);
			Play.enter_trigger(pit(), bought);
			Play.frames(2);
			Menus.set_screen(ScreenType.Main);
			Play.frames(2);
		}
		Assert.True(board.IsComplete);
		Assert.Equal(coins + 200, Play.amount(PlayerResourceType.PrimaryCurrency));
		Assert.Equal(xp + 50, MonoBehaviourSingleton<Progression>.Instance.CurrentXP);
		// With the board done and the next one locked, no piece can drop: the button is off again.
		UICamera.Click(Play.hud_button("PuzzlePieceButton"));
		Play.frames(2);
		Assert.False(dialogs().is_dialog_open("BonusItemConfirmation"));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	private static Coin[] dropped_coins()
	{
		return on_field<Coin>().Where(c => c.SpawnType == Coin.CoinSpawnType.Normal && c.GroupId == "Basic").ToArray();
	}

	[Fact]
	public void a_prize_from_play_is_collected_sold_once_a_full_set_raises_the_line_and_its_tier_upgrade_is_refused_until_the_sets_are_there_then_paid() { FreshStart.run(typeof(CollectionFeatureTests), nameof(prizes), Play.new_data()); }

	public static object prizes(string data)
	{
		Play.start_to_machine(data);
		Collection line = MonoBehaviourSingleton<CollectionsManager>.Instance.find_collection_by_identifier("Trinkets");
		// A run of coins into the pit earns the special drop, whose first turn is a prize.
		GameObject drop = MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject;
		for (int i = 0; i < 6; i++) Play.touch(drop, 0.1f * i - 0.25f);
		foreach (Coin coin in dropped_coins()) Play.enter_trigger(pit(), coin);
		Play.until(() => on_field<ItemTypePrize>().Length == 1, 5f, "a prize from the special drop");
		ItemTypePrize prize = on_field<ItemTypePrize>()[0];
		int index = line.get_index_from_item_id(prize.ItemId);
		int xp = MonoBehaviourSingleton<Progression>.Instance.CurrentXP;
		Play.enter_trigger(pit(), prize);
		Play.frames(2);
		Assert.Equal(1, line.get_prize_count(index));
		Assert.True(MonoBehaviourSingleton<Progression>.Instance.CurrentXP > xp);
		// The prize screen from the HUD: the prize is selected and sold for its value; a second sale, with none held, is refused.
		Play.frames(30);
		UICamera.Click(Play.hud_button("PrizesButton"));
		Play.until(() => GameObject.Find("PrizeScreen") != null, 2f, "the prize screen");
		Transform screen = GameObject.Find("PrizeScreen").transform;
		Transform row = screen.GetComponentsInChildren<WidgetCollectionsPrizeLine>().Single(w => w.PrizeLineIdentifier == "Trinkets").transform;
		UICamera.Click(row.Find("Prize" + (index + 1) + "Button").gameObject);
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		UICamera.Click(screen.Find("InfoBox/SellButton").gameObject);
		Assert.Equal(coins + prize.SellValue, Play.amount(PlayerResourceType.PrimaryCurrency));
		Assert.Equal(0, line.get_prize_count(index));
		UICamera.Click(screen.Find("InfoBox/SellButton").gameObject);
		Assert.Equal(coins + prize.SellValue, Play.amount(PlayerResourceType.PrimaryCurrency));
		Play.frames(30);
		UICamera.Click(screen.Find("CloseButton").gameObject);
		Play.frames(2);
		Assert.Equal(ScreenType.Main, Menus.CurrentScreen);
		// One of each prize in the pit: the set is complete, the line's bonus rises and the prize screen opens on it.
		for (int i = 0; i < line.ItemPrefabs.Length; i++)
		{
			GameObject spawned = MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_specific_prize("Trinkets", i, CollectionsManager.PrizeSpawnType.Debug, true);
			Play.enter_trigger(pit(), spawned.GetComponent<ItemTypePrize>());
		}
		Play.frames(2);
		Assert.Equal(1, MonoBehaviourSingleton<BonusSystem>.Instance.get_bonus_level("CoinShower"));
		Play.until(() => Menus.CurrentScreen == ScreenType.Prize, 2f, "the prize screen opens on the new tier");
		Play.frames(60);
		Assert.Equal("Tier 1 of 3 unlocked!", CollectionsManagerUI.RewardUnlockedPopupText);
		// The tier upgrade asks for as many sets as the tier's limit: with one, the line's upgrade button is off.
		row = GameObject.Find("PrizeScreen").GetComponentsInChildren<WidgetCollectionsPrizeLine>().Single(w => w.PrizeLineIdentifier == "Trinkets").transform;
		UICamera.Click(row.Find("UpgradeButton").gameObject);
		Assert.False(dialogs().is_dialog_open("PrizeTierUpgrade"));
		// The info box of a selected prize opens the tier dialog, which shows what the tier asks; its upgrade is off too.
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, ABVariables.PREMIUM_CURRENCY_COST_PRIZE_LINE_TIER_UNLOCK.Value, PlayerResourceChangeType.Debug);
		int dollars = Play.amount(PlayerResourceType.PremiumCurrency);
		UICamera.Click(row.Find("Prize1Button").gameObject);
		UICamera.Click(GameObject.Find("PrizeScreen").transform.Find("InfoBox/UpgradeButton").gameObject);
		Transform tiers = dialogs().get_dialog("PrizeTierUpgrade").transform;
		UICamera.Click(tiers.Find("UpgradeButton").gameObject);
		Assert.Equal(dollars, Play.amount(PlayerResourceType.PremiumCurrency));
		UICamera.Click(tiers.Find("CloseButton").gameObject);
		Play.frames(30);
		// With the sets the limit asks for, the line's button opens the tier dialog, whose upgrade takes its dozer dollars and raises the tier.
		for (int set = 1; set < line.TierLimit; set++)
			for (int i = 0; i < line.ItemPrefabs.Length; i++)
				Play.enter_trigger(pit(), MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_specific_prize("Trinkets", i, CollectionsManager.PrizeSpawnType.Debug, true).GetComponent<ItemTypePrize>());
		Play.frames(60);
		row = GameObject.Find("PrizeScreen").GetComponentsInChildren<WidgetCollectionsPrizeLine>().Single(w => w.PrizeLineIdentifier == "Trinkets").transform;
		UICamera.Click(row.Find("UpgradeButton").gameObject);
		Assert.True(dialogs().is_dialog_open("PrizeTierUpgrade"));
		UICamera.Click(dialogs().get_dialog("PrizeTierUpgrade").transform.Find("UpgradeButton").gameObject);
		Assert.Equal(dollars - ABVariables.PREMIUM_CURRENCY_COST_PRIZE_LINE_TIER_UNLOCK.Value, Play.amount(PlayerResourceType.PremiumCurrency));
		Assert.Equal(1, line.Tier);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	/// <summary>
	/// The sets that the Trinkets line's tier limit asks for fall into the pit, the prize screen opens on the line, and
	/// its upgrade is paid; returns the screen's info box, which then shows the line's tier.
	/// </summary>
	private static Transform upgrade_trinkets_tier(string data)
	{
		Play.start_to_machine(data);
		Collection line = MonoBehaviourSingleton<CollectionsManager>.Instance.find_collection_by_identifier("Trinkets");
		for (int set = 0; set < line.TierLimit; set++)
			for (int i = 0; i < line.ItemPrefabs.Length; i++)
				Play.enter_trigger(pit(), MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_specific_prize("Trinkets", i, CollectionsManager.PrizeSpawnType.Debug, true).GetComponent<ItemTypePrize>());
		Play.until(() => Menus.CurrentScreen == ScreenType.Prize, 2f, "the prize screen");
		Play.frames(60);
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, ABVariables.PREMIUM_CURRENCY_COST_PRIZE_LINE_TIER_UNLOCK.Value, PlayerResourceChangeType.Debug);
		Transform screen = GameObject.Find("PrizeScreen").transform;
		UICamera.Click(screen.GetComponentsInChildren<WidgetCollectionsPrizeLine>().Single(w => w.PrizeLineIdentifier == "Trinkets").transform.Find("UpgradeButton").gameObject);
		UICamera.Click(dialogs().get_dialog("PrizeTierUpgrade").transform.Find("UpgradeButton").gameObject);
		Play.frames(30);
		Assert.Equal(1, line.Tier);
		return screen.Find("InfoBox");
	}

	/// <summary>The player closes the prize screen; the prizes bought come onto the machine.</summary>
	private static ItemTypePrize[] close_prize_screen_for_prizes()
	{
		UICamera.Click(GameObject.Find("PrizeScreen").transform.Find("CloseButton").gameObject);
		Play.frames(5 * 60);
		return on_field<ItemTypePrize>().Where(prize => prize.GroupId == "Trinkets").ToArray();
	}

	[Fact]
	public void after_a_tier_upgrade_the_info_box_sells_a_spawn_of_the_lines_prizes_once_for_its_dollars_and_refuses_it_at_too_few() { FreshStart.run(typeof(CollectionFeatureTests), nameof(prize_spawn_bought), Play.new_data()); }

	public static object prize_spawn_bought(string data)
	{
		GameObject buy = upgrade_trinkets_tier(data).Find("PrizelineSpawnPurchaseButton").gameObject;
		int cost = MonoBehaviourSingleton<CollectionsManager>.Instance.find_collection_by_identifier("Trinkets").PrizelineSpawnPremiumCost;
		// With fewer dollars than the offer's cost, the not-enough-currency dialog opens and nothing is taken.
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PremiumCurrency, Play.amount(PlayerResourceType.PremiumCurrency), PlayerResourceChangeType.Debug);
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, cost - 1, PlayerResourceChangeType.Debug);
		UICamera.Click(buy);
		Play.frames(2);
		Assert.Equal(cost - 1, Play.amount(PlayerResourceType.PremiumCurrency));
		UICamera.Click(dialogs().get_dialog("NotEnoughCurrency").transform.Find("CloseButton").gameObject);
		Play.frames(30);
		// With enough for two, the offer is bought once: a second tap takes nothing.
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, cost + 1, PlayerResourceChangeType.Debug);
		UICamera.Click(buy);
		UICamera.Click(buy);
		Assert.Equal(cost, Play.amount(PlayerResourceType.PremiumCurrency));
		// Once the screen is closed, the line's prizes, the rare one too, drop onto the machine.
		Assert.Contains(close_prize_screen_for_prizes(), prize => prize.Rarity == Rarity.Rare);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void after_a_tier_upgrade_the_info_box_gives_a_spawn_of_the_lines_prizes_for_a_video_which_offline_is_refused_and_once_used_stays_used_after_a_restart()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(CollectionFeatureTests), nameof(prize_spawn_video), data);
		FreshStart.run(typeof(CollectionFeatureTests), nameof(prize_spawn_used), data);
	}

	public static object prize_spawn_video(string data)
	{
		GameObject video = upgrade_trinkets_tier(data).Find("PrizelineSpawnVideoButton").gameObject;
		// Offline, the button asks for no video; the offer stays.
		Application.internetReachability = NetworkReachability.NotReachable;
		UICamera.Click(video);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Play.frames(3 * 60);
		Assert.True(MonoBehaviourSingleton<CollectionsManager>.Instance.find_collection_by_identifier("Trinkets").IsPrizeSpawnOfferActive);
		// Online, the video plays to its end; the offer is used, and once the screen is closed the line's prizes but
		// the rare one drop onto the machine.
		UICamera.Click(video);
		Play.until(() => !MonoBehaviourSingleton<CollectionsManager>.Instance.find_collection_by_identifier("Trinkets").IsPrizeSpawnOfferActive, 5f, "the video's end");
		ItemTypePrize[] prizes = close_prize_screen_for_prizes();
		Assert.NotEmpty(prizes);
		Assert.DoesNotContain(prizes, prize => prize.Rarity == Rarity.Rare);
		Engine.Pause(true);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	/// <summary>After a restart, the line's info box keeps the used offer's buttons off.</summary>
	public static object prize_spawn_used(string data)
	{
		Play.start_to_machine(data);
		UICamera.Click(Play.hud_button("PrizesButton"));
		Play.until(() => GameObject.Find("PrizeScreen") != null, 2f, "the prize screen");
		Transform screen = GameObject.Find("PrizeScreen").transform;
		UICamera.Click(screen.GetComponentsInChildren<WidgetCollectionsPrizeLine>().Single(w => w.PrizeLineIdentifier == "Trinkets").transform.Find("Prize1Button").gameObject);
		Play.frames(2);
		Assert.False(screen.Find("InfoBox/PrizelineSpawnVideoButton").GetComponent<Collider>().enabled);
		Assert.False(screen.Find("InfoBox/PrizelineSpawnPurchaseButton").GetComponent<Collider>().enabled);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void each_hud_bonus_button_buys_its_power_which_acts_on_the_machine_and_too_few_dollars_buy_nothing() { FreshStart.run(typeof(CollectionFeatureTests), nameof(premium_items), Play.new_data()); }

	public static object premium_items(string data)
	{
		Play.start_to_machine(data);
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, 10, PlayerResourceChangeType.Debug);
		// A coin shower: its coins rain on the field.
		int dollars = Play.amount(PlayerResourceType.PremiumCurrency);
		int coins_on_field = on_field<Coin>().Length;
		buy_from_hud("CoinShower");
		Assert.Equal(dollars - ABVariables.PREMIUM_CURRENCY_COST_COIN_SHOWER.Value, Play.amount(PlayerResourceType.PremiumCurrency));
		Play.frames(300);
		Assert.True(on_field<Coin>().Length > coins_on_field + 5);
		// Coin walls: the machine's walls rise.
		buy_from_hud("CoinWalls");
		Play.frames(60);
		Assert.All(MachineProxy.CurrentMachine.GetComponentsInChildren<CoinWall>(true), wall => Assert.NotEqual(CoinWall.WallState.FullyLowered, wall.CoinWallState));
		// The prize box: a prize drops.
		buy_from_hud("PrizeBox");
		Play.until(() => on_field<ItemTypePrize>().Length == 1, 10f, "a prize from the box");
		// Too few dollars left for a giant coin: nothing is spent and no giant coin drops.
		dollars = Play.amount(PlayerResourceType.PremiumCurrency);
		Assert.True(dollars < ABVariables.PREMIUM_CURRENCY_COST_GIANT_COIN.Value);
		buy_from_hud("GiantCoin");
		Play.frames(120);
		Assert.Equal(dollars, Play.amount(PlayerResourceType.PremiumCurrency));
		Assert.DoesNotContain(on_field<Coin>(), coin => coin.GroupId == "Giant");
		// Two showers at once, the shorter started last: the giant coin shower boost (from the tester's debug menu), then a
		// coin shower. Once the short one has ended, the HUD's machine button (at its level, the dialogs of the refused
		// purchase closed) changes the machine, which stops the other: no shower coin falls on the next machine.
		UICamera.Click(dialogs().get_dialog("NotEnoughCurrency").transform.Find("CloseButton").gameObject);
		Play.frames(30);
		UICamera.Click(dialogs().get_dialog("BonusItemConfirmation").transform.Find("CancelButton").gameObject);
		ReachByTapsTests.reach_unlock_level();
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, 10, PlayerResourceChangeType.Debug);
		Play.debug_menu("[Effects]", "[Instant Boosts]", "GiantCoinShower", "Trigger");
		buy_from_hud("CoinShower");
		Play.frames(90);
		UICamera.Click(Play.hud_button("MachineButton"));
		Assert.NotEqual("RedBrick", MachineProxy.CurrentMachineIdentifier);
		Play.frames(180);
		Assert.DoesNotContain(on_field<Coin>(), coin => coin.SpawnType == Coin.CoinSpawnType.ShowerEffect);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void boost_coins_in_the_pit_start_a_boost_a_second_stacks_and_it_ends_on_time_with_its_effect() { FreshStart.run(typeof(CollectionFeatureTests), nameof(boosts), Play.new_data()); }

	public static object boosts(string data)
	{
		Play.start_to_machine(data);
		TimedBoostMultiplier shake_boost = (TimedBoostMultiplier)BoostManager.get_timed_boost(BoostType.TimedBoostMultiplierShakePoints);
		GameObject drop = MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject;
		for (int i = 0; i < 3; i++) Play.touch(drop, 0.2f * i - 0.2f);
		GameObject prefab = MachineProxy.CurrentMachine.get_coin_prefab_from_type("TimedBoostMultiplierShakePoints");
		Coin[] boost_coins = dropped_coins().Take(3).Select(c => CoinConverter.convert_coin_to_special(c, prefab, false, Coin.CoinSpawnType.Reward)).ToArray();
		// A boost coin lost in the gutter starts nothing.
		Play.enter_trigger(MachineProxy.CurrentMachine.GetComponentInChildren<DetectorGutter>(), boost_coins[0]);
		Play.frames(2);
		Assert.False(shake_boost.IsActive);
		// One in the pit turns the boost on for its time, doubling the shake meter's fill; a second one stacks its time.
		Play.enter_trigger(pit(), boost_coins[1]);
		Play.frames(2);
		Assert.True(shake_boost.IsActive);
		Assert.Equal(shake_boost.Factor, shake_boost.ActiveFactor);
		Play.enter_trigger(pit(), boost_coins[2]);
		Play.frames(2);
		Assert.True(shake_boost.SecondsRemaining > shake_boost.DefaultSecondsToAdd * 1.9f);
		// The boosts dialog from the HUD, and from it the screen of the active boosts.
		UICamera.Click(Play.hud_button("BonusItemsButton"));
		Play.frames(2);
		Assert.True(dialogs().is_dialog_open("BonusItems"));
		UICamera.Click(dialogs().get_dialog("BonusItems").transform.Find("ActiveBoostsButton").gameObject);
		Play.frames(2);
		Assert.True(dialogs().is_dialog_open("ActiveBoosts"));
		Assert.Contains(dialogs().get_dialog("ActiveBoosts").GetComponentsInChildren<WidgetActiveBoost>(), row => row.Data is SortableActiveBoost b && b.TimedBoost == shake_boost);
		UICamera.Click(dialogs().get_dialog("ActiveBoosts").transform.Find("CloseButton").gameObject);
		Play.frames(2);
		// Time runs out: the boost ends and the meter fills at its own rate again.
		float seconds = shake_boost.SecondsRemaining;
		Time.fixedDeltaTime = Time.maximumDeltaTime = Engine.FrameStep = 5f;
		Play.frames((int)(seconds / Engine.FrameStep) - 2);
		Assert.True(shake_boost.IsActive);
		Play.frames(4);
		Assert.False(shake_boost.IsActive);
		Assert.Equal(1f, shake_boost.ActiveFactor);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void crafting_opens_at_its_level_goblets_trade_for_keys_and_keys_buy_a_boost_chest_that_gives_a_boost_and_the_boost_of_the_day() { FreshStart.run(typeof(CollectionFeatureTests), nameof(crafting), Play.new_data()); }

	public static object crafting(string data)
	{
		Play.start_to_machine(data);
		CraftingManager crafting = MonoBehaviourSingleton<CraftingManager>.Instance;
		// Below its level the crafting button opens nothing.
		UICamera.Click(Play.hud_button("CraftingButton"));
		Play.frames(2);
		Assert.False(crafting.CraftingScreenShowing);
		Play.reach_level(ABVariables.CRAFTING_SYSTEM_UNLOCK_LEVEL.Value);
		Play.close_tutorials();
		UICamera.Click(Play.hud_button("CraftingButton"));
		Play.frames(2);
		Assert.True(crafting.CraftingScreenShowing);
		Transform screen = dialogs().get_dialog("CraftingScreen").transform;
		// No crafting event is on: its chest buys nothing.
		UICamera.Click(screen.Find("SpecialEventChestButton").gameObject);
		Assert.Null(GameObject.Find("RewardedChestScreen"));
		// Goblets (the offer wall's treasures) trade for keys of their rarity; a rare goblet that is not held trades for nothing.
		KompuGacha gacha = MonoBehaviourSingleton<KompuGacha>.Instance;
		gacha.add_treasure_debug(KompuGacha.Treasure.Common, 2, true);
		gacha.add_treasure_debug(KompuGacha.Treasure.Uncommon, 1, true);
		UICamera.Click(screen.Find("TradeCommonGobletButton").gameObject);
		UICamera.Click(screen.Find("TradeCommonGobletButton").gameObject);
		UICamera.Click(screen.Find("TradeUncommonGobletButton").gameObject);
		UICamera.Click(screen.Find("TradeRareGobletButton").gameObject);
		Assert.Equal(new[] { 2, 1, 0 }, new[] { Play.amount(PlayerResourceType.CraftingItemCommon), Play.amount(PlayerResourceType.CraftingItemUncommon), Play.amount(PlayerResourceType.CraftingItemRare) });
		Assert.Equal(0, gacha.CommonCount + gacha.UncommonCount);
		// The keys buy a boost chest, which opens to show its reward; a second chest with no keys left is refused.
		UICamera.Click(screen.Find("BoostChestButton").gameObject);
		Assert.Equal(0, Play.amount(PlayerResourceType.CraftingItemCommon) + Play.amount(PlayerResourceType.CraftingItemUncommon));
		UICamera.Click(screen.Find("BoostChestButton").gameObject);
		Play.open_and_claim_chest("the chest");
		Play.frames(120);
		// More coins than the field takes at once: the dozer-full dialog, which the player closes to take them anyway.
		if (dialogs().is_dialog_open("DozerFull")) UICamera.Click(dialogs().get_dialog("DozerFull").transform.Find("CloseButton").gameObject);
		Play.frames(2);
		Assert.Equal(0, MonoBehaviourSingleton<RewardedChestManager>.Instance.TotalPendingRewards);
		// The boost chest holds a boost coin, which in the pit starts its boost.
		Coin boost_coin = Assert.Single(on_field<Coin>(), coin => coin.SpawnType == Coin.CoinSpawnType.RewardedChest);
		Play.enter_trigger(pit(), boost_coin);
		Play.frames(2);
		Assert.True(BoostManager.get_timed_boost((BoostType)System.Enum.Parse(typeof(BoostType), boost_coin.GroupId)).IsActive);
		// The boost of the day, bought with keys, is given as the crafting screen closes.
		give_keys();
		crafting.show_crafting_screen();
		Play.frames(2);
		int common = Play.amount(PlayerResourceType.CraftingItemCommon);
		UICamera.Click(dialogs().get_dialog("CraftingScreen").transform.Find("BoostOfTheDayButton").gameObject);
		Assert.True(Play.amount(PlayerResourceType.CraftingItemCommon) < common);
		UICamera.Click(dialogs().get_dialog("CraftingScreen").transform.Find("CloseButton").gameObject);
		Play.frames(30);
		BoostBase boost = CraftingManager.BoostOfTheDay.CurrentBoost;
		if (boost is TimedBoostBase) Assert.True(((TimedBoostBase)boost).IsActive);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void two_chests_bought_at_once_show_one_after_the_other_pay_out_once_the_dozer_full_dialog_closes_and_later_chests_open() { FreshStart.run(typeof(CollectionFeatureTests), nameof(two_chests_at_once), Play.new_data()); }

	/// <summary>Keys enough for a boost chest or the boost of the day, given as a debug change.</summary>
	private static void give_keys()
	{
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.CraftingItemCommon, 20, PlayerResourceChangeType.Debug);
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.CraftingItemUncommon, 10, PlayerResourceChangeType.Debug);
	}

	/// <summary>From the start to the crafting system's level, its prompts tapped away.</summary>
	private static void to_crafting_level(string data)
	{
		Play.start_to_machine(data);
		Play.reach_level(ABVariables.CRAFTING_SYSTEM_UNLOCK_LEVEL.Value);
		Play.close_tutorials();
	}

	/// <summary>The player opens the crafting screen from the HUD and taps the boost chest as many times as given.</summary>
	private static void tap_boost_chest(int taps)
	{
		UICamera.Click(Play.hud_button("CraftingButton"));
		Play.frames(2);
		for (int i = 0; i < taps; i++) UICamera.Click(dialogs().get_dialog("CraftingScreen").transform.Find("BoostChestButton").gameObject);
	}

	public static object two_chests_at_once(string data)
	{
		to_crafting_level(data);
		give_keys();
		RewardedChestManager chests = MonoBehaviourSingleton<RewardedChestManager>.Instance;
		// A first chest, bought alone and paid out: the two that follow are not the player's first, whose claim closes the
		// crafting screen.
		tap_boost_chest(1);
		Play.open_and_claim_chest("the first chest");
		Play.frames(2);
		if (dialogs().is_dialog_open("DozerFull")) UICamera.Click(dialogs().get_dialog("DozerFull").transform.Find("CloseButton").gameObject);
		Play.until(() => chests.TotalPendingRewards == 0 && !chests.RewardsAreSpawning, 30f, "the first chest paid");
		// Two chests with two quick taps show one after the other; their rewards, more than the field takes at once,
		// wait for the dozer-full dialog, whose close pays them.
		tap_boost_chest(2);
		Play.open_and_claim_chest("the first of two chests");
		Play.open_and_claim_chest("the second of two chests");
		Play.frames(2);
		Assert.True(dialogs().is_top_dialog("DozerFull"));
		UICamera.Click(dialogs().get_dialog("DozerFull").transform.Find("CloseButton").gameObject);
		Play.until(() => chests.TotalPendingRewards == 0 && !chests.RewardsAreSpawning, 30f, "the two chests paid");
		Assert.False(dialogs().is_dialog_open("DozerFull"));
		tap_boost_chest(1);
		Play.until(() => GameObject.Find("RewardedChestScreen") != null, 10f, "a later chest");
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void the_jackpot_sequence_as_boost_of_the_day_plays_with_the_plow_off_drops_its_chute_rewards_and_ends_with_it_running_again()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(CollectionFeatureTests), nameof(jackpot_sequence_of_the_day), data);
		FreshStart.run(typeof(CollectionFeatureTests), nameof(jackpot_sequence), data);
	}

	/// <summary>
	/// A player on the Jackpot machine whose day's boost is the jackpot sequence (written into the save after the
	/// game's own values).
	/// </summary>
	public static object jackpot_sequence_of_the_day(string data)
	{
		Play.start_to_machine(data);
		ReachByTapsTests.reach_unlock_level();
		ReachByTapsTests.select_machine("Jackpot");
		return jackpot_sequence_saved_as_boost_of_the_day();
	}

	/// <summary>The same on RedBrick, the first machine, at the crafting level.</summary>
	public static object jackpot_sequence_of_the_day_elsewhere(string data)
	{
		to_crafting_level(data);
		return jackpot_sequence_saved_as_boost_of_the_day();
	}

	private static object jackpot_sequence_saved_as_boost_of_the_day()
	{
		Main.on_before_save_event += () => SaveSystemHelper.set_string("CraftingSystem.BoostOfTheDay.CurrentBoostID", "InstantBoostJackpotSequence");
		Engine.Pause(true);
		return null;
	}

	/// <summary>The player buys the day's boost, the jackpot sequence, with keys on the crafting screen, then closes it.</summary>
	private static void buy_jackpot_sequence()
	{
		give_keys();
		UICamera.Click(Play.hud_button("CraftingButton"));
		Play.frames(2);
		Assert.IsType<InstantBoostJackpotSequence>(CraftingManager.BoostOfTheDay.CurrentBoost);
		UICamera.Click(dialogs().get_dialog("CraftingScreen").transform.Find("BoostOfTheDayButton").gameObject);
		UICamera.Click(dialogs().get_dialog("CraftingScreen").transform.Find("CloseButton").gameObject);
	}

	public static object jackpot_sequence(string data)
	{
		Play.start_to_machine(data);
		buy_jackpot_sequence();
		// The sequence stops the plow while its rewards drop from the slot machine's chute; once they have, the camera
		// comes back, the plow runs again, and after the spin button's prompt, tapped away, the sequence ends.
		JackpotEffect jackpot = MonoBehaviourSingleton<JackpotEffect>.Instance;
		Play.until(() => MachineProxy.CurrentMachine.Plow.Disabled, 10f, "the plow stopped");
		Play.until(() => !MachineProxy.CurrentMachine.Plow.Disabled, 30f, "the plow running again");
		Assert.Contains(on_field<Coin>(), coin => coin.GroupId == "ChipStack" && coin.ItemId == "4");
		Play.until(() => GameObject.Find("JackpotSpinButton") != null, 5f, "the spin button's prompt");
		UICamera.Click(GameObject.Find("JackpotSpinButton").transform.Find("OkButton").gameObject);
		Play.until(() => !jackpot.IsJackpotEffectActive, 30f, "the sequence's end");
		Assert.False(MachineProxy.CurrentMachine.Plow.Disabled);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void the_jackpot_sequence_as_boost_of_the_day_bought_on_another_machine_ends_at_once_and_play_goes_on()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(CollectionFeatureTests), nameof(jackpot_sequence_of_the_day_elsewhere), data);
		FreshStart.run(typeof(CollectionFeatureTests), nameof(jackpot_sequence_elsewhere), data);
	}

	public static object jackpot_sequence_elsewhere(string data)
	{
		Play.start_to_machine(data);
		Assert.Equal("RedBrick", MachineProxy.CurrentMachineIdentifier);
		buy_jackpot_sequence();
		Play.frames(300);
		Assert.False(MachineProxy.CurrentMachine.Plow.Disabled);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void the_built_in_event_starts_at_its_level_with_the_daily_prize_its_screen_sells_another_and_a_prize_pays_its_points_its_start_tip_opens_its_screen_once_its_end_tip_the_claim_screen_and_with_nothing_to_claim_the_start_ends_it()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(CollectionFeatureTests), nameof(seasonal), data);
		// Its start tip comes once: not at the next machine load.
		Assert.DoesNotContain("SeasonalObjectives", (List<string>)FreshStart.run(typeof(CollectionFeatureTests), nameof(seasonal_returning), data));
		// After its end (its active hours, LifeCycleEvent.ActiveDuration), by the game's clock, with its points to claim:
		// its end tip, whose OK opens the claim screen; the player claims what the points reached, is paid, and the event ends.
		past_the_event(data);
		Assert.Contains("SeasonalObjectives", (List<string>)FreshStart.run(typeof(CollectionFeatureTests), nameof(seasonal_claimed), data));
		// A player who reached it and earned no points: after its end, the start ends it.
		data = Play.new_data();
		FreshStart.run(typeof(CollectionFeatureTests), nameof(seasonal_reached), data);
		past_the_event(data);
		FreshStart.run(typeof(CollectionFeatureTests), nameof(seasonal_over), data);
	}

	/// <summary>The game's clock (GCDateTime.txt) 8 hours on: past the built-in event's active hours.</summary>
	private static void past_the_event(string data)
	{
		System.IO.File.WriteAllText(System.IO.Path.Combine(data, "GCDateTime.txt"), System.DateTime.UtcNow.AddHours(8).ToString("o"));
	}

	/// <summary>The player reaches the built-in event's level, the tips tapped away: the event is on.</summary>
	private static void reach_the_event()
	{
		Play.reach_level(ABVariables.LIFE_CYCLE_EVENT_UNLOCK.Value);
		Play.close_tutorials();
		Play.until(() => SeasonalContentManager.Instance.CurrentPhase == EventContentManager.EventContentPhase.Active, 5f, "the event is on");
	}

	/// <summary>A new player reaches the built-in event's level and leaves while it is on, with no points.</summary>
	public static object seasonal_reached(string data)
	{
		Play.start_to_machine(data);
		reach_the_event();
		Engine.Quit();
		return null;
	}

	/// <summary>The start after the event's end with nothing to claim finishes: the event is over and hidden.</summary>
	public static object seasonal_over(string data)
	{
		Play.start_to_machine(data);
		Assert.Equal(EventContentManager.EventContentPhase.Inactive, SeasonalContentManager.Instance.CurrentPhase);
		Assert.False(((NamedValueBool)NamedValueRegistry.Root.get_named_value("SeasonalContent.IsVisible")).get_value());
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	/// <summary>
	/// A returning player's start (the tips tapped, the screens closed): the dialogs that it opened are returned. The
	/// event is shown (SeasonalContent.IsVisible) while it is on or has a reward to claim.
	/// </summary>
	public static object seasonal_returning(string data)
	{
		var opened = new List<string>();
		DialogManager.on_dialog_opened_event += opened.Add;
		Play.start_to_machine(data);
		Assert.True(((NamedValueBool)NamedValueRegistry.Root.get_named_value("SeasonalContent.IsVisible")).get_value());
		Assert.Equal(0, Debug.ExceptionCount);
		return opened;
	}

	/// <summary>
	/// After the end, from the HUD's button, the claim screen's first row (Tier 1, whose 10 points the player has):
	/// its objective's claim, then its own. Each claim closes the screen and its reward drops once the dozer-full notice
	/// is closed; with nothing left to claim, the event is over.
	/// </summary>
	public static object seasonal_claimed(string data)
	{
		object opened = seasonal_returning(data);
		SeasonalContentObjectiveTier tier = SeasonalContentManager.Instance.CurrentSeasonalContent.Tiers[0];
		foreach (string button in new[] { "ObjectiveClaimButton", "ClaimButton" })
		{
			bool of_tier = button == "ClaimButton";
			RewardBase reward = of_tier ? tier.TierReward : tier.Objectives[0].Reward;
			int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
			UICamera.Click(Play.hud_button("SeasonalButton"));
			Play.frames(2);
			UICamera.Click(dialogs().get_dialog("SeasonalObjectives").GetComponentInChildren<WidgetSeasonalContentObjectiveTier>().transform.Find(button).gameObject);
			Play.until(() => dialogs().is_dialog_open("DozerFull"), 5f, "the dozer-full notice");
			UICamera.Click(dialogs().get_dialog("DozerFull").transform.Find("CloseButton").gameObject);
			Play.until(() => of_tier ? tier.HasBeenRewarded : tier.Objectives[0].HasBeenRewarded, 5f, "the reward dropped");
			Assert.Equal(reward.get_reward_amount(0), Play.amount(PlayerResourceType.PrimaryCurrency) - coins);
		}
		Play.until(() => SeasonalContentManager.Instance.CurrentPhase == EventContentManager.EventContentPhase.Inactive, 5f, "the event over");
		Assert.Equal(0, Debug.ExceptionCount);
		return opened;
	}

	private static ItemCollectable[] seasonal_prizes() { return MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Where(i => i.SystemId == SeasonalPrizeManager.ITEM_SYSTEM_IDENTIFIER).ToArray(); }

	public static object seasonal(string data)
	{
		Play.start_to_machine(data);
		SeasonalContentManager seasonal = SeasonalContentManager.Instance;
		Assert.Null(seasonal.CurrentSeasonalContent);
		// The built-in event comes with its level, and with it the day's prize.
		reach_the_event();
		// The spin wheel's prompts (its level came before) wait for a spin: a video on its screen earns one.
		Transform wheel = dialogs().get_dialog("SpinWheel").transform;
		UICamera.Click(wheel.Find("WatchVideoButton").gameObject);
		Play.until(() => Play.amount(PlayerResourceType.SpinWheelSpins) == 1, 10f, "a spin from the video");
		UICamera.Click(wheel.Find("CloseButton").gameObject);
		Assert.Equal(AssetBundleType.LifeCycleEvent, seasonal.CurrentSeasonalContent.ThemeType);
		// It names its user attribute and its values.
		Assert.Equal("LifeCycleEvent", Singleton<ABTestManager>.Instance.user_attributes["CurrentSeasonalEvent"]);
		Assert.Equal((int)EventContentManager.EventContentPhase.Active, ((NamedValueInt)NamedValueRegistry.Root.get_named_value("SeasonalContent.CurrentPhase")).get_value());
		Assert.Single(seasonal_prizes());
		Assert.False(seasonal.CanSpawnDailySeasonalPrize);
		// Then its start tip, whose OK opens its screen, which sells another prize for dozer dollars.
		Play.until(() => MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing, 5f, "the event's start tip");
		Play.close_tutorial();
		Play.frames(2);
		Assert.True(dialogs().is_dialog_open("SeasonalObjectives"));
		int dollars = Play.amount(PlayerResourceType.PremiumCurrency);
		UICamera.Click(dialogs().get_dialog("SeasonalObjectives").transform.Find("SpawnPrizeButton").gameObject);
		Play.frames(2);
		Assert.Equal(dollars - ABVariables.SEASONAL_CONTENT_PURCHASE_PREMIUM_COST_BASE.Value, Play.amount(PlayerResourceType.PremiumCurrency));
		Assert.Equal(2, seasonal_prizes().Length);
		// With the dollars spent, another is not sold: the not-enough-currency dialog opens instead.
		UICamera.Click(Play.hud_button("SeasonalButton"));
		Play.frames(2);
		UICamera.Click(dialogs().get_dialog("SeasonalObjectives").transform.Find("SpawnPrizeButton").gameObject);
		Play.frames(2);
		Assert.Equal(2, seasonal_prizes().Length);
		UICamera.Click(dialogs().get_dialog("NotEnoughCurrency").transform.Find("CloseButton").gameObject);
		Play.frames(30);
		UICamera.Click(dialogs().get_dialog("SeasonalObjectives").transform.Find("CloseButton").gameObject);
		Play.frames(30);
		// A prize in the pit opens the event's reward hunt: one reward revealed, then claimed, is paid.
		int errors = Debug.ErrorCount;
		Play.enter_trigger(pit(), seasonal_prizes()[0]);
		Play.until(() => seasonal.IsRewardMiniGameActive, 10f, "the reward hunt");
		Assert.Equal(errors, Debug.ErrorCount);
		Transform hunt = dialogs().get_dialog("SeasonalRewardHunt").transform;
		UICamera.Click(hunt.Find("Reveal1Button").gameObject);
		RewardBase revealed = ((SeasonalContentRewardHunt)seasonal.CurrentSeasonalContent).get_revealed_reward(0);
		Assert.NotNull(revealed);
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency), points = Play.amount(PlayerResourceType.SeasonalPoints);
		dollars = Play.amount(PlayerResourceType.PremiumCurrency);
		UICamera.Click(hunt.Find("ClaimButton").gameObject);
		Play.until(() => !seasonal.IsRewardMiniGameActive, 10f, "the hunt closes");
		Assert.Equal(revealed.get_reward_amount(0), Play.amount(PlayerResourceType.PrimaryCurrency) - coins + Play.amount(PlayerResourceType.SeasonalPoints) - points + Play.amount(PlayerResourceType.PremiumCurrency) - dollars);
		// The tester gives the points of the event's first reward, left unclaimed.
		Play.debug_menu("[Game Systems]", "[Seasonal Content]", "[Seasonal Points]", "+10 Seasonal Points");
		Assert.Equal(0, Debug.ExceptionCount);
		Engine.Quit();
		return null;
	}
}
