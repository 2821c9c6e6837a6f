using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene manager of the prize lines (the Collection children of its object) and of the prize
/// item system: it creates prizes, and a prize reaching the collection pit is added to its line,
/// pays what the activators on it give (OnCollection) and leaves the field.
/// </summary>
public class CollectionsManager : MonoBehaviourSingleton<CollectionsManager>
{
	/// <summary>
	/// Why a prize was spawned (passed on to on_prize_spawned_event).
	/// </summary>
	public enum PrizeSpawnType
	{
		Normal,
		FTUE,
		Debug,
		DebugCheat,
		SpinWheel,
		RewardPrizeSpawn,
		PrizelineSpawn,
		FeaturedNewPrizeLine,
		FullMoonTransform,
		FullMoonTransformNearMiss,
		BonusItemPrizeBox,
		GiantCoinPrizeLineBonus,
		RewardedChest
	}

	/// <summary>
	/// What one tier of the refactored prize lines asks: a total count of each prize by its rarity
	/// (slots Common, Uncommon, Rare, SuperRare), and the premium cost of buying the upgrade.
	/// </summary>
	[System.Serializable]
	public class TierData
	{
		[SerializeField] int[] m_prize_requirements;
		[SerializeField] int m_premium_upgrade_tier_cost;

		public TierData(int[] prize_requirements, int premium_upgrade_tier_cost)
		{
			m_prize_requirements = prize_requirements;
			m_premium_upgrade_tier_cost = premium_upgrade_tier_cost;
		}

		public int PremiumUpgradeTierCost { get { return m_premium_upgrade_tier_cost; } }

		/// <summary>
		/// The count asked for a prize of the rarity (its lowest flag); 0 for a slot not given.
		/// </summary>
		public int get_required_prize_count(Rarity rarity)
		{
			int slot = 0;
			int flags = (int)rarity;
			while (flags > 1 && (flags & 1) == 0) { flags >>= 1; slot++; }
			if (m_prize_requirements == null || slot >= m_prize_requirements.Length) { return 0; }
			return m_prize_requirements[slot];
		}
	}

	/// <summary>
	/// Corners of the box that items on the field must stay in (ItemStorage discards the others).
	/// </summary>
	public static readonly Vector3 OUT_OF_BOUNDS_MIN_POINT = new Vector3(-100f, -100f, -100f);
	public static readonly Vector3 OUT_OF_BOUNDS_MAX_POINT = new Vector3(100f, 100f, 100f);

	const string HAS_SPAWNED_BEFORE_SAVE_KEY = "CollectionsManager.HasSpawnedBefore";
	const string PRIZE_SYSTEM_ID = "Prize";
	/// <summary>
	/// Machine name of the prize lines open on every machine.
	/// </summary>
	const string SHARED_MACHINE_NAME = "Shared";
	const string TRINKET_SPAWN_TRANSFORM = "TrinketSpawnTransform";
	/// <summary>
	/// How far either side of the spawn point a randomly placed prize drops.
	/// </summary>
	const float TRINKET_SPAWN_RANGE_X = 0.3f;
	/// <summary>
	/// No rarity given: prizes of every rarity.
	/// </summary>
	const Rarity ANY_RARITY = (Rarity)0;

	/// <summary>(prize, XP it gave, rescued from the gutter)</summary>
	public static event System.Action<ItemCollectable, int, bool> on_prize_collected_event;
	public static event System.Action<ItemCollectable> on_prize_guttered_event;
	/// <summary>(prize metrics id, spawn type, FTUE index or -1)</summary>
	public static event System.Action<string, PrizeSpawnType, int> on_prize_spawned_event;
	/// <summary>A prize went into the player's collection.</summary>
	public static event System.Action on_trinket_received_event;

	public GameObject PREFAB_FX_NEW_PRIZE_SPARKLE;

	[SerializeField] TierData[] m_tier_requirements_data = new TierData[0];
	/// <summary>
	/// Prizes the field may hold before the regular spawn stops (see MaxPrizesOnField).
	/// </summary>
	[SerializeField] int m_max_prizes_on_field = 5;

