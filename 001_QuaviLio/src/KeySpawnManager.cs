using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns crafting keys into the machine and handles them as the CraftingKey item system:
/// a collected key adds one crafting item of its rarity to the player. Key prefabs are found by
/// group id, which is the KeyType name.
/// </summary>
public class KeySpawnManager : MonoBehaviourSingleton<KeySpawnManager>
{
	private const string SPAWN_TRANSFORM_NAME = "TrinketSpawnTransform";
	private const float SPAWN_RANGE_X = 0.3f;	// Keys land at a random x within this distance of the centre.
	private const int SIMULATED_SPAWN_COUNT = 1000;

	/// <summary>
	/// Key rarities; the names are the group ids of the key prefabs.
	/// </summary>
	public enum KeyType
	{
		Common,
		Uncommon,
		Rare,
		SuperRare,
		SpecialEvent
	}

	/// <summary>
	/// The prefab spawned for one key type.
	/// </summary>
	[Serializable]
	public class KeyPrefab
	{
		public KeyType Type;
		public GameObject Prefab;
	}

	/// <summary>
	/// How likely a random key is to be of one type.
	/// </summary>
	[Serializable]
	public class WeightedKey : IWeightedObject
	{
		public KeyType Type;
		[SerializeField] private float m_weight = 1.0f;

		/// <summary>
		/// Relative chance of this type among the random keys.
		/// </summary>
		public float Weight { get { return m_weight; } }

