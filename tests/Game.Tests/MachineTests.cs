using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Play on a machine from the start: drop coins with the drop button, collect and gutter them.
/// </summary>
public class MachineTests
{
	private static GameObject drop_button() { return MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject; }

	private static Coin[] coins_on_field()
	{
		return MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.OfType<Coin>().Where(c => c.SpawnType == Coin.CoinSpawnType.Normal && c.GroupId == "Basic").ToArray();
	}

	[Fact]
	public void each_tap_on_the_drop_button_spends_a_coin_and_drops_one() { FreshStart.run(typeof(MachineTests), nameof(drop_coins), Play.new_data()); }

	public static object drop_coins(string data)
	{
		Play.start_to_machine(data);
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		int on_field = MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count;
		Play.touch(drop_button(), -0.3f);
		Play.touch(drop_button(), 0.3f);
		Assert.Equal(coins - 2, Play.amount(PlayerResourceType.PrimaryCurrency));
		Assert.Equal(on_field + 2, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void with_no_coins_left_a_tap_drops_nothing_and_shows_out_of_coins() { FreshStart.run(typeof(MachineTests), nameof(out_of_coins), Play.new_data()); }

	public static object out_of_coins(string data)
	{
		Play.start_to_machine(data);
		PlayerResourceManager resources = MonoBehaviourSingleton<PlayerResourceManager>.Instance;
		resources.remove_amount(PlayerResourceType.PrimaryCurrency, resources.get_amount(PlayerResourceType.PrimaryCurrency), PlayerResourceChangeType.Debug);
		int on_field = MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count;
		Play.touch(drop_button());
		Assert.Equal(on_field, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);
		Assert.True(CoinDropSystem.OutOfCoinsEffectActive);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void a_coin_in_the_pit_is_credited_and_one_in_the_gutter_is_lost() { FreshStart.run(typeof(MachineTests), nameof(collect_and_gutter), Play.new_data()); }

	public static object collect_and_gutter(string data)
	{
		Play.start_to_machine(data);
		Play.touch(drop_button(), -0.3f);
		Play.touch(drop_button(), 0.3f);
		Coin[] dropped = coins_on_field();
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		Play.enter_trigger(MachineProxy.CurrentMachine.GetComponentInChildren<DetectorCollection>(), dropped[0]);
		Play.enter_trigger(MachineProxy.CurrentMachine.GetComponentInChildren<DetectorGutter>(), dropped[1]);
		Play.frames(2);
		Assert.Equal(coins + Coin.BasicCoinValue, Play.amount(PlayerResourceType.PrimaryCurrency));
		Assert.DoesNotContain(dropped[0], MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField);
		Assert.DoesNotContain(dropped[1], MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	private static PlayerResourceManager resources { get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance; } }

	private static void set_coins(int amount)
	{
		resources.remove_amount(PlayerResourceType.PrimaryCurrency, resources.get_amount(PlayerResourceType.PrimaryCurrency), PlayerResourceChangeType.Debug);
		resources.add_amount(PlayerResourceType.PrimaryCurrency, amount, PlayerResourceChangeType.Debug);
	}

	[Fact]
	public void coins_regenerate_while_playing_up_to_the_limit() { FreshStart.run(typeof(MachineTests), nameof(online_regen), Play.new_data()); }

	public static object online_regen(string data)
	{
		Play.start_to_machine(data);
		RegenManager regen = MonoBehaviourSingleton<RegenManager>.Instance;
		set_coins(0);
		Play.frames((int)((regen.SecondsUntilNextRegen + regen.OnlineRegenRate) * 60f) + 2);
		Assert.Equal(2, Play.amount(PlayerResourceType.PrimaryCurrency));
		// One below the limit: one more coin, then no more.
		set_coins(regen.RegenLimit - 1);
		Play.frames(regen.OnlineRegenRate * 3 * 60);
		Assert.Equal(regen.RegenLimit, Play.amount(PlayerResourceType.PrimaryCurrency));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void coins_regenerate_while_away_and_are_paid_on_return() 
	{
		string data = Play.new_data();
		FreshStart.run(typeof(MachineTests), nameof(leave_with_five_coins), data);
		// An hour later by the game's clock (its QA override file, read at the first look at the clock).
		File.WriteAllText(Path.Combine(data, "GCDateTime.txt"), System.DateTime.UtcNow.AddHours(1).ToString("o"));
		int coins = (int)FreshStart.run(typeof(MachineTests), nameof(come_back), data);
		Assert.InRange(coins, 5 + 3600 / 600, 5 + 3600 / 600 + 1);
	}

	public static object leave_with_five_coins(string data)
	{
		Play.start_to_machine(data);
		set_coins(5);
		Engine.Quit();
		return null;
	}

	public static object come_back(string data)
	{
		Play.start(data);
		Play.until(() => DialogWelcomeBack.IsDisplayed, 30f, "welcome back shown");
		Assert.Equal(0, Debug.ExceptionCount);
		return Play.amount(PlayerResourceType.PrimaryCurrency);
	}

	[Fact]
	public void currencies_are_spent_only_as_far_as_they_go() { FreshStart.run(typeof(MachineTests), nameof(spend), Play.new_data()); }

	public static object spend(string data)
	{
		Play.start_to_machine(data);
		int dollars = Play.amount(PlayerResourceType.PremiumCurrency);
		Assert.True(resources.remove_amount(PlayerResourceType.PremiumCurrency, dollars, PlayerResourceChangeType.Debug));
		Assert.False(resources.remove_amount(PlayerResourceType.PremiumCurrency, 1, PlayerResourceChangeType.Debug));
		Assert.Equal(0, Play.amount(PlayerResourceType.PremiumCurrency));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void the_shake_meter_fills_while_playing_and_the_shake_button_spends_it() { FreshStart.run(typeof(MachineTests), nameof(shake), Play.new_data()); }

	public static object shake(string data)
	{
		Play.start_to_machine(data);
		ShakeSystem shake = MonoBehaviourSingleton<ShakeSystem>.Instance;
		// Nothing charged: the button does nothing.
		UICamera.Click(Play.hud_button("ShakeButton"));
		Assert.False(shake.IsShaking);
		charge_and_shake();
		Assert.True(shake.IsShaking);
		Assert.Equal(ShakeSystem.ShakeLevel.None, shake.CurrentShakeLevel);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	/// <summary>
	/// Runs the body as the game's edition of that app type: its app info (a settings asset found first in the folder that
	/// the setting UNITY_RESOURCES_PATH names) says so, and the start places what that edition's scene holds.
	/// </summary>
	internal static void as_edition(string app_type, string body, System.Type tests = null)
	{
		string resources = Play.new_data();
		Directory.CreateDirectory(resources);
		string app_info = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "AppInfo.json"));
		File.WriteAllText(Path.Combine(resources, "AppInfo.json"), System.Text.RegularExpressions.Regex.Replace(app_info, "\"m_app_type\": \"\\w+\"", "\"m_app_type\": \"" + app_type + "\""));
		System.Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", resources);
		try { FreshStart.run(tests ?? typeof(MachineTests), body, Play.new_data()); }
		finally { System.Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null); }
	}

	/// <summary>One shake level charged over minutes of play (in frames of a quarter second), then the shake button.</summary>
	private static void charge_and_shake()
	{
		ShakeSystem shake = MonoBehaviourSingleton<ShakeSystem>.Instance;
		Engine.FrameStep = 0.25f;
		Play.until(() => shake.CurrentShakeLevel == ShakeSystem.ShakeLevel.Small, ShakeSystem.POINTS_PER_SHAKE_LEVEL + 10, "one shake level charged");
		Engine.FrameStep = 1f / 60f;
		UICamera.Click(Play.hud_button("ShakeButton"));
	}

	[Fact]
	public void on_the_pirates_machine_the_shake_fires_the_cannon() { as_edition("CoinDozerPirates", nameof(cannon)); }

	public static object cannon(string data)
	{
		Play.start_to_machine(data);
		Assert.Equal("Pirates", MachineProxy.CurrentMachineIdentifier);
		Assert.IsType<ShakeSystemCannon>(MonoBehaviourSingleton<ShakeSystem>.Instance);
		charge_and_shake();
		Play.frames(30);
		// A level-one shake fires one cannonball coin from the cannon.
		Assert.Single(MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField, item => item is Coin coin && coin.SpawnType == Coin.CoinSpawnType.ShakeCannon);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void on_the_jackpot_machine_the_shake_launches_the_dice() { as_edition("CoinDozerJackpot", nameof(dice)); }

	public static object dice(string data)
	{
		Play.start_to_machine(data);
		Assert.Equal("Jackpot", MachineProxy.CurrentMachineIdentifier);
		Transform left = MachineProxy.CurrentMachine.get_named_transform("MachineJackpotDice01");
		charge_and_shake();
		// The launch clip's event throws the dice: two, from the machine's die spawn points.
		System.Func<Rigidbody[]> dice = () => Object.FindObjectsOfType<Rigidbody>().Where(body => body.name.StartsWith("Die")).ToArray();
		Assert.Empty(dice());
		Play.until(() => dice().Length == 2, 5f, "the dice launched");
		Assert.Contains(dice(), die => die.transform.position == left.position);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void on_the_haunted_machine_full_moon_starts_counts_down_its_hud_button_opens_its_dialog_and_it_ends() { as_edition("CoinDozerHaunted", nameof(full_moon)); }

	public static object full_moon(string data)
	{
		Play.start_to_machine(data);
		Assert.Equal("Haunted", MachineProxy.CurrentMachineIdentifier);
		FullMoonMode moon = MonoBehaviourSingleton<FullMoonMode>.Instance;
		System.Func<bool> active = () => ((NamedValueBool)NamedValueRegistry.Root.get_named_value("FullMoonMode.IsModeActive")).get_value();
		System.Func<float> remaining = () => moon.FullMoonModeTimeRemaining;
		Assert.False(active());
		// A common prize on the field when the full moon comes is turned into its line's rare prize (it reports the rare one's ids).
		ItemTypePrize prize = MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_specific_prize("Trinkets", 0).GetComponent<ItemTypePrize>();
		Assert.Equal(Rarity.Common, prize.Rarity);
		// The full moon time comes from the debug menu's machine page (the only giver of full moon time in the game).
		Play.debug_menu("[Machine]", "[Full Moon]", "+30 Seconds Full Moon");
		Play.until(active, 10f, "full moon on");
		float start = remaining();
		Play.frames(5 * 60);
		Assert.InRange(remaining(), start - 6f, start - 4f);
		Assert.Equal("Trinket4", prize.ItemId);
		// The HUD's full moon button opens its dialog: its bar shows the dialog's fill value, its more-time button buys
		// (as the code stands, no time at no cost), its Close closes it.
		bool bought = false;
		FullMoonMode.on_full_moon_time_purchased_event += time => bought = true;
		UICamera.Click(Play.child(MachineProxy.CurrentMachine.gameObject, "FullMoonButton"));
		Play.frames(2);
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		Transform dialog = dialogs.get_dialog("FullMoon").transform;
		Assert.Equal(moon.m_full_moon_mode_dialog_fill_bar.get_value(), dialog.Find("FillBar").GetComponent<UISprite>().fillAmount);
		UICamera.Click(dialog.Find("MoreTimeButton").gameObject);
		Assert.True(bought);
		UICamera.Click(dialog.Find("CloseButton").gameObject);
		Play.frames(2);
		Assert.False(dialogs.is_dialog_open("FullMoon"));
		Play.until(() => !active(), 60f, "full moon over");
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}
}