	Collection[] m_collections = new Collection[0];
	Queue<KeyValuePair<string, int>> m_forced_prize_queue = new Queue<KeyValuePair<string, int>>();

	public Collection[] Collections { get { return m_collections; } }

	public Collection[] AvailableCollections
	{
		get { return System.Array.FindAll(m_collections, collection => collection.IsAvailable); }
	}

	public TierData[] TierRequirementsData { get { return m_tier_requirements_data; } }

	public bool PrizeLineRefactorEnabled { get { return ABVariables.get_bool("Prizes.Prizelines.Refactor.Enabled", false); } }

	public bool PrizeLineFTUEEnabled { get { return ABVariables.get_bool("Prizes.Prizelines.FTUE.Enabled", false); } }

	public bool HasSpawnedBefore { get { return SaveSystemHelper.load_bool(HAS_SPAWNED_BEFORE_SAVE_KEY); } }

	public int NumPendingForcedSpawns { get { return m_forced_prize_queue.Count; } }

	public int TotalNumCollectedPrizes
	{
		get
		{
			int total = 0;
			foreach (Collection collection in m_collections) { total += collection.NumCollectedPrizes; }
			return total;
		}
	}

	public int TotalTiersCompleted
	{
		get
		{
			int total = 0;
			foreach (Collection collection in m_collections) { total += collection.Tier; }
			return total;
		}
	}

	void Awake()
	{
		MonoBehaviourSingleton<CollectionsManager>.Instance = this;
	}

	/// <summary>
	/// Finds the prize lines under this object and initialises them.
	/// </summary>
	public void init()
	{
		StopwatchHelper.Start();
		m_collections = GetComponentsInChildren<Collection>(true);
		foreach (Collection collection in m_collections) { collection.init(); }
		StopwatchHelper.Stop();
	}

	public Collection find_collection_by_identifier(string prize_line_identifier)
	{
		return System.Array.Find(m_collections, collection => collection.PrizeLineIdentifier == prize_line_identifier);
	}

	public Collection find_collection_by_bonus_identifier(string bonus_identifier)
	{
		return System.Array.Find(m_collections, collection => collection.BonusIdentifier == bonus_identifier);
	}

	public Collection find_collection_with_highest_sort_weight()
	{
		Collection best = null;
		foreach (Collection collection in m_collections)
		{
			if (best == null || collection.SortWeight > best.SortWeight) { best = collection; }
		}
		return best;
	}

	/// <summary>
	/// The line a prize belongs to: the line named by its group id, else the line holding its item id.
	/// </summary>
	Collection find_collection_of_prize(ItemCollectable prize)
	{
		Collection collection = find_collection_by_identifier(prize.GroupId);
		if (collection != null) { return collection; }
		return System.Array.Find(m_collections, candidate => candidate.get_index_from_item_id(prize.ItemId) >= 0);
	}

	/// <summary>
	/// The prefab of a prize (group id = prize line, item id); null when unknown.
	/// </summary>
	public ItemTypePrize get_specific_prize(string group_id, string item_id)
	{
		Collection collection = find_collection_by_identifier(group_id);
		if (collection == null) { return null; }
		int index = collection.get_index_from_item_id(item_id);
		return index < 0 ? null : collection.ItemPrefabs[index];
	}

	/// <summary>
	/// The prefab of the prize with the id (group = prize line, item); null when unknown.
	/// </summary>
	public ItemTypePrize get_specific_prize(ItemCollectableID prize_id)
	{
		if (prize_id == null || prize_id.IsEmpty) { return null; }
		return get_specific_prize(prize_id.GroupID, prize_id.ItemID);
	}

	/// <summary>
	/// Makes a prize of a line (the item system's create handler). A display-only prize is the
	/// prefab itself; otherwise a new object, not yet on the field. Null for an unknown prize.
	/// </summary>
	public ItemTypePrize create_item(string group_id, string item_id, bool display_only = false)
	{
		ItemTypePrize prefab = get_specific_prize(group_id, item_id);
		if (prefab == null) { return null; }
		if (display_only) { return prefab; }
		return instantiate_prize(prefab);
	}

