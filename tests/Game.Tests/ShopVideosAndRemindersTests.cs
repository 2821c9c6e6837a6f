using System;
using System.Linq;
using LocalNotifications;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop and its purchases, rewarded videos and the not-enough-currency dialog, local reminders, and the
/// options, rate-us and welcome-back dialogs, each from the start with the player's input.
/// </summary>
public class ShopVideosAndRemindersTests
{
	private static string text(string named_value)
	{
		return NamedValueRegistry.Root.get_named_value_data_as_string(named_value);
	}

	/// <summary>The active object of that name (a dialog's button), wherever it sits in the scene.</summary>
	private static GameObject find(string name)
	{
		GameObject found = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
			.FirstOrDefault(go => go.activeInHierarchy && (go.name == name || go.name == name + "(Clone)"));
		Assert.True(found != null, name + " not shown");
		return found;
	}

	private static int coins { get { return Play.amount(PlayerResourceType.PrimaryCurrency); } }

	/// <summary>The coins and dollars that a pack's dialog or shop object shows.</summary>
	private static string pack_amounts(GameObject pack)
	{
		return Play.child(pack, "PrimaryCurrencyAmount").GetComponent<UILabel>().text + " " + Play.child(pack, "PremiumCurrencyAmount").GetComponent<UILabel>().text;
	}

	/// <summary>The texts of the labels under the object whose names hold the part given and that the player sees (widget enabled), in order.</summary>
	private static string shown(GameObject root, string part)
	{
		return string.Join(" ", root.GetComponentsInChildren<UILabel>(true).Where(label => label.name.Contains(part) && label.enabled).Select(label => label.text));
	}

	[Fact]
	public void the_shop_sells_its_products_refusing_an_unpaid_answer_and_granting_a_paid_one()
	{
		FreshStart.run(typeof(ShopVideosAndRemindersTests), nameof(shop), Play.new_data());
	}

	public static object shop(string data)
	{
		Play.start_to_machine(data);
		int opened = 0;
		DialogShop.on_shop_opened_event += source => opened++;
		// The player taps the HUD's coin shop button twice in a row: the second tap, within the button's cooldown,
		// does nothing.
		DefaultCallbackRegistry.Instance.call("Menus.coin_shop_button_pressed_receiver", 0, null);
		DefaultCallbackRegistry.Instance.call("Menus.coin_shop_button_pressed_receiver", 0, null);
		Play.frames(2);
		Assert.True(DialogShop.IsVisible);
		Assert.Equal(1, opened);
		// The products with their prices, and their amounts on their buttons.
		Assert.Equal("$0.99", text("Shop.PrimaryCurrency.One.Price"));
		Assert.Equal("500 1200 50 120 300", shown(dialogs.get_dialog("ShopDialog").gameObject, "Value"));
		Assert.Equal("$4.99", text("Shop.PremiumCurrency.Three.Price"));
		int coins_before = coins;
		int dollars = Play.amount(PlayerResourceType.PremiumCurrency);

		// The store answers unpaid: nothing is granted, and the player is told.
		UICamera.Click(find("BuyPrimaryCurrencyOne"));
		Play.frames(2);
		Assert.Equal(StatusMessage.PURCHASED_CANCELLED_TEXT, text("StatusText"));
		Assert.Equal(coins_before, coins);

		// The store answers paid (this test's own call on the store stand-in): the product's dollars are granted.
		Play.click_paid(find("BuyPremiumCurrencyTwo"));
		Play.frames(2);
		Assert.Equal(dollars + 120, Play.amount(PlayerResourceType.PremiumCurrency));
		Assert.Equal(coins_before, coins);
		Assert.Equal(1, IAPManager.Instance.LifetimeIAPsCompleted);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void out_of_coins_the_player_is_offered_a_video_that_pays_when_it_completes()
	{
		FreshStart.run(typeof(ShopVideosAndRemindersTests), nameof(video), Play.new_data());
	}

	public static object video(string data)
	{
		Play.start_to_machine(data);
		// The player has spent every coin and drops one more (the machine's drop event).
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PrimaryCurrency, coins, PlayerResourceChangeType.Debug);
		MonoBehaviourSingleton<CoinDropSystem>.Instance.drop_coin(Vector3.zero);
		Play.frames(2);
		NotEnoughCurrencyDialogManager not_enough = MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance;
		Assert.True(not_enough.IsDialogOpen);
		// A new player is offered the free-coins video.
		Assert.Equal(NotEnoughCurrencyDialogManager.ButtonType.FreePrimaryCurrencyVideo, not_enough.ActiveButton);
		GameObject video_button = find("ButtonPrimaryVideo");

