using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// From the start, a player reaches each screen and each machine by taps alone: the HUD's machine select screen
/// and its machines, the Jackpot machine again, the shop, the options' sign-in buttons (their feedback and cloud
/// buttons: ServerJobTests), and the quit prompt of the device's back button, with the interstitials asked on the way (none fills);
/// where the A/B values name a placement's internal waterfall, the game's own offer or promo that it shows there.
/// </summary>
public class ReachByTapsTests
{
	/// <summary>The player taps the object; the game runs on past the HUD buttons' cooldown.</summary>
	private static void tap(GameObject target)
	{
		UICamera.Click(target);
		Play.frames(30);
	}

	/// <summary>The button of that path on the screen or dialog showing.</summary>
	private static GameObject button(string screen, string path)
	{
		return GameObject.Find(screen).transform.Find(path).gameObject;
	}

	/// <summary>The HUD's machine select button, then the machine's button on the screen that it opens.</summary>
	internal static void select_machine(string machine)
	{
		tap(Play.hud_button("MachineSelectButton"));
		Assert.Equal(ScreenType.MachineSelect, Menus.CurrentScreen);
		tap(button("ScreenMachineSelect", "Machines/" + machine + "/Machine"));
		Play.close_tutorials();
	}

	/// <summary>
	/// The player earns the XP of the levels up to the one given (the one that unlocks the machines), as XP rewards
	/// give it, and taps away the prompts and the screens that the new levels bring.
	/// </summary>
	internal static void reach_unlock_level(int level = MachineProxy.LOWEST_DOZER_UNLOCK_LEVEL)
	{
		Play.reach_level(level);
		Play.close_tutorials();
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		for (int i = 0; i < 10 && dialogs.NumDialogs > 0; i++) tap(dialogs.get_dialog(dialogs.NumDialogs - 1).transform.Find("CloseButton").gameObject);
	}

	[Fact]
	public void from_the_hud_the_machine_select_screen_opens_and_a_machine_above_the_players_level_does_nothing() { FreshStart.run(typeof(ReachByTapsTests), nameof(locked_machine), Play.new_data()); }