	ItemTypePrize instantiate_prize(ItemTypePrize prefab)
	{
		GameObject prize_object = (GameObject)Object.Instantiate(prefab.gameObject);
		prize_object.SetActive(true);
		return prize_object.GetComponent<ItemTypePrize>();
	}

	/// <summary>
	/// Puts a prize of the line (index within the line, or a random prize for null) on the field;
	/// returns the new object or null.
	/// </summary>
	public GameObject spawn_specific_prize(string prize_line_identifier, int? index, PrizeSpawnType spawn_type = PrizeSpawnType.Normal, bool ignore_limits = false)
	{
		Collection collection = find_collection_by_identifier(prize_line_identifier);
		if (collection == null || collection.ItemPrefabs.Length == 0) { return null; }
		int prize_index = index.HasValue ? index.Value : Random.Range(0, collection.ItemPrefabs.Length);
		if (prize_index < 0 || prize_index >= collection.ItemPrefabs.Length) { return null; }
		return spawn_specific_prize(prize_line_identifier, collection.get_item_id_from_index(prize_index), spawn_type, ignore_limits);
	}

	/// <summary>
	/// Puts the prize (prize line, item id) on the field at the machine's prize spawn point; null
	/// for an unknown prize, or unless ignore_limits, when the field holds its maximum of prizes.
	/// (The spawn type has no default, so that a null item reads as the random prize of the other form.)
	/// </summary>
	public GameObject spawn_specific_prize(string prize_line_identifier, string item_id, PrizeSpawnType spawn_type, bool ignore_limits = false)
	{
		if (!ignore_limits && !HasRoomForPrize) { return null; }
		ItemTypePrize prefab = get_specific_prize(prize_line_identifier, item_id);
		if (prefab == null) { return null; }
		return spawn_prize(prefab, spawn_type, false, -1);
	}

	/// <summary>
	/// Prizes the field may hold: m_max_prizes_on_field, times the bonus mode boost factor while it runs.
	/// </summary>
	public int MaxPrizesOnField
	{
		get
		{
			TimedBoostBonusMode bonus_mode = BoostManager.get_timed_boost(BoostType.TimedBoostBonusMode) as TimedBoostBonusMode;
			float factor = bonus_mode != null ? bonus_mode.ActiveFactorMaxPrizesOnField : 1f;
			return Mathf.FloorToInt(m_max_prizes_on_field * factor);
		}
	}

	bool HasRoomForPrize
	{
		get
		{
			ItemStorage storage = MonoBehaviourSingleton<ItemStorage>.Instance;
			return storage == null || storage.count_items(PRIZE_SYSTEM_ID) < MaxPrizesOnField;
		}
	}

	/// <summary>
	/// The machine's regular prize spawn: nothing while the field holds its maximum of prizes;
	/// else the next scripted FTUE prize, else the next queued prize, else a random prize or
	/// treasure of the lines open on the machine. Returns the prize object or null.
	/// </summary>
	public GameObject spawn_random_prize_within_limits(string machine_identifier, PrizeSpawnType spawn_type = PrizeSpawnType.Normal)
	{
		if (!HasRoomForPrize) { return null; }

		FTUESpawnManager ftue_spawn_manager = MonoBehaviourSingleton<FTUESpawnManager>.Instance;
		if (ftue_spawn_manager != null)
		{
			int ftue_index = ftue_spawn_manager.CurrentPrizeIndex;
			ItemTypePrize ftue_prize = ftue_spawn_manager.get_next_prize();
			if (ftue_prize != null) { return spawn_prize(ftue_prize, PrizeSpawnType.FTUE, true, ftue_index); }
		}

		while (m_forced_prize_queue.Count > 0)
		{
			KeyValuePair<string, int> forced = m_forced_prize_queue.Dequeue();
			Collection collection = find_collection_by_identifier(forced.Key);
			if (collection == null || forced.Value < 0 || forced.Value >= collection.ItemPrefabs.Length) { continue; }
			return spawn_prize(collection.ItemPrefabs[forced.Value], spawn_type, true, -1);
		}

		return spawn_random_prize(machine_identifier, spawn_type);
	}

