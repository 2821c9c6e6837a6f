using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The Casino machine's mini-games (the slots and the chance chip) and the Jackpot machine's slot machine, from
/// the start. The clips that end with an event (the camera moves, the reels' spin, the box's) send it from their data
/// (Resources/Animations) when they end, as the engine plays them.
/// </summary>
public class MiniGameTests
{
	/// <summary>The player's finger on the object, dragged down by that share of the screen, then lifted.</summary>
	private static void drag(GameObject target, float down)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(target.GetComponent<Collider>().bounds.center);
		float pixels = down * Mathf.Max(Screen.width, Screen.height);
		Input.SetTouches(new Touch { position = new Vector2(screen.x, screen.y), phase = TouchPhase.Began });
		Engine.RunFrame();
		Input.SetTouches(new Touch { position = new Vector2(screen.x, screen.y - pixels), phase = TouchPhase.Moved });
		Engine.RunFrame();
		Input.SetTouches(new Touch { position = new Vector2(screen.x, screen.y - pixels), phase = TouchPhase.Ended });
		Engine.RunFrame();
		Input.SetTouches();
	}

	/// <summary>From the start to the Casino machine (the HUD's machine button), its tutorials closed.</summary>
	private static void to_casino(string data)
	{
		Play.start_to_machine(data);
		DefaultCallbackRegistry.Instance.call("Menus.change_machine", 0, null);
		Play.close_tutorials();
	}

	/// <summary>A slot chip falls into the pit: one more spin of the slots, which open.</summary>
	private static void collect_slot_chip()
	{
		Coin chip = Coin.spawn(MachineProxy.CurrentMachine.get_coin_prefab_from_type("Slots"), new Vector3(0f, 0.3f, 0.5f), Quaternion.identity, Coin.CoinSpawnType.Normal);
		Play.enter_trigger(MachineProxy.CurrentMachine.GetComponentInChildren<DetectorCollection>(), chip);
		Play.frames(90);
	}

	/// <summary>
	/// The player drops six coins each time the drop allows and five of the field's coins run into the pit, until the
	/// special drop has turned a coin into a chip of the group; the other special coins fall into the gutter.
	/// </summary>
	private static Coin chip_from_play(string group)
	{
		ItemStorage storage = MonoBehaviourSingleton<ItemStorage>.Instance;
		GameObject drop = MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject;
		for (int run = 0; run < 300; run++)
		{
			Coin chip = storage.CollectablesOnField.OfType<Coin>().FirstOrDefault(coin => coin.GroupId == group);
			if (chip != null) return chip;
			Play.until(() => MonoBehaviourSingleton<CoinDropLimiter>.Instance.NumAvailableIndicators == 6, 10f, "the drop's six coins back");
			// Past its coin drops, the starter pack's dialog opens at a check: the player closes it.
			if (MonoBehaviourSingleton<DialogManager>.Instance.is_dialog_open("StarterPack")) Play.close_pack_dialog();
			for (int i = 0; i < 6; i++) Play.touch(drop, 0.1f * i - 0.25f);
			foreach (Coin coin in storage.CollectablesOnField.OfType<Coin>().Where(coin => coin.GroupId != "Basic" && coin.GroupId != group).ToArray()) Play.enter_trigger(MachineProxy.CurrentMachine.GetComponentInChildren<DetectorGutter>(), coin);
			foreach (Coin coin in storage.CollectablesOnField.OfType<Coin>().Where(coin => coin.GroupId == "Basic").Take(5).ToArray()) Play.enter_trigger(MachineProxy.CurrentMachine.GetComponentInChildren<DetectorCollection>(), coin);
			Play.frames(90);
		}
		Assert.Fail("no " + group + " chip from play");
		return null;
	}

	[Fact]
	public void a_slot_chip_collected_on_the_casino_starts_the_slots_and_a_win_is_paid()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(MachineSwitchTests), nameof(MachineSwitchTests.played_to_unlock_level), data);
		FreshStart.run(typeof(MiniGameTests), nameof(casino_slots), data);
	}

	public static object casino_slots(string data)
	{
		to_casino(data);
		Assert.Equal("Casino", MachineProxy.CurrentMachineIdentifier);
		MiniGameSlots slots = (MiniGameSlots)MonoBehaviourSingleton<MiniGameManager>.Instance.get_mini_game_by_name("SlotMachine");
		ItemStorage storage = MonoBehaviourSingleton<ItemStorage>.Instance;
		string won = null;
		int won_amount = 0;
		MiniGameSlots.on_slots_payout_event += (type, reward, unused, amount) => { won = reward; won_amount = amount; };
		int on_field = 0;
		// The player plays each slot chip that reaches the pit, until a spin wins coins or XP coins (a won slot
		// chip is one more spin).
		for (int spins = 0; spins < 60 && (won == null || won == "SlotChips"); spins++)
		{
			if (!slots.IsGameShowing)
			{
				collect_slot_chip();
				Assert.True(slots.IsGameShowing);
			}
			GameObject lever = GameObject.Find("SlotsHUD").GetComponentInChildren<Lever>().m_lever_button;
			int spins_left = slots.ConsumableCount;
			if (spins == 0)
			{
				// Too short a pull leaves the lever: no spin is spent.
				drag(lever, 0.05f);
				Assert.Equal(spins_left, slots.ConsumableCount);
			}
			won = null;
			drag(lever, 0.2f);
			Assert.Equal(spins_left - 1, slots.ConsumableCount);
			DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
			Play.until(() => won != null || dialogs.is_dialog_open("PurchaseSpins"), 30f, "the reels stop");
			if (slots.ConsumableCount == 0)
			{
				// No spins left: the spin offer, which the player declines; the slots close once the camera has moved
				// back (the transition clip, played in reverse, ends with its event).
				Play.until(() => dialogs.is_dialog_open("PurchaseSpins"), 5f, "the spin offer");
				on_field = storage.CollectablesOnField.Count(item => item.GroupId == (won == "XP" ? "XP" : "Basic"));
				UICamera.Click(GameObject.Find("DialogPurchaseSpins").transform.Find("CloseButton").gameObject);
				Play.until(() => !slots.IsGameShowing, 10f, "the camera back on the machine");
			}
		}
		Assert.True(won == "Coins" || won == "XP", "no win in 60 spins");
		// The win is paid once the slots have closed: its coins drop onto the machine.
		string group = won == "Coins" ? "Basic" : "XP";
		Play.until(() => storage.CollectablesOnField.Count(item => item.GroupId == group) == on_field + won_amount, 30f, "the win's coins");
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void a_slot_chip_from_play_opens_the_slots_and_with_no_spin_left_they_offer_one_for_dollars_and_without_them_nothing_is_spent()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(MachineSwitchTests), nameof(MachineSwitchTests.played_to_unlock_level), data);
		FreshStart.run(typeof(MiniGameTests), nameof(casino_spin_purchase), data);
	}

	public static object casino_spin_purchase(string data)
	{
		to_casino(data);
		MiniGameSlots slots = (MiniGameSlots)MonoBehaviourSingleton<MiniGameManager>.Instance.get_mini_game_by_name("SlotMachine");
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		PlayerResourceManager resources = MonoBehaviourSingleton<PlayerResourceManager>.Instance;
		// A slot chip from play, in the pit, opens the slots; its spin, and those that the spins win, spent: the spin offer.
		Play.enter_trigger(MachineProxy.CurrentMachine.GetComponentInChildren<DetectorCollection>(), chip_from_play("Slots"));
		Play.frames(90);
		Assert.True(slots.IsGameShowing);
		for (int spins = 0; spins < 20 && !dialogs.is_dialog_open("PurchaseSpins"); spins++)
		{
			drag(GameObject.Find("SlotsHUD").GetComponentInChildren<Lever>().m_lever_button, 0.2f);
			Play.until(() => dialogs.is_dialog_open("PurchaseSpins") || slots.ConsumableCount > 0, 30f, "the spin offer");
		}
		Assert.Equal(0, slots.ConsumableCount);
		GameObject buy = GameObject.Find("DialogPurchaseSpins").transform.Find("BuyButton").gameObject;
		// Without the dollars, the offer opens the not-enough-dollars dialog and nothing is spent or given.
		int dollars = Play.amount(PlayerResourceType.PremiumCurrency);
		resources.remove_amount(PlayerResourceType.PremiumCurrency, dollars, PlayerResourceChangeType.Debug);
		UICamera.Click(buy);
		Assert.True(dialogs.is_dialog_open("CasinoPurchaseNoDozerDollars"));
		Assert.Equal(0, slots.ConsumableCount);
		DialogBase no_dollars = Object.FindObjectsOfType<DialogBase>().Single(dialog => dialog.Name == "CasinoPurchaseNoDozerDollars");
		UICamera.Click(no_dollars.transform.Find("CloseButton").gameObject);
		Assert.False(dialogs.is_dialog_open("CasinoPurchaseNoDozerDollars"));
		// With them, the spin costs its price, the offer closes and the slots stay for the spin.
		resources.add_amount(PlayerResourceType.PremiumCurrency, dollars, PlayerResourceChangeType.Debug);
		UICamera.Click(buy);
		Assert.Equal(dollars - 5, Play.amount(PlayerResourceType.PremiumCurrency));
		Assert.Equal(1, slots.ConsumableCount);
		Assert.False(dialogs.is_dialog_open("PurchaseSpins"));
		Play.frames(30);
		Assert.True(slots.IsGameShowing);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void a_gambler_chip_from_play_on_the_casino_plays_the_chance_chip_box_and_pays_its_reward()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(MachineSwitchTests), nameof(MachineSwitchTests.played_to_unlock_level), data);
		FreshStart.run(typeof(MiniGameTests), nameof(casino_chance_chip), data);
	}

	public static object casino_chance_chip(string data)
	{
		to_casino(data);
		MiniGameGamblers chance_chip = (MiniGameGamblers)MonoBehaviourSingleton<MiniGameManager>.Instance.get_mini_game_by_name("ChanceChip");
		MiniGameSlots slots = (MiniGameSlots)MonoBehaviourSingleton<MiniGameManager>.Instance.get_mini_game_by_name("SlotMachine");
		// A gambler chip from play reaches the pit: the chance-chip box opens.
		Play.enter_trigger(MachineProxy.CurrentMachine.GetComponentInChildren<DetectorCollection>(), chip_from_play("Gambler"));
		Play.frames(10);
		Assert.True(chance_chip.IsGameShowing);
		// The box's intro clip ends (its event): the chip is spent on a reward, which the reel cycles to.
		GamblersBox box = Object.FindObjectOfType<GamblersBox>();
		Play.until(() => chance_chip.ConsumableCount == 0, 5f, "the box's intro");
		Assert.True(chance_chip.HasPendingReward);
		GameObject flyoff = box.transform.Find("FlyoffSlot").gameObject;
		Play.until(() => flyoff.activeSelf, 30f, "the reel stops on the reward");
		// The reward's fly-off clip ends (its event): the box closes and the reward is paid, a coin shower of the
		// amount shown, or a spin of the slots.
		string amount = flyoff.transform.Find("Label").GetComponent<UILabel>().text;
		Play.until(() => !chance_chip.IsGameShowing, 5f, "the reward's fly-off");
		Assert.False(chance_chip.HasPendingReward);
		if (string.IsNullOrEmpty(amount)) Play.until(() => slots.IsGameShowing && slots.ConsumableCount == 1, 10f, "the slots with a spin");
		else Play.until(() => MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count(item => item is Coin coin && coin.SpawnType == Coin.CoinSpawnType.ShowerEffect) == int.Parse(amount), 30f, "the coin shower");
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	/// <summary>The Jackpot machine's HUD spin button, with no spin, offers one; the player buys it.</summary>
	private static void buy_spin()
	{
		UICamera.Click(MachineProxy.CurrentMachine.GetComponentInChildren<HUDJackpot>().transform.Find("Layout/HUDJackpotLayout/SpinButton").gameObject);
		Play.frames(5);
		UICamera.Click(GameObject.Find("DialogBuySpin").transform.Find("BuyButton").gameObject);
	}

	[Fact]
	public void in_the_jackpot_edition_a_spin_bought_and_kept_is_offered_out_of_coins_and_spins_the_slot_machine_its_doubled_win_drops_onto_the_machine_and_the_lever_under_the_offer_buys_another() { MachineTests.as_edition("CoinDozerJackpot", nameof(jackpot_slot_machine), typeof(MiniGameTests)); }

	public static object jackpot_slot_machine(string data)
	{
		// The Jackpot edition (the only one whose not-enough dialog offers the Jackpot slot machine's spins), a player past
		// the free-coin videos (A/B value of the QA override file).
		System.IO.Directory.CreateDirectory(data);
		System.IO.File.WriteAllText(System.IO.Path.Combine(data, ABVariableFileOverrides.FILE_NAME_DASHBOARD), "{\"IncentivizedValues.Onboarding.NotEnoughPrimaryCurrencyOfferLimit\": 0}");
		Play.start_to_machine(data);
		Assert.Equal("Jackpot", MachineProxy.CurrentMachineIdentifier);
		JackpotSlotMachine slot_machine = MonoBehaviourSingleton<JackpotSlotMachine>.Instance;
		JackpotCameraAnimation camera = MonoBehaviourSingleton<JackpotCameraAnimation>.Instance;
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		ItemStorage storage = MonoBehaviourSingleton<ItemStorage>.Instance;
		Assert.Equal(0, slot_machine.Spins);
		int premium = Play.amount(PlayerResourceType.PremiumCurrency);
		// The player buys a spin from the HUD's spin button and the camera moves to the slot machine.
		buy_spin();
		Assert.Equal(premium - 1, Play.amount(PlayerResourceType.PremiumCurrency));
		Assert.Equal(1, slot_machine.Spins);
		Assert.False(dialogs.is_dialog_open("BuySpin"));
		Assert.True(camera.IsAnimating);
		Play.until(() => camera.IsViewingSlotMachine && !camera.IsAnimating, 5f, "the camera at the slot machine");
		// The player goes back to the machine with the spin kept (the spin button's prompt tapped away). Out of coins, a
		// drop opens the not-enough dialog, which offers the slot machine: its tap closes the dialog and goes there again.
		UICamera.Click(Object.FindObjectOfType<Lever>().transform.parent.Find("BackButton").gameObject);
		Play.until(() => !camera.IsViewingSlotMachine && !camera.IsAnimating, 5f, "the camera back on the machine");
		UICamera.Click(GameObject.Find("JackpotSpinButton").transform.Find("OkButton").gameObject);
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PrimaryCurrency, Play.amount(PlayerResourceType.PrimaryCurrency), PlayerResourceChangeType.Debug);
		Play.touch(MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject);
		Assert.Equal(NotEnoughCurrencyDialogManager.ButtonType.SlotCurrency, MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.ActiveButton);
		UICamera.Click(Play.child(dialogs.get_dialog("NotEnoughCurrency").gameObject, "ButtonSlotCurrency"));
		Play.until(() => camera.IsViewingSlotMachine && !camera.IsAnimating, 5f, "the camera at the slot machine");
		Assert.Equal(0, dialogs.NumDialogs);
		// The lever: the spin is spent and the reels spin to a new player's first result, three bells.
		drag(Object.FindObjectOfType<Lever>().m_lever_button, 0.2f);
		Assert.Equal(0, slot_machine.Spins);
		Assert.Equal(new[] { JackpotSlotMachineIconType.Bell, JackpotSlotMachineIconType.Bell, JackpotSlotMachineIconType.Bell }, slot_machine.FinalIcons);
		// The win: double or nothing, or collect. The reels show the result as they stop.
		Play.until(() => dialogs.is_dialog_open("DoubleOrNothing"), 10f, "the win's dialog");
		Transform reels = MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.transform.Find("Reels");
		Sprite bell = Object.FindObjectsOfType<JackpotSlotMachineIcon>().First(icon => icon.IconType == JackpotSlotMachineIconType.Bell).Sprite;
		Assert.All(new[] { 0, 1, 2 }, reel => Assert.Same(bell, reels.Find("Secondary" + reel).GetComponent<SpriteRenderer>().sprite));
		// The player doubles; the first double or nothing wins, and the win's coins and stacks drop onto the machine,
		// 20 coins in all.
		int coins = slot_machine_coins(storage);
		UICamera.Click(GameObject.Find("DialogDoubleOrNothing").transform.Find("DoubleButton").gameObject);
		Play.until(() => slot_machine_coins(storage) == coins + 20, 20f, "the doubled win's coins");
		// The camera zooms out; with no spin left the slot machine offers more: the lever, pulled under the offer, buys a
		// spin for a dollar and spins.
		Play.until(() => dialogs.is_dialog_open("KeepSpinning"), 10f, "the offer of more spins");
		drag(Object.FindObjectOfType<Lever>().m_lever_button, 0.2f);
		Assert.Equal(premium - 2, Play.amount(PlayerResourceType.PremiumCurrency));
		Assert.False(dialogs.is_dialog_open("KeepSpinning"));
		Assert.Equal(0, slot_machine.Spins);
		// Its win, if any, collected; then the player goes back to the machine.
		Play.until(() => dialogs.is_dialog_open("KeepSpinning") || dialogs.is_dialog_open("DoubleOrNothing"), 20f, "the second spin's end");
		if (dialogs.is_dialog_open("DoubleOrNothing")) UICamera.Click(GameObject.Find("DialogDoubleOrNothing").transform.Find("CollectButton").gameObject);
		Play.until(() => dialogs.is_dialog_open("KeepSpinning"), 20f, "the offer of more spins");
		UICamera.Click(GameObject.Find("DialogKeepSpinning").transform.Find("CloseButton").gameObject);
		Assert.False(dialogs.is_dialog_open("KeepSpinning"));
		Play.until(() => !camera.IsViewingSlotMachine && !camera.IsAnimating, 5f, "the camera back on the machine");
		Assert.Equal(1f, Time.timeScale);
		Play.frames(30);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void on_the_jackpot_machine_spins_bring_each_next_letter_after_its_cooldown_the_pit_saves_it_and_shows_it_on_the_plaque_and_the_last_starts_the_jackpot_whose_end_resets_them()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(MiniGameTests), nameof(first_jackpot_letter), data);
		FreshStart.run(typeof(MiniGameTests), nameof(last_jackpot_letter), data);
	}

	private static ItemCollectable letter_on_field()
	{
		return MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.FirstOrDefault(item => item.SystemId == JackpotLetterManager.ITEM_SYSTEM_IDENTIFIER);
	}

	/// <summary>
	/// The HUD's spin button (a spin bought) to the slot machine, then the lever (a spin bought under the offer of more,
	/// a win collected) until a letter drops onto the machine, and back to it; returns the spins that it took.
	/// </summary>
	private static int spin_until_letter()
	{
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		JackpotCameraAnimation camera = MonoBehaviourSingleton<JackpotCameraAnimation>.Instance;
		buy_spin();
		Play.until(() => camera.IsViewingSlotMachine && !camera.IsAnimating, 5f, "the camera at the slot machine");
		int spins = 0;
		while (letter_on_field() == null)
		{
			Assert.True(++spins < 10, "no letter");
			drag(Object.FindObjectOfType<Lever>().m_lever_button, 0.2f);
			Play.until(() => dialogs.is_dialog_open("KeepSpinning") || dialogs.is_dialog_open("DoubleOrNothing"), 20f, "the spin's end");
			if (dialogs.is_dialog_open("DoubleOrNothing")) UICamera.Click(GameObject.Find("DialogDoubleOrNothing").transform.Find("CollectButton").gameObject);
			Play.until(() => dialogs.is_dialog_open("KeepSpinning"), 20f, "the offer of more spins");
		}
		UICamera.Click(GameObject.Find("DialogKeepSpinning").transform.Find("CloseButton").gameObject);
		Play.until(() => !camera.IsViewingSlotMachine && !camera.IsAnimating, 5f, "the camera back on the machine");
		return spins;
	}

	/// <summary>What lies on the machine, the letter and the wins, falls into the pit.</summary>
	private static void field_into_pit()
	{
		foreach (ItemCollectable item in MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.ToArray())
			Play.enter_trigger(MachineProxy.CurrentMachine.GetComponentInChildren<DetectorCollection>(), item);
		Play.frames(2);
	}

	public static object first_jackpot_letter(string data)
	{
		Play.start_to_machine(data);
		ReachByTapsTests.reach_unlock_level();
		ReachByTapsTests.select_machine("Jackpot");
		JackpotLetterManager letters = MonoBehaviourSingleton<JackpotLetterManager>.Instance;
		Animation plaque = MonoBehaviourSingleton<JackpotPlaque>.Instance.GetComponent<Animation>();
		// The spins count up to the first letter's cooldown; the next one queues J, which the one after drops.
		Assert.Equal("LetterJ", letters.NextLetter);
		Assert.Equal(letters.Cooldown + 2, spin_until_letter());
		Assert.Equal("J", letter_on_field().ItemId);
		UICamera.Click(GameObject.Find("JackpotSpinButton").transform.Find("OkButton").gameObject);
		// J in the pit is collected, A is next, and J shows on the plaque (with the letters' prompt, tapped away).
		field_into_pit();
		Assert.True(letters.letter_is_collected(0));
		Assert.Equal("LetterA", letters.NextLetter);
		Play.until(() => plaque.IsPlaying("JackpotPlaqueJ"), 5f, "J on the plaque");
		Play.until(() => GameObject.Find("JackpotLetter") != null, 5f, "the letters' prompt");
		UICamera.Click(GameObject.Find("JackpotLetter").transform.Find("OkButton").gameObject);
		Play.until(() => !plaque.isPlaying, 5f, "the plaque's end");
		// The app paused saves; the save holds A to O collected as well, so that T comes next.
		Main.on_before_save_event += () => { foreach (char letter in "ACKPO") SaveSystemHelper.save_bool("JackpotLetterManager::Letter" + letter + "IsCollected", true); };
		Engine.Pause(true);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	public static object last_jackpot_letter(string data)
	{
		Play.start_to_machine(data);
		Assert.Equal("Jackpot", MachineProxy.CurrentMachineIdentifier);
		JackpotLetterManager letters = MonoBehaviourSingleton<JackpotLetterManager>.Instance;
		JackpotEffect jackpot = MonoBehaviourSingleton<JackpotEffect>.Instance;
		// J stays collected; T, the last letter, comes next and drops; in the pit it shows and starts the jackpot.
		Assert.True(letters.letter_is_collected(0));
		Assert.Equal("LetterT", letters.NextLetter);
		spin_until_letter();
		Assert.Equal("T", letter_on_field().ItemId);
		field_into_pit();
		Assert.True(jackpot.IsJackpotEffectActive);
		Play.until(() => MonoBehaviourSingleton<JackpotPlaque>.Instance.GetComponent<Animation>().IsPlaying("JackpotPlaqueT"), 5f, "T on the plaque");
		// Its end resets the letters: J is next again.
		Play.until(() => !jackpot.IsJackpotEffectActive, 60f, "the jackpot's end");
		Assert.False(letters.letter_is_collected(0));
		Assert.Equal("LetterJ", letters.NextLetter);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void back_on_the_jackpot_machine_from_another_the_letter_collected_just_before_leaving_stays_collected_and_each_spin_ends_once_with_the_next_letter() { FreshStart.run(typeof(MiniGameTests), nameof(jackpot_return), Play.new_data()); }

	public static object jackpot_return(string data)
	{
		Play.start_to_machine(data);
		ReachByTapsTests.reach_unlock_level();
		Play.debug_menu("[Resources]", "+50 Dozer $");
		ReachByTapsTests.select_machine("Jackpot");
		// J drops and falls into the pit; the player leaves for RedBrick before the next autosave and comes back.
		spin_until_letter();
		UICamera.Click(GameObject.Find("JackpotSpinButton").transform.Find("OkButton").gameObject);
		field_into_pit();
		Play.until(() => GameObject.Find("JackpotLetter") != null, 5f, "the letters' prompt");
		UICamera.Click(GameObject.Find("JackpotLetter").transform.Find("OkButton").gameObject);
		Animation plaque = MonoBehaviourSingleton<JackpotPlaque>.Instance.GetComponent<Animation>();
		Play.until(() => !plaque.isPlaying, 5f, "the plaque's end");
		ReachByTapsTests.select_machine("RedBrick");
		ReachByTapsTests.select_machine("Jackpot");
		JackpotLetterManager letters = MonoBehaviourSingleton<JackpotLetterManager>.Instance;
		Assert.True(letters.letter_is_collected(0));
		Assert.Equal("LetterA", letters.NextLetter);
		// A spin bought from the HUD is pulled by the lever, each spin ends once, and A drops next.
		int ends = 0, spins = letters.Cooldown + 2;
		JackpotSlotMachineUI.on_spin_finished_event += () => ends++;
		Assert.Equal(spins, spin_until_letter());
		Assert.Equal(spins, ends);
		Assert.Equal("A", letter_on_field().ItemId);
		// A in the pit: C comes next, each letter once.
		field_into_pit();
		plaque = MonoBehaviourSingleton<JackpotPlaque>.Instance.GetComponent<Animation>();
		Play.until(() => plaque.IsPlaying("JackpotPlaqueA"), 5f, "A on the plaque");
		Play.until(() => !plaque.isPlaying, 5f, "the plaque's end");
		spin_until_letter();
		Assert.Equal("C", letter_on_field().ItemId);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void a_spin_that_ends_with_the_jackpot_machine_full_warns_of_it_and_its_close_goes_back_to_the_machine() { FreshStart.run(typeof(MiniGameTests), nameof(jackpot_full), Play.new_data()); }

	public static object jackpot_full(string data)
	{
		Play.start_to_machine(data);
		MonoBehaviourSingleton<MachineProxy>.Instance.load_machine("Jackpot", "MSS");
		Play.frames(30);
		// With 20 coins more from the debug menu, the player drops coins (closing the starter pack's offer) until the
		// machine holds the slot machine's threshold of items.
		Play.debug_menu("[Resources]", "+10 Coin", "+10 Coin");
		GameObject drop = MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject;
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		Play.until(() =>
		{
			if (dialogs.is_dialog_open("StarterPack")) Play.close_pack_dialog();
			Play.touch(drop);
			Play.frames(10);
			return MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count >= 75;
		}, 60f, "a full machine");
		// A spin that ends with the machine full warns of it instead of offering more spins; its close goes back.
		buy_spin();
		JackpotCameraAnimation camera = MonoBehaviourSingleton<JackpotCameraAnimation>.Instance;
		Play.until(() => camera.IsViewingSlotMachine && !camera.IsAnimating, 5f, "the camera at the slot machine");
		drag(Object.FindObjectOfType<Lever>().m_lever_button, 0.2f);
		Play.until(() => dialogs.is_dialog_open("DoubleOrNothing") || dialogs.is_dialog_open("DozerFull"), 20f, "the spin's end");
		if (dialogs.is_dialog_open("DoubleOrNothing")) UICamera.Click(GameObject.Find("DialogDoubleOrNothing").transform.Find("CollectButton").gameObject);
		Play.until(() => dialogs.is_dialog_open("DozerFull"), 20f, "the full machine's warning");
		Assert.False(dialogs.is_dialog_open("KeepSpinning"));
		Play.until(() => !camera.IsAnimating, 5f, "the zoom-out's end");
		UICamera.Click(dialogs.get_dialog("DozerFull").transform.Find("CloseButton").gameObject);
		Play.until(() => !camera.IsViewingSlotMachine && !camera.IsAnimating, 5f, "the camera back on the machine");
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	/// <summary>The coins that the items on the machine are worth: a coin one, a chip stack its height.</summary>
	private static int slot_machine_coins(ItemStorage storage)
	{
		return storage.CollectablesOnField.Sum(item => item.GroupId == "Basic" ? 1 : item.GroupId == "ChipStack" ? int.Parse(item.ItemId) : 0);
	}
}
