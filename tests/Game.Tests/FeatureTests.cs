using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The machine's features from the start: the spin wheel, mini-games, scratch-off, mystery boxes and chests,
/// daily quests, tutorials, levels.
/// </summary>
public class FeatureTests
{
	[Fact]
	public void the_spin_wheel_opens_at_its_level_a_spin_earned_by_video_pays_its_reward_spins_are_bought_and_a_spin_turns_the_wheel_onto_its_slice() { FreshStart.run(typeof(FeatureTests), nameof(spin_wheel), Play.new_data()); }

	public static object spin_wheel(string data)
	{
		Play.start_to_machine(data);
		SpinWheelManager wheel = MonoBehaviourSingleton<SpinWheelManager>.Instance;
		// Below its level the HUD button opens nothing.
		UICamera.Click(Play.hud_button("SpinWheelButton"));
		Assert.False(MonoBehaviourSingleton<DialogManager>.Instance.is_dialog_open("SpinWheel"));
		Play.reach_level(ABVariables.SPIN_WHEEL_UNLOCK_LEVEL.Value);
		Play.close_tutorials();
		UICamera.Click(Play.hud_button("SpinWheelButton"));
		Play.frames(2);
		Transform screen = GameObject.Find("SpinWheelScreen").transform;
		// The screen's first prompt, tapped away.
		Play.close_tutorials();
		// No spin yet: the wheel says so and nothing is paid.
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		UICamera.Click(screen.Find("SpinButton").gameObject);
		Assert.False(screen.GetComponent<SpinWheel>().IsBusy);
		// A rewarded video earns a spin.
		UICamera.Click(screen.Find("WatchVideoButton").gameObject);
		Play.until(() => Play.amount(PlayerResourceType.SpinWheelSpins) == 1, 10f, "a spin from the video");
		UICamera.Click(screen.Find("SpinButton").gameObject);
		Assert.Equal(0, Play.amount(PlayerResourceType.SpinWheelSpins));
		// The reward comes when the wheel's spin clip has run.
		Play.frames(60);
		Assert.Equal(coins, Play.amount(PlayerResourceType.PrimaryCurrency));
		Play.until(() => !screen.GetComponent<SpinWheel>().IsBusy, 30f, "the spin ends");
		// The first spins pay the scripted rewards: 100 coins.
		Assert.Equal(coins + 100, Play.amount(PlayerResourceType.PrimaryCurrency));
		// Spins bought: the store's unpaid answer grants none, a paid one (this test's own call on the store stand-in)
		// grants the offer's spins.
		UICamera.Click(screen.Find("BuySpinsButton").gameObject);
		Play.frames(2);
		Assert.Equal(0, Play.amount(PlayerResourceType.SpinWheelSpins));
		Play.click_paid(screen.Find("BuySpinsButton").gameObject);
		Play.frames(2);
		Assert.True(Play.amount(PlayerResourceType.SpinWheelSpins) > 0);
		// A spin turns the wheel from where it stands, the first reward's slice (135°), onto its reward's, the second
		// scripted one's (45°): halfway through the spin it is on its way.
		Transform wheel_turn = screen.Find("Wheel");
		UICamera.Click(screen.Find("SpinButton").gameObject);
		Play.frames(60);
		Assert.InRange(wheel_turn.localEulerAngles.z, 60f, 120f);
		Play.until(() => !screen.GetComponent<SpinWheel>().IsBusy, 30f, "the second spin ends");
		Assert.Equal(45f, wheel_turn.localEulerAngles.z, 0.01f);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void a_new_player_sees_the_first_tutorial_once() 
	{
		string data = Play.new_data();
		FreshStart.run(typeof(FeatureTests), nameof(first_tutorial), data);
		FreshStart.run(typeof(FeatureTests), nameof(no_first_tutorial), data);
	}