	/// <summary>
	/// Puts a random prize on the field, whatever the field holds: one of the prizes of the given
	/// rarities (any rarity for none) in the lines of the given types open on the machine, picked
	/// by prize weight. With use_random_spawn_location it drops at a random point across the field,
	/// else at the spawn point. Null when no prize fits.
	/// </summary>
	public GameObject spawn_random_prize(string machine_identifier, PrizeSpawnType spawn_type, PrizeLineType prize_line_types = PrizeLineType.Prize | PrizeLineType.Treasure, Rarity rarities = ANY_RARITY, bool use_random_spawn_location = true)
	{
		ItemTypePrize prefab = get_random_prize(machine_identifier, prize_line_types, rarities);
		if (prefab == null) { return null; }
		return spawn_prize(prefab, spawn_type, use_random_spawn_location, -1);
	}

	/// <summary>
	/// The prize box's spawn: a random prize or treasure of the current machine (the box places it).
	/// </summary>
	public GameObject spawn_random_prize_from_box()
	{
		return spawn_random_prize(MachineProxy.CurrentMachineIdentifier, PrizeSpawnType.BonusItemPrizeBox, PrizeLineType.Prize | PrizeLineType.Treasure, ANY_RARITY, false);
	}

	/// <summary>
	/// A random prize prefab (by weight) of the given rarities (any for none) in the lines of the
	/// given types open on the machine; null when none fits.
	/// </summary>
	public ItemTypePrize get_random_prize(string machine_identifier, PrizeLineType prize_line_types, Rarity rarities)
	{
		return choose_by_weight(find_prizes(machine_identifier, prize_line_types, rarities));
	}

	/// <summary>
	/// A random prize prefab (by weight) of the rarity in the line named by the group id (the
	/// spawn type says what the prize is for); null when the line has none.
	/// </summary>
	public ItemTypePrize get_random_prize_prefab_for_group(string group_id, PrizeSpawnType spawn_type, Rarity rarity)
	{
		Collection collection = find_collection_by_identifier(group_id);
		if (collection == null) { return null; }
		List<ItemTypePrize> prizes = new List<ItemTypePrize>();
		add_prizes_of_rarity(collection, rarity, prizes);
		return choose_by_weight(prizes);
	}

	/// <summary>
	/// Whether the current machine has a prize of the given rarities in an open line of the given types.
	/// </summary>
	public bool has_available_prizes_for_specification(PrizeLineType prize_line_types, Rarity rarities)
	{
		return find_prizes(MachineProxy.CurrentMachineIdentifier, prize_line_types, rarities).Count > 0;
	}

	/// <summary>
	/// The prizes of the given rarities in the lines of the given types that are open (not locked)
	/// and belong to the machine or to every machine ("Shared").
	/// </summary>
	List<ItemTypePrize> find_prizes(string machine_identifier, PrizeLineType prize_line_types, Rarity rarities)
	{
		List<ItemTypePrize> prizes = new List<ItemTypePrize>();
		foreach (Collection collection in m_collections)
		{
			if (collection.IsLocked || (collection.PrizeLineType & prize_line_types) == 0) { continue; }
			if (collection.MachineName != SHARED_MACHINE_NAME && collection.MachineName != machine_identifier) { continue; }
			add_prizes_of_rarity(collection, rarities, prizes);
		}
		return prizes;
	}

	static void add_prizes_of_rarity(Collection collection, Rarity rarities, List<ItemTypePrize> prizes)
	{
		foreach (ItemTypePrize prefab in collection.ItemPrefabs)
		{
			if (prefab == null) { continue; }
			if (rarities == ANY_RARITY || (prefab.Rarity & rarities) != 0) { prizes.Add(prefab); }
		}
	}

