using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Coins, prize lines and the values handed to the prediction models, through the item chain the
/// game joins in Main (detector, ItemHandler, ItemCollector, the system's manager).
/// </summary>
public class CoinAndCollectionTests : EngineTestBase
{

	static void set_field(object target, string name, object value)
	{
		System.Type type = target.GetType();
		FieldInfo field = null;
		while (field == null && type != null)
		{
			field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			type = type.BaseType;
		}
		field.SetValue(target, value);
	}

	/// <summary>
	/// The scene pieces Main wires: item storage (with an empty field), the coin and prize systems
	/// registered with ItemCollector as Main registers them, and the detectors' ItemHandler.
	/// </summary>
	static void set_up_item_systems()
	{
		new GameObject("MachineProxy").AddComponent<MachineProxy>();
		ItemStorage storage = new GameObject("ItemStorage").AddComponent<ItemStorage>();
		typeof(ItemStorage).GetProperty("CollectablesOnField").SetValue(storage, new List<ItemCollectable>());
		new GameObject("CoinManager").AddComponent<CoinManager>();
		// The game registers its item systems once (Main); the in-game unit tests register mocks of their own, so
		// each test registers the game's again.
		var interfaces = (System.Collections.IDictionary)typeof(ItemCollector).GetField("m_item_interfaces", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Singleton<ItemCollector>.Instance);
		interfaces.Remove(ItemInterface.SystemType.Coin);
		interfaces.Remove(ItemInterface.SystemType.Prize);
		ItemInterface coin_interface = new ItemInterface();
		coin_interface.on_item_collected_event += item => MonoBehaviourSingleton<CoinManager>.Instance.collect_item(item);
		Singleton<ItemCollector>.Instance.add_interface(ItemInterface.SystemType.Coin, coin_interface);
		ItemInterface prize_interface = new ItemInterface();
		prize_interface.on_item_collected_event += item => MonoBehaviourSingleton<CollectionsManager>.Instance.collect_item(item);
		prize_interface.on_item_delist_event += item => MonoBehaviourSingleton<ItemStorage>.Instance.remove_item_collectable(item);
		Singleton<ItemCollector>.Instance.add_interface(ItemInterface.SystemType.Prize, prize_interface);
		Singleton<ItemHandler>.Instance.unsubscribe();
		Singleton<ItemHandler>.Instance.init();
	}

	/// <summary>
	/// The player's coins (none) and premium currency (premium_amount).
	/// </summary>
	static PlayerResourceManager create_wallet(int premium_amount = 0)
	{
		GameObject manager_object = new GameObject("PlayerResourceManager");
		PlayerResourceManager wallet = manager_object.AddComponent<PlayerResourceManager>();
		add_resource(manager_object, PlayerResourceType.PrimaryCurrency, 0);
		add_resource(manager_object, PlayerResourceType.PremiumCurrency, premium_amount);
		wallet.init();
		return wallet;
	}

	static void add_resource(GameObject manager_object, PlayerResourceType type, int amount)
	{
		GameObject resource_object = new GameObject(type.ToString());
		resource_object.transform.parent = manager_object.transform;
		PlayerResource resource = resource_object.AddComponent<PlayerResource>();
		set_field(resource, "m_identifier", type.ToString());
		set_field(resource, "m_player_resource_type", type);
		set_field(resource, "m_default_amount", amount);
	}

	/// <summary>
	/// A prize line "Ducky" under a CollectionsManager, with one prize prefab per item id.
	/// </summary>
	static Collection create_prize_line(params string[] item_ids)
	{
		CollectionsManager manager = new GameObject("CollectionsManager").AddComponent<CollectionsManager>();
		GameObject line_object = new GameObject("Ducky");
		line_object.transform.parent = manager.transform;
		Collection line = line_object.AddComponent<Collection>();
		set_field(line, "m_prize_line_identifier", "Ducky");
		ItemTypePrize[] prefabs = new ItemTypePrize[item_ids.Length];
		for (int i = 0; i < item_ids.Length; i++)
		{
			prefabs[i] = new GameObject(item_ids[i]).AddComponent<ItemTypePrize>();
			set_field(prefabs[i], "m_system_id", "Prize");
			set_field(prefabs[i], "m_group_id", "Ducky");
			set_field(prefabs[i], "m_item_id", item_ids[i]);
			set_field(prefabs[i], "m_sell_value", 10);
		}
		set_field(line, "m_item_prefabs", prefabs);
		manager.init();
		return line;
	}