		// Offline, the button asks for no video.
		Application.internetReachability = NetworkReachability.NotReachable;
		UICamera.Click(video_button);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Assert.Equal(StatusMessage.NO_INTERNET_MESSAGE, text("StatusText"));
		Play.frames(3 * 60);
		Assert.Equal(0, coins);

		// The video plays to its end and pays.
		UICamera.Click(video_button);
		Play.until(() => coins == 20, 5f, "the video's coins");
		// No ad to show: nothing is paid.
		AdSystem.DebugFailIncentivized = true;
		try
		{
			UICamera.Click(video_button);
			Play.frames(3 * 60);
		}
		finally
		{
			AdSystem.DebugFailIncentivized = false;
		}
		Assert.Equal(20, coins);
		UICamera.Click(Play.child(video_button.transform.parent.parent.gameObject, "CloseButton"));
		Play.frames(2);
		Assert.False(not_enough.IsDialogOpen);

		// The free-coins button leaves its reward pending; the ad network (this test's call on its stand-in) reports
		// the video completed, and the reward is paid.
		DefaultCallbackRegistry.Instance.call("Menus.offer_wall_button_pressed_receiver", (int)OfferWallPlacement.HudFreeCoins, null);
		Play.frames(2);
		GCIronSource.stand_in_complete_video(IncentVideoPlacement.FreePrimary.ToString(), 1);
		Assert.Equal(20 + 50, coins);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	private static DialogManager dialogs { get { return MonoBehaviourSingleton<DialogManager>.Instance; } }

	private static GameObject drop_button { get { return MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject; } }

	[Fact]
	public void past_the_starter_packs_coin_drops_its_dialog_shows_once_and_the_pack_stays_on_offer_until_bought()
	{
		FreshStart.run(typeof(ShopVideosAndRemindersTests), nameof(starter_pack), Play.new_data());
	}

	public static object starter_pack(string data)
	{
		Play.start_to_machine(data);
		// The player drops the coins that the starter pack asks for (an A/B value); its dialog opens at the next check.
		Play.until(() => { Play.touch(drop_button); Play.frames(10); return Statistics.CoinsDroppedLifetime >= ABVariables.get_int("OfferPacks.StarterPack01.CoinsDropped"); }, 60f, "the coins dropped");
		Play.until(() => dialogs.is_dialog_open("StarterPack"), 15f, "the starter pack's dialog");
		Play.frames(2);
		Assert.Equal("200 20", pack_amounts(dialogs.get_dialog("StarterPack").gameObject));
		int coins_before = coins;
		int dollars = Play.amount(PlayerResourceType.PremiumCurrency);
		// Buy, the store answering unpaid: nothing is granted.
		UICamera.Click(dialogs.get_dialog("StarterPack").transform.Find("BuyButton").gameObject);
		Play.frames(2);
		Assert.Equal(StatusMessage.PURCHASED_CANCELLED_TEXT, text("StatusText"));
		Assert.Equal(dollars, Play.amount(PlayerResourceType.PremiumCurrency));
		// Closed, the dialog does not come back, and the pack stays on offer: the shop shows it.
		Play.close_pack_dialog();
		Play.frames(25 * 60);
		Assert.False(dialogs.is_dialog_open("StarterPack"));
		Assert.True(MonoBehaviourSingleton<ShopManager>.Instance.IsOfferPackAvailable);
		UICamera.Click(Play.hud_button("CoinShopButton"));
		Play.frames(2);
		Assert.Equal("200 20", pack_amounts(dialogs.get_dialog("ShopDialog").transform.Find("SpecialOfferPacks").gameObject));
		// Bought there, the store answering paid (this test's own call on the store stand-in): its coins and dollars
		// come once, and the pack ends.
		coins_before = coins;
		Play.click_paid(find("BuyButton"));
		Play.frames(2);
		Assert.Equal(coins_before + 200, coins);
		Assert.Equal(dollars + 20, Play.amount(PlayerResourceType.PremiumCurrency));
		Assert.Null(MonoBehaviourSingleton<OfferPackManager>.Instance.CurrentPack);
		Assert.Equal(0, dialogs.get_dialog("ShopDialog").transform.Find("SpecialOfferPacks").childCount);
		// The player leaves: the reminder of the next pack tells its contents in its texts.
		Engine.Pause(true);
		Assert.Equal("Your Starter Pack is active now! Get 300 Coins and 30 Dozer Dollars in one pack!", Assert.Single(LocalNotificationCenter.Scheduled, n => n.Id == "Starter Pack Sale Started").Body);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void the_discount_and_themed_sales_sell_their_offers_in_the_shop()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(ShopVideosAndRemindersTests), nameof(discount_sale), data);
		FreshStart.run(typeof(ShopVideosAndRemindersTests), nameof(themed_sale), data);
	}