	/// <summary>
	/// Picks one by weight; all alike when no prize has a weight.
	/// </summary>
	static ItemTypePrize choose_by_weight(List<ItemTypePrize> prizes)
	{
		if (prizes.Count == 0) { return null; }
		float total = 0f;
		foreach (ItemTypePrize prize in prizes) { total += Mathf.Max(0f, prize.Weight); }
		if (total <= 0f) { return prizes[Random.Range(0, prizes.Count)]; }

		float pick = Random.Range(0f, total);
		foreach (ItemTypePrize prize in prizes)
		{
			float weight = Mathf.Max(0f, prize.Weight);
			if (pick < weight) { return prize; }
			pick -= weight;
		}
		return prizes[prizes.Count - 1];
	}

	/// <summary>
	/// Makes a prize from the prefab and puts it on the field at the machine's prize spawn point
	/// (at a random x across the field with random_location): it gets the new-prize sparkle, its
	/// spawn activators fire and on_prize_spawned_event is raised.
	/// </summary>
	GameObject spawn_prize(ItemTypePrize prefab, PrizeSpawnType spawn_type, bool random_location, int ftue_index)
	{
		ItemTypePrize prize = instantiate_prize(prefab);
		prize.FTUEIndex = ftue_index;
		if (MachineProxy.HasCurrentMachine)
		{
			Transform spawn_transform = MachineProxy.CurrentMachine.get_named_transform(TRINKET_SPAWN_TRANSFORM);
			if (spawn_transform != null)
			{
				Vector3 position = spawn_transform.position;
				if (random_location) { position.x += Random.Range(-TRINKET_SPAWN_RANGE_X, TRINKET_SPAWN_RANGE_X); }
				prize.transform.position = position;
			}
		}

		Rigidbody body = prize.GetComponent<Rigidbody>();
		GameObject sparkle = PREFAB_FX_NEW_PRIZE_SPARKLE != null ? Utility.instantiate_child_to_parent(PREFAB_FX_NEW_PRIZE_SPARKLE, prize.gameObject) : null;
		if (body != null) { adjust_trinket_properties(prize, sparkle, body.mass, body.drag); }

		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(prize);
		Activator.activate_all_activators(prize, Activator.TriggerType.OnSpawn);
		SaveSystemHelper.save_bool(HAS_SPAWNED_BEFORE_SAVE_KEY, true);
		if (on_prize_spawned_event != null) { on_prize_spawned_event(prize.MetricsId, spawn_type, prize.FTUEIndex); }
		return prize.gameObject;
	}

	/// <summary>
	/// Fits a prize put on the field: its body takes the mass, and the drag when the prize allows
	/// it (AdjustDrag); the new-prize sparkle stays only on a prize the player has never collected.
	/// </summary>
	public void adjust_trinket_properties(ItemTypePrize prize, GameObject sparkle, float mass, float drag)
	{
		if (prize == null) { return; }
		Rigidbody body = prize.GetComponent<Rigidbody>();
		if (body != null)
		{
			body.mass = mass;
			if (prize.AdjustDrag) { body.drag = drag; }
		}

		if (sparkle == null) { return; }
		Collection collection = find_collection_of_prize(prize);
		int index = collection == null ? -1 : collection.get_index_from_item_id(prize.ItemId);
		if (index >= 0 && collection.get_total_prizes_ever_collected(index) > 0) { Object.Destroy(sparkle); }
	}

	/// <summary>
	/// Debug: queues every prize of the lines open on the current machine.
	/// </summary>
	public void queue_all_available_prizes()
	{
		string machine_identifier = MachineProxy.CurrentMachineIdentifier;
		foreach (Collection collection in m_collections)
		{
			if (collection.IsLocked) { continue; }
			if (collection.MachineName != SHARED_MACHINE_NAME && collection.MachineName != machine_identifier) { continue; }
			for (int i = 0; i < collection.ItemPrefabs.Length; i++) { queue_specific_prize(collection.PrizeLineIdentifier, i); }
		}
	}