		/// <summary>
		/// "Type: weight", as the debug menu lists it.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}: {1}", Type, m_weight);
		}
	}

	[SerializeField] private List<KeyPrefab> m_key_prefabs = new List<KeyPrefab>();
	[SerializeField] private List<WeightedKey> m_weighted_key_data = new List<WeightedKey>();

	private bool m_item_interface_added = false;

	/// <summary>
	/// Raised for each key the player collects.
	/// </summary>
	public static event Action<ItemCollectable> on_key_collected_event;

	/// <summary>
	/// The weights random keys are picked by.
	/// </summary>
	public List<WeightedKey> WeightedKeyData { get { return m_weighted_key_data; } }

	/// <summary>
	/// How many keys of each type a thousand random picks give right now, by type name.
	/// </summary>
	public Dictionary<string, int> SimulatedSpawns
	{
		get
		{
			Dictionary<string, int> counts = new Dictionary<string, int>();
			List<WeightedKey> pool = get_random_key_pool();
			for (int i = 0; i < SIMULATED_SPAWN_COUNT && pool.Count > 0; ++i)
			{
				string type = pool.get_random_weighted_entry().Type.ToString();
				int count;
				counts.TryGetValue(type, out count);
				counts[type] = count + 1;
			}
			return counts;
		}
	}

	/// <summary>
	/// Registers the CraftingKey item system with the ItemCollector; later calls do nothing.
	/// </summary>
	public void init()
	{
		if (m_item_interface_added)
		{
			return;
		}
		m_item_interface_added = true;

		ItemInterface key_interface = new ItemInterface();
		key_interface.on_item_collected_event += collect_item;
		key_interface.on_item_guttered_event += remove_item;
		key_interface.on_item_discarded_event += remove_item;
		key_interface.on_item_created_event += create_item;
		key_interface.on_item_delist_event += delist_item;
		Singleton<ItemCollector>.Instance.add_interface(ItemInterface.SystemType.CraftingKey, key_interface);
	}

	/// <summary>
	/// The crafting item a key type adds.
	/// </summary>
	public PlayerResourceType get_player_resource_from_key_type(KeyType key_type)
	{
		switch (key_type)
		{
			case KeyType.Common: return PlayerResourceType.CraftingItemCommon;
			case KeyType.Uncommon: return PlayerResourceType.CraftingItemUncommon;
			case KeyType.Rare: return PlayerResourceType.CraftingItemRare;
			case KeyType.SuperRare: return PlayerResourceType.CraftingItemSuperRare;
			case KeyType.SpecialEvent: return PlayerResourceType.CraftingItemSpecialEvent;
			default: return PlayerResourceType.Invalid;
		}
	}

	/// <summary>
	/// The key prefab of a group id (a KeyType name), or null for an unknown one.
	/// </summary>
	public GameObject get_key_prefab(string group_id)
	{
		KeyType key_type;
		if (!try_parse_key_type(group_id, out key_type))
		{
			return null;
		}
		KeyPrefab key_prefab = m_key_prefabs.Find(x => x.Type == key_type);
		return key_prefab != null ? key_prefab.Prefab : null;
	}

	/// <summary>
	/// A key of the group. With display_only the prefab's own item is returned, for names and
	/// icons; otherwise a new key object. Null for an unknown group.
	/// </summary>
	public ItemCollectable create_item(string group_id, string item_id, bool display_only = false)
	{
		GameObject prefab = get_key_prefab(group_id);
		if (prefab == null)
		{
			return null;
		}
		if (display_only)
		{
			return prefab.GetComponent<ItemCollectable>();
		}
		return create_at_location(prefab, prefab.transform.position, prefab.transform.rotation);
	}

	/// <summary>
	/// A new key object from the prefab at that place; null when the prefab is no item.
	/// </summary>
	public ItemCollectable create_at_location(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		if (prefab == null)
		{
			return null;
		}
		GameObject key_object = (GameObject)Instantiate(prefab, position, rotation);
		key_object.name = prefab.name;
		ItemCollectable item = key_object.GetComponent<ItemCollectable>();
		if (item == null)
		{
			Destroy(key_object);
		}
		return item;
	}

	/// <summary>
	/// Drops a key of the group into the machine and puts it in item storage. Returns the key
	/// object, or null when there is no machine or no such key.
	/// </summary>
	public GameObject spawn_key(string group_id, string metrics_source)
	{
		if (!MachineProxy.HasCurrentMachine)
		{
			return null;
		}
		ItemCollectable item = create_item(group_id, null, false);
		if (item == null)
		{
			return null;
		}

		Transform spawn_transform = MachineProxy.CurrentMachine.get_named_transform(SPAWN_TRANSFORM_NAME);
		if (spawn_transform != null)
		{
			Vector3 position = spawn_transform.position;
			position.x += UnityEngine.Random.Range(-SPAWN_RANGE_X, SPAWN_RANGE_X);
			item.transform.position = position;
			item.transform.rotation = spawn_transform.rotation;
		}

		Utility.automation_log_spawn_info("CraftingKey", group_id, metrics_source);
		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(item);
		return item.gameObject;
	}

	/// <summary>
	/// Spawns one key picked by weight. Super rare keys are left out until they are unlocked, and
	/// special event keys are never picked at random.
	/// </summary>
	public void spawn_random_weighted_key()
	{
		List<WeightedKey> pool = get_random_key_pool();
		if (pool.Count == 0)
		{
			return;
		}
		spawn_key(pool.get_random_weighted_entry().Type.ToString(), "Random");
	}

	private List<WeightedKey> get_random_key_pool()
	{
		bool super_rare_unlocked = MonoBehaviourSingleton<CraftingManager>.Instance != null && MonoBehaviourSingleton<CraftingManager>.Instance.SuperRareUnlocked;
		return m_weighted_key_data.FindAll(x => x.Type != KeyType.SpecialEvent && (x.Type != KeyType.SuperRare || super_rare_unlocked) && x.Weight > 0.0f);
	}

	/// <summary>
	/// A collected key adds one crafting item of its type, then is removed from the field.
	/// </summary>
	private void collect_item(ItemCollectable item)
	{
		if (item == null)
		{
			return;
		}
		KeyType key_type;
		if (try_parse_key_type(item.GroupId, out key_type))
		{
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(get_player_resource_from_key_type(key_type), 1, PlayerResourceChangeType.ItemKey, null, item.GroupId);
		}
		if (on_key_collected_event != null)
		{
			on_key_collected_event(item);
		}
		Destroy(item.gameObject);
	}

	/// <summary>
	/// A guttered or discarded key is simply removed.
	/// </summary>
	private void remove_item(ItemCollectable item)
	{
		if (item != null)
		{
			Destroy(item.gameObject);
		}
	}

	private void delist_item(ItemCollectable item)
	{
		MonoBehaviourSingleton<ItemStorage>.Instance.remove_item_collectable(item);
	}

	private static bool try_parse_key_type(string group_id, out KeyType key_type)
	{
		key_type = KeyType.Common;
		if (string.IsNullOrEmpty(group_id) || !Enum.IsDefined(typeof(KeyType), group_id))
		{
			return false;
		}
		key_type = (KeyType)Enum.Parse(typeof(KeyType), group_id);
		return true;
	}

	private void Awake()
	{
		Instance = this;
	}
}
