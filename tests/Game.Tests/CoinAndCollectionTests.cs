using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The regular prize spawn, the gift coins power and the values handed to the prediction models (the coin and prize
/// chain from the pit is played from the start in MachineTests and CollectionFeatureTests).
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

	/// <summary>The scene pieces a prize spawn needs: the machine and the item storage, with an empty field.</summary>
	static void set_up_item_systems()
	{
		new GameObject("MachineProxy").AddComponent<MachineProxy>();
		ItemStorage storage = new GameObject("ItemStorage").AddComponent<ItemStorage>();
		typeof(ItemStorage).GetProperty("CollectablesOnField").SetValue(storage, new List<ItemCollectable>());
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
	static void create_prize_line(params string[] item_ids)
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
		}
		set_field(line, "m_item_prefabs", prefabs);
		manager.init();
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