	static void drop_into_pit(GameObject item_object)
	{
		new GameObject("Pit").AddComponent<DetectorCollection>().SendMessage("OnTriggerEnter", item_object.GetComponent<Collider>());
	}

	/// <summary>
	/// A basic coin put on the field and dropped in the pit is queued, then collected after the
	/// physics step: its value is paid to the player and the coin goes back to the pool.
	/// </summary>
	[Fact]
	public void coin_in_the_pit_is_paid_to_the_player()
	{
		set_up_item_systems();
		PlayerResourceManager wallet = create_wallet();
		GameObject prefab = new GameObject("BasicCoin");
		prefab.AddComponent<BoxCollider>();
		Coin prefab_coin = prefab.AddComponent<Coin>();
		set_field(prefab_coin, "m_system_id", "Coin");
		set_field(prefab_coin, "m_group_id", "Basic");
		RewardCoin reward = prefab.AddComponent<RewardCoin>();
		set_field(reward, "m_use_basic_coin_value", true);
		ActivatorReward activator = prefab.AddComponent<ActivatorReward>();
		set_field(activator, "m_trigger_type", Activator.TriggerType.OnCollection);
		set_field(activator, "m_rewards", new RewardBase[] { reward });
		Coin.BasicCoinValue = 5;
		int paid = -1;
		System.Action<Coin, int, bool> listener = (collected, amount, rescued) => paid = amount;
		CoinManager.on_coin_collected_event += listener;
		try
		{
			Coin coin = Coin.spawn(prefab, Vector3.zero, Quaternion.identity, Coin.CoinSpawnType.Normal);
			Assert.Equal(1, MonoBehaviourSingleton<ItemStorage>.Instance.count_items("Coin"));
			drop_into_pit(coin.gameObject);
			Assert.Equal(0, wallet.get_amount(PlayerResourceType.PrimaryCurrency));
			Singleton<ItemHandler>.Instance.process_queues();

			Assert.Equal(5, wallet.get_amount(PlayerResourceType.PrimaryCurrency));
			Assert.Equal(5, paid);
			Assert.Equal(0, MonoBehaviourSingleton<ItemStorage>.Instance.count_items("Coin"));
			Assert.False(coin.gameObject.activeSelf);
			Assert.Same(coin, Coin.instantiate_coin(prefab, Vector3.zero, Quaternion.identity));
		}
		finally { CoinManager.on_coin_collected_event -= listener; Coin.BasicCoinValue = 1; Coin.clear_coin_pool(); }
	}

	/// <summary>The prize that completes a set raises the line's bonus level; a prize already held twice does not.</summary>
	[Fact]
	public void prize_completing_a_set_raises_the_bonus_level()
	{
		set_up_item_systems();
		Collection line = create_prize_line("Red", "Blue");
		line.modify_prize_count("Red", 2);
		var changes = new List<string>();
		System.Action<string, int, int> listener = (id, before, now) => changes.Add(id + ":" + before + ">" + now);
		Collection.on_prize_bonus_level_changed_event += listener;
		try
		{
			GameObject prize = MonoBehaviourSingleton<CollectionsManager>.Instance.create_item("Ducky", "Blue").gameObject;
			prize.AddComponent<SphereCollider>();
			drop_into_pit(prize);
			Singleton<ItemHandler>.Instance.process_queues();
			line.modify_prize_count("Red", 1);
		}
		finally { Collection.on_prize_bonus_level_changed_event -= listener; }

		Assert.Equal(new[] { "Ducky:0>1" }, changes);
		Assert.Equal(1, line.get_prize_count(1));
	}

	/// <summary>
	/// The machine's regular prize spawn puts the queued prize on the field first, and spawns
	/// nothing while the field holds its maximum of prizes.
	/// </summary>
	[Fact]
	public void regular_prize_spawn_takes_the_queue_first_and_stops_at_the_field_limit()
	{
		set_up_item_systems();
		create_prize_line("Red", "Blue");
		CollectionsManager manager = MonoBehaviourSingleton<CollectionsManager>.Instance;
		set_field(manager, "m_max_prizes_on_field", 1);
		manager.queue_specific_prize("Ducky", 1);

		GameObject first = manager.spawn_random_prize_within_limits("Original");
		GameObject second = manager.spawn_random_prize_within_limits("Original");

		Assert.Equal("Blue", first.GetComponent<ItemTypePrize>().ItemId);
		Assert.Null(second);
		Assert.Equal(1, MonoBehaviourSingleton<ItemStorage>.Instance.count_items("Prize"));
		Assert.Equal(0, manager.NumPendingForcedSpawns);
	}