	public static object first_tutorial(string data)
	{
		Play.start(data);
		Play.until(() => MonoBehaviourSingleton<TutorialManager>.Instance != null && MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing, 30f, "the first tutorial shown");
		TutorialManager tutorials = MonoBehaviourSingleton<TutorialManager>.Instance;
		// The prompt pauses the game until the player closes it.
		Assert.Equal(0f, Time.timeScale);
		Play.close_tutorial();
		Assert.False(tutorials.IsTutorialShowing);
		Assert.Equal(1f, Time.timeScale);
		Engine.Quit();
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	public static object no_first_tutorial(string data)
	{
		Play.start(data);
		Play.until_initialized();
		Play.frames(120);
		Assert.False(MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void the_first_special_coins_are_the_scripted_ones() { FreshStart.run(typeof(FeatureTests), nameof(ftue_spawns), Play.new_data()); }

	public static object ftue_spawns(string data)
	{
		Play.start_to_machine(data);
		ItemStorage storage = MonoBehaviourSingleton<ItemStorage>.Instance;
		Component pit = MachineProxy.CurrentMachine.GetComponentInChildren<DetectorCollection>();
		// The player pushes coins into the pit, six at once, then three: a multi-coin bonus that spawns a special
		// item (every third one a prize); the first special coins are the scripted ones.
		for (int round = 0; round < 3 && !storage.CollectablesOnField.Exists(item => item.GroupId == "Red"); round++)
		{
			foreach (int count in new[] { 6, 3 })
			{
				foreach (Coin coin in storage.CollectablesOnField.OfType<Coin>().Take(count).ToArray()) Play.enter_trigger(pit, coin);
				Play.frames(90);
			}
		}
		Assert.Contains(storage.CollectablesOnField, item => item.GroupId == "Red" && ((Coin)item).SpawnType == Coin.CoinSpawnType.FTUE);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	private static Transform dialog(string name) { return GameObject.Find(name).transform; }

	/// <summary>What the quest screen shows of quest i.</summary>
	private static string quest_sprite(int i) { return ((NamedValueString)NamedValueRegistry.Root.get_named_value("DailyQuests.Quest" + i + ".SpriteName")).get_value(); }
	private static bool quest_complete(int i) { return ((NamedValueBool)NamedValueRegistry.Root.get_named_value("DailyQuests.Quest" + i + ".Complete")).get_value(); }

	[Fact]
	public void daily_quests_count_play_finish_for_dollars_and_pay_their_chest_once_all_are_done() { FreshStart.run(typeof(FeatureTests), nameof(daily_quests), Play.new_data()); }

	public static object daily_quests(string data)
	{
		Play.start_to_machine(data);
		DailyQuestManager quests = MonoBehaviourSingleton<DailyQuestManager>.Instance;
		UICamera.Click(Play.hud_button("DailyQuestButton"));
		Play.frames(2);
		// A new player's first quests: shake, collect coins, collect mystery boxes.
		Assert.Equal(new[] { "quest_Shake", "quest_CoinCollect", "quest_MysteryBoxCollect" }, new[] { quest_sprite(0), quest_sprite(1), quest_sprite(2) });
		// Until all three are done the Claim button is off: a tap opens no chest.
		UICamera.Click(dialog("DailyQuestScreen").Find("ClaimButton").gameObject);
		Play.frames(2);
		Assert.Null(GameObject.Find("RewardedChestScreen"));
		UICamera.Click(dialog("DailyQuestScreen").Find("CloseButton").gameObject);
		Play.frames(2);
		// Twenty coins pushed into the pit.
		Component pit = MachineProxy.CurrentMachine.GetComponentInChildren<DetectorCollection>();
		for (int i = 0; i < 20; i++)
		{
			Play.enter_trigger(pit, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.OfType<Coin>().First());
			Play.frames(80);
		}
		Assert.True(quest_complete(1));
		// Finishing the others now costs dozer dollars: too few opens the shop's offer, enough finishes them.
		UICamera.Click(Play.hud_button("DailyQuestButton"));
		Play.frames(2);
		Transform screen = dialog("DailyQuestScreen");
		UICamera.Click(screen.Find("FinishNowButton0").gameObject);
		Assert.False(quest_complete(0));
		UICamera.Click(dialog("DialogNotEnoughCurrency").Find("CloseButton").gameObject);
		Play.frames(2);
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, 20, PlayerResourceChangeType.Debug);
		UICamera.Click(screen.Find("FinishNowButton0").gameObject);
		UICamera.Click(screen.Find("ClaimButton").gameObject);
		Assert.Equal(0, quests.ActiveTier);
		UICamera.Click(screen.Find("FinishNowButton2").gameObject);
		Assert.True(quest_complete(0) && quest_complete(2));
		// The tier's chest: opened and claimed, it spawns its coins on the machine.
		int on_field = MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count;
		UICamera.Click(screen.Find("ClaimButton").gameObject);
		Play.open_and_claim_chest("the quest chest");
		Play.frames(600);
		Assert.Equal(1, quests.ActiveTier);
		Assert.True(MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count > on_field);
		// Claimed, the set's Claim button is off: the screen opened again pays no second chest.
		UICamera.Click(Play.hud_button("DailyQuestButton"));
		Play.frames(2);
		UICamera.Click(dialog("DailyQuestScreen").Find("ClaimButton").gameObject);
		Play.frames(2);
		Assert.Null(GameObject.Find("RewardedChestScreen"));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void a_level_up_gives_the_machine_s_level_bonus_and_its_toast_announces_it() { FreshStart.run(typeof(FeatureTests), nameof(level_bonus), Play.new_data()); }

	public static object level_bonus(string data)
	{
		Play.start_to_machine(data);
		Progression progression = MonoBehaviourSingleton<Progression>.Instance;
		ItemStorage storage = MonoBehaviourSingleton<ItemStorage>.Instance;
		// XP short of the level adds up without a level-up.
		progression.add_xp(progression.NextLevelXPRequirement - progression.CurrentXP - 1);
		Assert.Equal(1, progression.CurrentLevel);
		progression.add_xp(1);
		Assert.Equal(2, progression.CurrentLevel);
		// The first bonus of the machine's cycle, gift coins, lands on the machine; the level-up toast shows it.
		Assert.Contains(storage.CollectablesOnField, item => item is Coin coin && coin.SpawnType == Coin.CoinSpawnType.GiftEffect);
		Assert.NotNull(MonoBehaviourSingleton<LevelBonusManager>.Instance.CurrentPendingBonus);
		ToastManager toasts = MonoBehaviourSingleton<ToastManager>.Instance;
		Play.until(() => toasts.is_active<ToastLevelUp>(), 30f, "the level-up toast");
		// The toast's tweens run out, its wait ends and it is dismissed: the reward event clears the pending bonus.
		Play.until(() => MonoBehaviourSingleton<LevelBonusManager>.Instance.CurrentPendingBonus == null && !toasts.get<ToastLevelUp>().gameObject.activeSelf, 30f, "the toast dismissed");
		// The next level-up shows its toast again.
		progression.add_xp(progression.NextLevelXPRequirement - progression.CurrentXP);
		Assert.Equal(3, progression.CurrentLevel);
		Play.until(() => toasts.is_active<ToastLevelUp>(), 30f, "the next level-up toast");
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	/// <summary>The mystery box reward dialog that is open (the one with the video offer, or the one without).</summary>
	private static Transform box_dialog(DialogManager dialogs)
	{
		DialogBase dialog = dialogs.get_dialog("DialogMysteryBoxReward") ?? dialogs.get_dialog("DialogMysteryBoxRewardNoDouble");
		return dialog != null ? dialog.transform : null;
	}

	[Fact]
	public void mystery_boxes_come_with_their_level_and_after_a_hundred_coins_dropped_and_pay_what_they_say_doubled_by_a_video() { FreshStart.run(typeof(FeatureTests), nameof(mystery_box), Play.new_data()); }

	public static object mystery_box(string data)
	{
		Play.start_to_machine(data);
		ItemStorage storage = MonoBehaviourSingleton<ItemStorage>.Instance;
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		Component pit = MachineProxy.CurrentMachine.GetComponentInChildren<DetectorCollection>();
		GameObject drop_button = MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject;
		System.Func<ItemCollectable> box = () => storage.CollectablesOnField.Find(item => item.SystemId == MysteryBoxManager.ITEM_SYSTEM_IDENTIFIER);
		// The first box comes with its level.
		Play.reach_level(ABVariables.MYSTERY_BOX_UNLOCK_LEVEL.Value);
		Play.close_tutorials();
		Assert.NotNull(box());
		// In the pit, the box opens its reward (the first one is scripted: a wheel spin); a video watched doubles it.
		int spins = Play.amount(PlayerResourceType.SpinWheelSpins), errors = Debug.ErrorCount;
		Play.enter_trigger(pit, box());
		Play.until(() => box_dialog(dialogs) != null, 30f, "the reward dialog");
		Assert.Equal(errors, Debug.ErrorCount);
		UICamera.Click(dialogs.get_dialog("DialogMysteryBoxReward").transform.Find("WatchVideoButton").gameObject);
		Play.until(() => dialogs.is_dialog_open("DialogMysteryBoxVideoSucceeded"), 10f, "the doubled reward");
		UICamera.Click(dialogs.get_dialog("DialogMysteryBoxVideoSucceeded").transform.Find("CollectButton").gameObject);
		Assert.Equal(spins + 2, Play.amount(PlayerResourceType.SpinWheelSpins));
		// The player drops coin after coin; each falls into the pit in time. After a hundred the next box appears.
		for (int drops = 0; drops < ABVariables.MYSTERY_BOX_COIN_DROP_COOLDOWN.Value && box() == null; drops++)
		{
			Play.until(() => CoinDropSystem.AvailableCoinDrops > 0, 30f, "a drop slot");
			// Past its coin drops, the starter pack's dialog opens at a check: the player closes it.
			if (dialogs.is_dialog_open("StarterPack")) Play.close_pack_dialog();
			int before = storage.CollectablesOnField.Count;
			Play.touch(drop_button);
			Coin dropped = Assert.IsType<Coin>(storage.CollectablesOnField[storage.CollectablesOnField.Count - 1]);
			Assert.True(storage.CollectablesOnField.Count > before);
			Play.enter_trigger(pit, dropped);
			Play.frames(2);
		}
		Assert.NotNull(box());
		// Its dialog opens (the first one is closed); the second scripted reward, a Silver Burst, turns coins silver.
		Play.enter_trigger(pit, box());
		Play.until(() => box_dialog(dialogs) != null, 30f, "the second reward dialog");
		Assert.Equal("You won 1\nSilver Burst!", ((NamedValueString)NamedValueRegistry.Root.get_named_value("MysteryBoxManager::RewardDescription")).get_value());
		UICamera.Click(box_dialog(dialogs).Find("CollectButton").gameObject);
		Play.frames(120);
		int silver = storage.CollectablesOnField.FindAll(item => item is Coin coin && coin.SpawnType == Coin.CoinSpawnType.BurstEffect).Count;
		Assert.True(silver > 0);
		Assert.Equal(MonoBehaviourSingleton<BonusSystem>.Instance.SilverBurst.Value, silver);
		Assert.Equal(0, dialogs.NumDialogs);
		Assert.Null(box());
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}
}