	/// <summary>The player taps the shop's product, the store answering paid (this test's own call), and closes the shop.</summary>
	private static void buy_paid(string product)
	{
		Play.click_paid(find(product));
		UICamera.Click(Play.child(dialogs.get_dialog("ShopDialog").gameObject, "CloseButton"));
		Play.frames(2);
	}

	public static object discount_sale(string data)
	{
		// A themed sale from an hour ago to two days on (the QA override file).
		System.IO.Directory.CreateDirectory(data);
		System.IO.File.WriteAllText(System.IO.Path.Combine(data, ABVariableFileOverrides.FILE_NAME_DASHBOARD), "{\"ThemedSales.StartDate\": \"" + DateTime.Now.AddHours(-1).ToString("s") + "\", \"ThemedSales.EndDate\": \"" + DateTime.Now.AddDays(2).ToString("s") + "\", \"ThemedSales.Theme\": 1}");
		Play.start_to_machine(data);
		// The tester shows the second starter pack (debug menu), which starts the first discount sale; a new player gets no
		// themed sale. A paid dollar pack pays its discount offer.
		Play.debug_menu("[IAP]", "[Offer Packs]", "[StarterPack02]", "Show Now");
		Play.close_pack_dialog();
		Assert.False(MonoBehaviourSingleton<ShopSaleManager>.Instance.IsThemedSaleActive);
		int dollars = Play.amount(PlayerResourceType.PremiumCurrency);
		UICamera.Click(Play.hud_button("CoinShopButton"));
		Play.frames(2);
		buy_paid("BuyPremiumCurrencyOne");
		Assert.Equal(dollars + 50, Play.amount(PlayerResourceType.PremiumCurrency));
		Engine.Pause(true);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	public static object themed_sale(string data)
	{
		// The player who paid comes back: the themed sale is on.
		Play.start_to_machine(data);
		Assert.Equal("True", text("Shop.Sale.IsThemedSaleActive"));
		// A coin pack, the store answering unpaid: nothing; paid: the sale offer's coins, once.
		int coins_before = coins;
		UICamera.Click(Play.hud_button("CoinShopButton"));
		Play.frames(2);
		// The buttons show the sale's amounts instead of their own.
		Assert.Equal("1000 2400 100 240 600", shown(dialogs.get_dialog("ShopDialog").gameObject, "Value"));
		UICamera.Click(find("BuyPrimaryCurrencyOne"));
		Play.frames(2);
		Assert.Equal(StatusMessage.PURCHASED_CANCELLED_TEXT, text("StatusText"));
		Assert.Equal(coins_before, coins);
		buy_paid("BuyPrimaryCurrencyOne");
		Assert.Equal(coins_before + 1000, coins);
		// The player leaves: the sale's reminders name its theme.
		Engine.Pause(true);
		Assert.Equal("January Sale is almost over! SALE! on all purchases!", Assert.Single(LocalNotificationCenter.Scheduled, n => n.Id == "Sale Ending").Body);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void out_of_coins_a_player_past_onboarding_is_offered_the_inventory_pack_instead_of_the_not_enough_dialog()
	{
		FreshStart.run(typeof(ShopVideosAndRemindersTests), nameof(inventory_pack), Play.new_data());
	}

	public static object inventory_pack(string data)
	{
		// A player short of the starter pack's coin drops, with group packs on (A/B values, set here in the QA override file).
		System.IO.Directory.CreateDirectory(data);
		System.IO.File.WriteAllText(System.IO.Path.Combine(data, ABVariableFileOverrides.FILE_NAME_DASHBOARD), "{\"OfferPacks.StarterPack01.CoinsDropped\": 1000, \"OfferPacks.GroupPacksEnabled\": true}");
		Play.start_to_machine(data);
		// The player buys dollars in the shop, the store answering paid (this test's own call): past onboarding, where
		// only the starter packs show.
		UICamera.Click(Play.hud_button("CoinShopButton"));
		Play.frames(2);
		buy_paid("BuyPremiumCurrencyOne");
		// The player drops every coin; low on coins, the inventory pack's dialog may open at a check: closed.
		Play.until(() =>
		{
			if (dialogs.is_dialog_open("StarterPackGroup")) Play.close_pack_dialog("StarterPackGroup");
			Play.touch(drop_button);
			Play.frames(10);
			return coins == 0;
		}, 120f, "every coin dropped");
		// Out of coins, taps on the machine show the inventory pack, not the not-enough dialog.
		Play.until(() => { Play.touch(drop_button); return dialogs.is_dialog_open("StarterPackGroup"); }, 10f, "the pack out of coins");
		Assert.Equal("InventoryPack", MonoBehaviourSingleton<OfferPackManager>.Instance.CurrentPack.name);
		Assert.False(MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.IsDialogOpen);
		// Its group dialog, and then the shop's group object, show each position's coins or dollars: no -1, no 0.
		Play.frames(2);
		Assert.Equal("600 60", shown(dialogs.get_dialog("StarterPackGroup").gameObject, "CurrencyAmountPosition"));
		Play.close_pack_dialog("StarterPackGroup");
		UICamera.Click(Play.hud_button("CoinShopButton"));
		Play.frames(2);
		Assert.Equal("600 60", shown(dialogs.get_dialog("ShopDialog").transform.Find("SpecialOfferPacks").gameObject, "CurrencyAmountPosition"));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void leaving_the_game_hands_its_reminders_to_the_device_and_coming_back_cancels_them()
	{
		FreshStart.run(typeof(ShopVideosAndRemindersTests), nameof(reminders), Play.new_data());
	}

	public static object reminders(string data)
	{
		Play.start_to_machine(data);
		// The device pauses the game: the day reminders (coins at the regen limit) are scheduled with their texts.
		Engine.Pause(true);
		Assert.Equal(new[] { 1.0, 2.0, 3.0 }, LocalNotificationCenter.Scheduled.Select(n => Math.Round((n.FireTime - StateScript.StartupTime).TotalDays, 3)));
		Assert.All(LocalNotificationCenter.Scheduled, n => Assert.Equal("Coin Pusher", n.Title));
		Assert.All(LocalNotificationCenter.Scheduled, n => Assert.Contains(n.Body, new[] { "Your coins are waiting in Coin Pusher!", "Come back for a free Dozer Dollar!" }));
		Engine.Pause(false);
		Play.frames(2);
		Assert.Empty(LocalNotificationCenter.Scheduled);

		// Below the regen limit only the third day's reminder stays, and the full-coins one comes; a quit after the
		// pause hands them over again in place of the first.
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PrimaryCurrency, 20, PlayerResourceChangeType.Debug);
		Engine.Pause(true);
		Engine.Quit();
		Assert.Equal(new[] { "Day Notification", "Max Regen" }, LocalNotificationCenter.Scheduled.Select(n => n.Id).OrderBy(n => n));
		Assert.True(LocalNotificationCenter.Scheduled.All(n => n.FireTime > DateTime.Now));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void reminders_whose_rule_does_not_hold_are_left_out()
	{
		FreshStart.run(typeof(ShopVideosAndRemindersTests), nameof(left_out), Play.new_data());
	}

	public static object left_out(string data)
	{
		Play.start_to_machine(data);
		// The built-in event comes with its level and drops the day's prize; it ends within the day.
		Play.reach_level(ABVariables.LIFE_CYCLE_EVENT_UNLOCK.Value);
		Play.close_tutorials();
		Play.until(() => SeasonalContentManager.Instance.CurrentPhase == EventContentManager.EventContentPhase.Active, 5f, "the event is on");
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		if (dialogs.is_dialog_open("SpinWheel")) UICamera.Click(dialogs.get_dialog("SpinWheel").transform.Find("CloseButton").gameObject);
		// The day's quests finished and their chest claimed.
		UICamera.Click(Play.finish_quests_with_tokens().Find("ClaimButton").gameObject);
		Play.open_and_claim_chest("the quest chest");
		// The player leaves: beside the day reminders only the new quests' one, when these expire; not the forgotten
		// reward's, nor the event's ending (it ends sooner than its lead time) or next prize (ready after its end).
		Engine.Pause(true);
		LocalNotification quests = Assert.Single(LocalNotificationCenter.Scheduled, n => n.Id != "Day Notification");
		Assert.Equal("Daily Quests", quests.Id);
		Assert.Equal("Today's quest is active now!", quests.Body);
		Assert.Equal(MonoBehaviourSingleton<DailyQuestManager>.Instance.ExpiryDate, quests.FireTime);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void options_and_a_rating_are_kept_and_a_returning_player_is_welcomed_back_with_a_reward()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(ShopVideosAndRemindersTests), nameof(options_and_rate_us), data);
		FreshStart.run(typeof(ShopVideosAndRemindersTests), nameof(welcome_back), data);
	}

	public static object options_and_rate_us(string data)
	{
		Play.start_to_machine(data);
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		// The settings button, tapped twice in a row, opens the options screen once.
		DefaultCallbackRegistry.Instance.call("Menus.settings_button_pressed_receiver", 0, null);
		DefaultCallbackRegistry.Instance.call("Menus.settings_button_pressed_receiver", 0, null);
		Play.frames(3);
		Assert.Equal(1, dialogs.NumDialogs);
		// The player drags the volume down, turns notifications and vibration off, and closes the screen.
		find("VolumeSlider").GetComponent<UISlider>().value = 0.3f;
		UICamera.Click(find("NotificationsCheckbox"));
		UICamera.Click(find("VibrationCheckbox"));
		UICamera.Click(Play.child(find("ScreenSettings"), "CloseButton"));
		Play.frames(2);
		Assert.Equal(0, dialogs.NumDialogs);
		Assert.False(NotificationsManager.Instance.NotificationsEnabled);
		Engine.Pause(true);
		Assert.Empty(LocalNotificationCenter.Scheduled);
		Engine.Pause(false);

		// The game asks for a rating; "later" closes the dialog and it is asked again; "rate" opens the store page.
		RateUsSystem rate_us = MonoBehaviourSingleton<RateUsSystem>.Instance;
		rate_us.show_rate_us_dialog(false);
		Play.frames(2);
		UICamera.Click(find("LaterButton"));
		Play.frames(2);
		Assert.Equal(0, dialogs.NumDialogs);
		rate_us.show_rate_us_dialog(false);
		Play.frames(2);
		UICamera.Click(find("RateButton"));
		Play.frames(2);
		Assert.Equal(0, dialogs.NumDialogs);
		Engine.Pause(true);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	public static object welcome_back(string data)
	{
		Play.start(data);
		Play.until(() => DialogWelcomeBack.IsDisplayed, 30f, "welcome back shown");
		Assert.Equal(DialogWelcomeBack.ActiveItem.PrimaryCurrencyVideo, DialogWelcomeBack.ActiveContentItem);
		Play.until_initialized(30f);
		int coins_before = coins;
		// A tap on the video before the dialog has loaded does nothing.
		GameObject video_button = find("ButtonAddCoinsVideo");
		UICamera.Click(video_button);
		Play.until(() => !DialogWelcomeBack.DisableBackButton, 10f, "welcome back loaded");
		Assert.Equal(coins_before, coins);
		// Once loaded, the video plays to its end: its coins are paid and the dialog closes.
		UICamera.Click(video_button);
		Play.until(() => !DialogWelcomeBack.IsDisplayed, 5f, "welcome back closed");
		Assert.Equal(coins_before + 50, coins);

		// The options kept their settings, and the screen shows them.
		Assert.Equal(0.3f, MonoBehaviourSingleton<Sound>.Instance.MasterVolume, 3);
		Assert.False(NotificationsManager.Instance.NotificationsEnabled);
		Assert.False(Utility.VibrationEnabled);
		DefaultCallbackRegistry.Instance.call("Menus.settings_button_pressed_receiver", 0, null);
		Play.frames(3);
		Assert.Equal(0.3f, find("VolumeSlider").GetComponent<UISlider>().value, 3);
		Assert.True(find("NotificationsCheckbox").GetComponent<UICheckbox>().isChecked);
		Assert.True(find("VibrationCheckbox").GetComponent<UIToggle>().value);
		UICamera.Click(Play.child(find("ScreenSettings"), "CloseButton"));
		Play.frames(2);

		// The player rated the game: it is not asked again.
		MonoBehaviourSingleton<RateUsSystem>.Instance.show_rate_us_dialog(false);
		Play.frames(2);
		Assert.Equal(0, MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}
}