	/// <summary>
	/// A bonus item bought through BonusItemsManager is applied, takes its premium currency cost
	/// and counts the activation; one the player cannot afford is refused without charge.
	/// </summary>
	[Fact]
	public void bonus_item_purchase_charges_premium_currency_and_counts_activations()
	{
		new GameObject("MachineProxy").AddComponent<MachineProxy>();
		PlayerResourceManager wallet = create_wallet(6000);
		BonusItemsManager bonus_items = new GameObject("BonusItemsManager").AddComponent<BonusItemsManager>();
		GameObject item_object = new GameObject("MoonCoin");
		item_object.transform.parent = bonus_items.transform;
		MoonCoinPremiumItem item = item_object.AddComponent<MoonCoinPremiumItem>();
		set_field(item, "m_identifier", "MoonCoin");
		bonus_items.init();

		Assert.True(bonus_items.purchase_item("MoonCoin", "Test"));
		Assert.False(bonus_items.purchase_item("MoonCoin", "Test"));

		Assert.Equal(1000, wallet.get_amount(PlayerResourceType.PremiumCurrency));
		Assert.Equal(1, item.ActivationsLifetime);
	}

	/// <summary>
	/// The gift coins power bought with dozer dollars adds its coins to the player's friend-coin
	/// gifts through ItemHandler; one the player cannot afford grants nothing.
	/// </summary>
	[Fact]
	public void gift_coins_power_adds_its_coins_to_the_player()
	{
		PlayerResourceManager wallet = create_wallet(6);
		GiftCoinsPremiumPower power = new GameObject("GiftCoins").AddComponent<GiftCoinsPremiumPower>();
		set_field(power, "m_item_handler", Singleton<ItemHandler>.Instance);
		power.DozerDollarCost = 6;
		power.GiftCoinsAmount = 10;
		int before = SaveSystemHelper.get_int("Gifts.FriendCoin.Count", 0);

		Assert.True(power.activate());
		Assert.False(power.activate());

		Assert.Equal(before + 10, SaveSystemHelper.get_int("Gifts.FriendCoin.Count", 0));
		Assert.Equal(0, wallet.get_amount(PlayerResourceType.PremiumCurrency));
	}

	/// <summary>Selling a prize not held raises the cannot-sell event and pays nothing; a held one is paid.</summary>
	[Fact]
	public void selling_a_prize_not_held_is_refused()
	{
		PlayerResourceManager wallet = create_wallet();
		Collection line = create_prize_line("Red");
		int refused = 0;
		System.Action on_refused = () => refused++;
		Collection.on_prize_cannot_sell_event += on_refused;
		try
		{
			line.sell_trinket(0);
			Assert.Equal(1, refused);
			Assert.Equal(0, wallet.get_amount(PlayerResourceType.PrimaryCurrency));

			line.modify_prize_count("Red", 1);
			line.sell_trinket(0);
		}
		finally { Collection.on_prize_cannot_sell_event -= on_refused; }
		Assert.Equal(1, refused);
		Assert.Equal(10, wallet.get_amount(PlayerResourceType.PrimaryCurrency));
		Assert.Equal(0, line.get_prize_count(0));
	}

	/// <summary>An update request lets the collectors fill their slots; a cleared slot is left out of the copy.</summary>
	[Fact]
	public void stats_update_request_returns_the_collected_values()
	{
		System.Action collector = () => { Stats.set_value(7, 42); Stats.set_value(8, null); };
		Stats.set_value(8, "stale");
		Stats.on_update_requested_event += collector;
		try
		{
			Dictionary<int, object> values = Stats.request_update();
			Assert.Equal(42, values[7]);
			Assert.False(values.ContainsKey(8));
		}
		finally { Stats.on_update_requested_event -= collector; Stats.set_value(7, null); }
	}
}