	public static object locked_machine(string data)
	{
		Play.start_to_machine(data);
		tap(Play.hud_button("MachineSelectButton"));
		Assert.Equal(ScreenType.MachineSelect, Menus.CurrentScreen);
		// The Casino unlocks at level 10: a new player's tap on it leaves the screen and the machine as they are.
		tap(button("ScreenMachineSelect", "Machines/Casino/Machine"));
		Assert.Equal(ScreenType.MachineSelect, Menus.CurrentScreen);
		Assert.Equal("RedBrick", MachineProxy.CurrentMachineIdentifier);
		// The screen's back button goes back to the machine.
		tap(button("ScreenMachineSelect", "BackButton"));
		Assert.Equal(ScreenType.Main, Menus.CurrentScreen);
		Assert.Null(GameObject.Find("ScreenMachineSelect"));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void at_level_25_each_machine_loads_from_the_select_screen_on_its_coins_and_the_player_comes_back_to_the_last()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(ReachByTapsTests), nameof(each_machine), data);
		Assert.Equal("Pirates", (string)FreshStart.run(typeof(MachineSwitchTests), nameof(MachineSwitchTests.coming_back), data));
	}

	public static object each_machine(string data)
	{
		List<string> unloads = new List<string>();
		Application.logMessageReceived += (message, stack, type) => { if (message.StartsWith("Cannot unload")) unloads.Add(message); };
		Play.start_to_machine(data);
		reach_unlock_level();
		foreach (string id in new[] { "Jackpot", "Haunted", "RedBrick", "Jackpot", "Casino", "Pirates" })
		{
			select_machine(id);
			Assert.Equal(id, MachineProxy.CurrentMachineIdentifier);
			Assert.Equal(ScreenType.Main, Menus.CurrentScreen);
			// A machine's first visit starts on its layout of coins.
			if (id != "RedBrick")
			{
				Assert.NotEmpty(MachineProxy.CurrentMachine.StartingBasicCoinLayoutData);
				Assert.Equal(MachineProxy.CurrentMachine.StartingBasicCoinLayoutData.Length, Play.basic_coins_on_field());
			}
			if (id == "Casino")
			{
				// The HUD's machine button leaves the Casino for the other machine of the list, unloading only what
				// the Casino loaded (not what the machines left before loaded).
				tap(Play.hud_button("MachineButton"));
				Assert.Equal("RedBrick", MachineProxy.CurrentMachineIdentifier);
				Assert.Empty(unloads);
			}
		}
		Assert.Empty(unloads);
		Engine.Pause(true);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void the_jackpot_machine_entered_twice_in_a_session_keeps_its_field() { FreshStart.run(typeof(ReachByTapsTests), nameof(jackpot_twice), Play.new_data()); }

	public static object jackpot_twice(string data)
	{
		Play.start_to_machine(data);
		reach_unlock_level();
		select_machine("Jackpot");
		// The player drops a coin: the field is no longer the machine's first layout.
		Play.touch(MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject);
		Play.frames(30);
		int on_field = Play.basic_coins_on_field();
		Assert.Equal(MachineProxy.CurrentMachine.StartingBasicCoinLayoutData.Length + 1, on_field);
		select_machine("RedBrick");
		select_machine("Jackpot");
		Assert.Equal("Jackpot", MachineProxy.CurrentMachineIdentifier);
		Assert.True(MachineProxy.IsMachineLoaded);
		Assert.Equal(on_field, Play.basic_coins_on_field());
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void the_shop_opens_from_the_huds_shop_button_and_coin_and_dollar_counters_asking_the_free_videos_and_closes() { FreshStart.run(typeof(ReachByTapsTests), nameof(shop), Play.new_data()); }

	public static object shop(string data)
	{
		Play.start_to_machine(data);
		// The free videos' availability, not asked yet, is asked as the shop opens.
		OfferWallManagerCoinDozer offers = MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance;
		Assert.False(offers.IsFreePrimaryVideoAvailable || offers.IsFreePremiumVideoAvailable);
		foreach (var (name, source) in new[] { ("CoinShopButton", ShopDisplaySource.HUDCoinShopButton), ("CoinCounter", ShopDisplaySource.CoinCounterButton), ("PremiumCurrencyCounter", ShopDisplaySource.PremiumCounterButton) })
		{
			tap(Play.hud_button(name));
			Assert.True(DialogShop.IsVisible);
			Assert.Equal(source, DialogShop.Source);
			Assert.True(offers.IsFreePrimaryVideoAvailable && offers.IsFreePremiumVideoAvailable);
			tap(button("DialogShop", "CloseButton"));
			Assert.False(DialogShop.IsVisible);
			Assert.Equal(0, MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs);
		}
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	/// <summary>A fresh start whose game servers are the loopback stand-in.</summary>
	[Fact]
	public void the_options_sign_in_buttons_find_no_play_games_service_and_sign_the_devices_account_out()
	{
		string data = Play.new_data();
		using GameServer server = new GameServer(Path.Combine(data, "server"));
		server.Start(0);
		Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
		try { FreshStart.run(typeof(ReachByTapsTests), nameof(sign_in), data); }
		finally { Environment.SetEnvironmentVariable("GAME_SERVER", null); }
	}

	public static object sign_in(string data)
	{
		Play.start_to_machine(data);
		Play.until(() => AccountsManagerCoinDozer.AccountSessionHasStarted, 30f, "the device's account session");
		tap(Play.hud_button("SettingsButton"));
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		// The device has no Play Games service: its sign-in leaves the player signed out, its sign-out opens nothing,
		// and its achievements and leaderboards tell the player so.
		tap(button("ScreenSettings", "GooglePlayGamesButton"));
		Assert.False(GCGooglePlayGamesManager.Instance.IsLoggedIn);
		tap(button("ScreenSettings", "GooglePlayGamesSignOutButton"));
		Assert.Equal(1, dialogs.NumDialogs);
		foreach (string name in new[] { "AchievementsButton", "LeaderboardsButton" })
		{
			tap(button("ScreenSettings", name));
			Assert.Equal("Unable to connect to Google Play Games.", NamedValueRegistry.Root.get_named_value_data_as_string("StatusText"));
			Play.until(() => NamedValueRegistry.Root.get_named_value_data_as_string("StatusText") == string.Empty, 10f, "the message gone");
		}
		// The device's account is signed in: the sign-in button asks to sign it out, and the player confirms.
		tap(button("ScreenSettings", "SocialLoginButton"));
		Assert.True(dialogs.is_dialog_open("SignOut"));
		tap(button("DialogSignOut", "YesButton"));
		Assert.False(AccountsManager.Instance.IsLoggedIn);
		Assert.False(dialogs.is_dialog_open("SignOut"));
		// Signed out, the button signs in with Play Games, which the device lacks: nothing opens.
		tap(button("ScreenSettings", "SocialLoginButton"));
		Assert.False(AccountsManager.Instance.IsLoggedIn);
		Assert.Equal(1, dialogs.NumDialogs);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void at_level_8_the_select_screen_shows_the_pick_a_dozer_dialog_once_and_its_button_closes_it() { FreshStart.run(typeof(ReachByTapsTests), nameof(pick_a_dozer), Play.new_data()); }

	public static object pick_a_dozer(string data)
	{
		Play.start_to_machine(data);
		reach_unlock_level(8);
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		tap(Play.hud_button("MachineSelectButton"));
		Play.frames(60);
		Assert.True(dialogs.is_dialog_open("PickADozer"));
		tap(button("DialogPickADozer", "CloseButton"));
		Assert.False(dialogs.is_dialog_open("PickADozer"));
		Assert.Equal(ScreenType.MachineSelect, Menus.CurrentScreen);
		// Once closed, it does not come again.
		tap(button("ScreenMachineSelect", "BackButton"));
		tap(Play.hud_button("MachineSelectButton"));
		Play.frames(60);
		Assert.Equal(ScreenType.MachineSelect, Menus.CurrentScreen);
		Assert.False(dialogs.is_dialog_open("PickADozer"));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void the_back_button_opens_the_quit_prompt_which_closes_or_quits_the_game_and_interstitials_without_fill_let_play_go_on() { FreshStart.run(typeof(ReachByTapsTests), nameof(quit_prompt), Play.new_data()); }

	/// <summary>The player presses and lets go of the device's back button.</summary>
	private static void back_button()
	{
		Input.SetKeysUp(KeyCode.Escape);
		Play.frames(30);
	}

	public static object quit_prompt(string data)
	{
		List<string> asked = new List<string>();
		AdSystem.OnInterstitialFailedEvent += (provider, placement) => asked.Add(placement);
		// The quit's waterfall, as the A/B values name it (here a QA override file in the data folder): the puzzle piece
		// offer, which does not show while the puzzles are locked.
		Directory.CreateDirectory(data);
		File.WriteAllText(Path.Combine(data, ABVariableFileOverrides.FILE_NAME_DASHBOARD), "{\"InterstitialValues.ExitInterstitial.InternalWaterfall\": [\"PuzzleSpawn\"]}");
		Play.start_to_machine(data);
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		// After a first coin, the shop's exit, a new session and idle time each ask the ad networks, which have none.
		GameObject drop = MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject;
		Play.touch(drop);
		tap(Play.hud_button("CoinShopButton"));
		tap(button("DialogShop", "CloseButton"));
		Engine.Pause(true);
		Engine.Pause(false);
		Play.frames(92 * 60);
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		Play.touch(drop);
		Assert.Equal(coins - 1, Play.amount(PlayerResourceType.PrimaryCurrency));
		back_button();
		Assert.True(dialogs.is_dialog_open(Menus.EXIT_PROMPT_DIALOG_NAME));
		tap(button("ScreenExit", "CloseButton"));
		Assert.False(dialogs.is_dialog_open(Menus.EXIT_PROMPT_DIALOG_NAME));
		Assert.False(Engine.QuitRequested);
		back_button();
		Assert.Equal(new[] { "PuzzleSpawn" }, InternalInterstitialAdapter.get_interstitials_for_placement("game_quit").Select(i => i.Identifier));
		tap(button("ScreenExit", "YesButton"));
		Assert.True(Engine.QuitRequested);
		Assert.Equal(new[] { "ShopExitInterstitial", "LaunchInterstitial", "IdleInterstitial", "game_quit" }.Select(p => p + "_internal_external"), asked);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	/// <summary>
	/// The lines of the debug menu's page that the lines given lead to, as the player reads them; then the line of the
	/// page that begins with then_tap, if one is given, is tapped before the menu closes.
	/// </summary>
	private static string[] debug_menu_page(string then_tap, params string[] lines)
	{
		DebugMenuDisplay menu = MonoBehaviourSingleton<DebugMenuDisplay>.Instance;
		GCPopupList list = menu.GetComponentInChildren<GCPopupList>();
		tap(menu.transform.Find("DebugButton").gameObject);
		foreach (string line in lines) Play.click_menu_line(list, line);
		string[] page = list.DropDownList.transform.Cast<Transform>().Select(t => t.GetComponent<UILabel>().text).ToArray();
		if (then_tap != null) Play.click_menu_line(list, page.First(line => line.StartsWith(then_tap, StringComparison.Ordinal)));
		tap(menu.transform.Find("DebugButton").gameObject);
		return page;
	}

	[Fact]
	public void the_shop_exit_shows_the_games_own_offer_which_sells_when_paid_and_closes_after_its_delay_under_its_cooldown() { FreshStart.run(typeof(ReachByTapsTests), nameof(shop_exit_offer), Play.new_data()); }

	public static object shop_exit_offer(string data)
	{
		// The shop exit's internal waterfall, the offer's cooldown (ten minutes) and the dismissals that move its price
		// down (one), named in the QA override file.
		Directory.CreateDirectory(data);
		File.WriteAllText(Path.Combine(data, ABVariableFileOverrides.FILE_NAME_DASHBOARD), "{\"InterstitialValues.ShopExitInterstitial.InternalWaterfall\": [\"ChestPackTwo\"], \"InterstitialValues.Internal.ChestPackTwoCooldown\": \"600,600\", \"InterstitialValues.Internal.PricePointCooldown.FreeUser\": 1}");
		Play.start_to_machine(data);
		// The offers that the offer's Buy asks the store for, paid or not.
		var sold = new List<string>();
		ShopManager.on_offer_purchase_failed_event += sold.Add;
		ShopManager.on_offer_purchase_successful_event += sold.Add;
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		GameObject drop = MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject;
		Play.touch(drop);
		tap(Play.hud_button("CoinShopButton"));
		tap(button("DialogShop", "CloseButton"));
		// The offer shows the amounts of its actions.
		Transform offer = GameObject.Find("InternalInterstitialChestPackTwo").transform;
		Assert.Equal("1000", offer.Find("RewardPrimaryCurrency").GetComponent<UILabel>().text);
		Assert.Equal("50", offer.Find("RewardPremiumCurrency").GetComponent<UILabel>().text);
		// Unpaid, Buy gives nothing and the offer stays; its back button takes taps only after five seconds.
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		tap(offer.Find("BuyButton").gameObject);
		tap(offer.Find("BackButton").gameObject);
		Assert.True(dialogs.is_dialog_open("InternalInterstitialChestPackTwo"));
		Assert.Equal(coins, Play.amount(PlayerResourceType.PrimaryCurrency));
		Play.frames(5 * 60);
		tap(offer.Find("BackButton").gameObject);
		Assert.False(dialogs.is_dialog_open("InternalInterstitialChestPackTwo"));
		Assert.Equal(new[] { "offer.interstitial.chest.pack.two" }, sold);
		// Play goes on; at the next shop exit the cooldown holds the offer back.
		Play.touch(drop);
		Assert.Equal(coins - 1, Play.amount(PlayerResourceType.PrimaryCurrency));
		tap(Play.hud_button("CoinShopButton"));
		tap(button("DialogShop", "CloseButton"));
		Assert.False(dialogs.is_dialog_open("InternalInterstitialChestPackTwo"));
		// The debug menu lists the six offers with their cooldowns; tapping the offer's line ends its cooldown.
		string[] page = debug_menu_page("ChestPackTwo", "[Plugins]", "[Interstitials]", "[Internal]", "[IAP]");
		Assert.Equal(new[] { "BonusMode", "ChestPackOne", "ChestPackTwo", "OfflineRegenBoost", "PuzzleSpawn", "RarePrizeChest" }, page.Where(line => line.Contains(" Cooldown: ")).Select(line => line.Split(' ')[0]));
		Assert.StartsWith("ChestPackTwo Cooldown: 00:09:", page[2]);
		// Paid, the offer, dismissed once, sells its cheaper rung, closes and its actions pay: coins, dozer dollars and a chest.
		int dollars = Play.amount(PlayerResourceType.PremiumCurrency);
		tap(Play.hud_button("CoinShopButton"));
		tap(button("DialogShop", "CloseButton"));
		Play.click_paid(button("InternalInterstitialChestPackTwo", "BuyButton"));
		Play.frames(30);
		Assert.Equal("offer.interstitial.chest.pack.two.low", sold.Last());
		Assert.False(dialogs.is_dialog_open("InternalInterstitialChestPackTwo"));
		Assert.Equal(coins - 1 + 1000, Play.amount(PlayerResourceType.PrimaryCurrency));
		Assert.Equal(dollars + 50, Play.amount(PlayerResourceType.PremiumCurrency));
		Assert.NotNull(GameObject.Find("RewardedChestScreen"));
		// After the purchase (its chest claimed), the next offer sells the rung one dearer.
		Play.open_and_claim_chest("the offer's chest");
		// The debug menu reopens at the page last shown: the offer's line ends its cooldown.
		debug_menu_page("ChestPackTwo");
		tap(Play.hud_button("CoinShopButton"));
		tap(button("DialogShop", "CloseButton"));
		tap(button("InternalInterstitialChestPackTwo", "BuyButton"));
		Assert.Equal("offer.interstitial.chest.pack.two", sold.Last());
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void a_day_after_the_crafting_event_starts_idle_time_shows_its_promo_which_dismiss_closes_and_activate_leads_to_the_crafting_screen()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(EventAndFieldDataTests), nameof(EventAndFieldDataTests.claim_a_crafting_chest), data);
		// The idle placement's internal waterfall, named in the QA override file: the crafting event's promo.
		File.WriteAllText(Path.Combine(data, ABVariableFileOverrides.FILE_NAME_DASHBOARD), "{\"InterstitialValues.IdleInterstitial.InternalWaterfall\": [\"CraftingEventPromo\"]}");
		// Back on the same day, the event starts; the promo waits a day from then: the player comes back two days later
		// (the game's clock set by its QA override file).
		FreshStart.run(typeof(ReachByTapsTests), nameof(crafting_event_starts), data);
		File.WriteAllText(Path.Combine(data, "GCDateTime.txt"), DateTime.UtcNow.AddDays(2).ToString("o"));
		FreshStart.run(typeof(ReachByTapsTests), nameof(crafting_event_promo), data);
	}

	public static object crafting_event_starts(string data)
	{
		Play.start_to_machine(data);
		Assert.True(CraftingEventManager.Instance.IsPhaseActive);
		Engine.Quit();
		return null;
	}

	public static object crafting_event_promo(string data)
	{
		Play.start_to_machine(data);
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		// After a coin, idle time shows the promo; its Dismiss takes taps only after five seconds, then closes it.
		Play.touch(MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject);
		Play.frames(92 * 60);
		tap(button("InternalInterstitialCraftingEventPromo", "DismissButton"));
		Assert.True(dialogs.is_dialog_open("InternalInterstitialCraftingEventPromo"));
		Play.frames(5 * 60);
		tap(button("InternalInterstitialCraftingEventPromo", "DismissButton"));
		Assert.False(dialogs.is_dialog_open("InternalInterstitialCraftingEventPromo"));
		// The debug menu lists the two promos with their cooldowns.
		string[] page = debug_menu_page(null, "[Plugins]", "[Interstitials]", "[Internal]", "[Promo]");
		Assert.Equal(new[] { "CraftingEventPromo", "SweepstakesPromo" }, page.Where(line => line.Contains(" Cooldown: ")).Select(line => line.Split(' ')[0]));
		// Idle again, it shows again; its Activate closes it and opens the crafting screen.
		Play.frames(92 * 60);
		tap(button("InternalInterstitialCraftingEventPromo", "ActivateButton"));
		Assert.False(dialogs.is_dialog_open("InternalInterstitialCraftingEventPromo"));
		Assert.True(dialogs.is_dialog_open("CraftingScreen"));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}
}