	/// <summary>
	/// The identifier of a prize specification (prize line types and rarities as one flag value),
	/// e.g. "Prize_Common_Uncommon".
	/// </summary>
	public static string convert_type_rarity_int_to_string(int type_rarity_flags)
	{
		List<string> names = new List<string>();
		foreach (PrizeLineType type in System.Enum.GetValues(typeof(PrizeLineType)))
		{
			if ((int)type != 0 && (type_rarity_flags & (int)type) != 0) { names.Add(type.ToString()); }
		}
		foreach (Rarity rarity in System.Enum.GetValues(typeof(Rarity)))
		{
			if ((int)rarity != 0 && (type_rarity_flags & (int)rarity) != 0) { names.Add(rarity.ToString()); }
		}
		return string.Join("_", names.ToArray());
	}

	/// <summary>
	/// The prize lines for the prediction models: per line identifier, its tier, its platinum
	/// tiers and the count held of each prize.
	/// </summary>
	public Dictionary<string, object> get_prizeline_data()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		foreach (Collection collection in m_collections)
		{
			List<object> line = new List<object>();
			line.Add(collection.Tier);
			line.Add(collection.PlatinumTierCount);
			for (int i = 0; i < collection.ItemPrefabs.Length; i++) { line.Add(collection.get_prize_count(i)); }
			data[collection.PrizeLineIdentifier] = line;
		}
		return data;
	}

	/// <summary>
	/// Collect handler of the prize system: the prize joins its line, its OnCollection activators
	/// pay out, and it leaves the field.
	/// </summary>
	public void collect_item(ItemCollectable item)
	{
		if (item == null) { return; }
		Collection collection = find_collection_of_prize(item);
		if (collection == null)
		{
			Debug.LogError("CollectionsManager: no prize line holds " + item.ItemCollectableID, item);
			destroy_delisted_prize(item);
			return;
		}

		int xp_before = Progression.Instance != null ? Progression.Instance.CurrentXP : 0;
		collection.modify_prize_count(item.ItemId, 1);
		Activator.activate_all_activators(item, Activator.TriggerType.OnCollection);
		int xp_earned = (Progression.Instance != null ? Progression.Instance.CurrentXP : 0) - xp_before;

		if (on_prize_collected_event != null) { on_prize_collected_event(item, xp_earned, false); }
		if (on_trinket_received_event != null) { on_trinket_received_event(); }
		destroy_delisted_prize(item);
	}

	/// <summary>
	/// Gutter handler of the prize system: the prize is lost.
	/// </summary>
	public void gutter_item(ItemCollectable item)
	{
		if (item == null) { return; }
		Activator.activate_all_activators(item, Activator.TriggerType.OnGutter);
		if (on_prize_guttered_event != null) { on_prize_guttered_event(item); }
		destroy_delisted_prize(item);
	}

	/// <summary>
	/// Discard handler of the prize system: the prize leaves the field uncounted.
	/// </summary>
	public void discard_item(ItemCollectable item)
	{
		if (item == null) { return; }
		destroy_delisted_prize(item);
	}

	/// <summary>
	/// Destroys a prize that the item system has already taken off the field (ItemCollector delists
	/// an item before its system's handler runs).
	/// </summary>
	void destroy_delisted_prize(ItemCollectable prize)
	{
		prize.prepare_for_deletion();
		Object.Destroy(prize.gameObject);
	}

	/// <summary>
	/// Takes a prize off the field and destroys it; play_reversion_effect plays its reversion
	/// effect first.
	/// </summary>
	public void remove_prize_from_play(ItemCollectable prize, bool play_reversion_effect)
	{
		if (prize == null) { return; }
		ItemTypePrize prize_type = prize as ItemTypePrize;
		if (play_reversion_effect && prize_type != null) { prize_type.play_effect(PrizeEventEffectType.Reversion); }
		MonoBehaviourSingleton<ItemStorage>.Instance.destroy_item(prize.gameObject);
	}

	/// <summary>
	/// Queues a prize (line, index) to be the next prize spawned.
	/// </summary>
	public void queue_specific_prize(string prize_line_identifier, int index)
	{
		m_forced_prize_queue.Enqueue(new KeyValuePair<string, int>(prize_line_identifier, index));
	}

	public void clear_forced_prize_queue()
	{
		m_forced_prize_queue.Clear();
	}
}
