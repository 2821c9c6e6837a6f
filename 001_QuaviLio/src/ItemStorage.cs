using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Tracks every collectable on the playfield of the current machine, keeps the coin count and
/// ride-piece flag in step with the list, and persists the list per machine.
/// </summary>
public class ItemStorage : MonoBehaviourSingleton<ItemStorage> {
	public List<ItemCollectable> CollectablesOnField { get; private set; }
	public bool IsRidePieceOnBoard { get; private set; }

	/// <summary>
	/// Every change goes through the setter so listeners of on_num_coins_set_event see each new
	/// count.
	/// </summary>
	public int NumCoinsOnBoard {
		get { return m_num_coins; }
		private set {
			m_num_coins = value;
			if (ItemStorage.on_num_coins_set_event != null) {
				ItemStorage.on_num_coins_set_event(m_num_coins);
			}
		}
	}

	const string NUM_COLLECTABLES_ON_FIELD_LEGACY_SAVE_KEY = "ItemStorage.NumCollectables";
	const string NUM_COLLECTABLES_ON_FIELD_SAVE_KEY = "ItemStorage.NumCollectables.";
	const string LEGACY_RED_BRICK_COIN_LOADED_SAVE_KEY = "ItemStorage.LoadedRedBrickLegacyCoins";
	/// <summary>
	/// Minimum number of save slots visited on save, so stale slots left by a larger earlier field
	/// are cleared up to this index.
	/// </summary>
	const int MAX_NUM_EXPECTED_ITEM_COUNT = 1000;

	bool m_collectables_loaded;
	bool m_item_bounds_initialized;

	public static event Action<int> on_num_coins_set_event;
	public static event Action on_collectables_on_field_loaded_event;

	Transform m_transform;

	Bounds m_item_bounds = new Bounds();

	bool m_application_is_quitting;

	int m_num_coins;


	void OnApplicationQuit() {
		m_application_is_quitting = true;
	}

	/// <summary>
	/// Unregisters the item before prepare_for_deletion runs; pass skip_destroy when the caller
	/// destroys or pools the object itself.
	/// </summary>
	public void destroy_item(GameObject item_object, bool skip_destroy = false) {
		var item_collectable = item_object.GetComponent< ItemCollectable >();

		remove_item_collectable(item_collectable);

		item_collectable.prepare_for_deletion();

		if (!skip_destroy) {
			Destroy(item_object);
		}
	}

	/// <summary>
	/// Must run before bounds checks do anything; until then collectable_bounds_check_and_destroy
	/// returns without discarding.
	/// </summary>
	public void init() {
		StopwatchHelper.Start(string.Empty);
		m_item_bounds.SetMinMax(CollectionsManager.OUT_OF_BOUNDS_MIN_POINT,
								CollectionsManager.OUT_OF_BOUNDS_MAX_POINT);
		m_item_bounds_initialized = true;
		StopwatchHelper.Stop(string.Empty);
	}

	/// <summary>
	/// Does nothing before a load has happened, so an empty list never overwrites the saved field
	/// of a machine.
	/// </summary>
	public void save_collectables_on_field() {
		if (!m_collectables_loaded ||
			!MachineProxy.HasCurrentMachine) {
			return;
		}
		var machine_id = MachineProxy.CurrentMachineIdentifier;

		// the save key ends with a '.' before the machine name so that collectables of different machines are kept apart
		SaveSystemHelper.set_int(NUM_COLLECTABLES_ON_FIELD_SAVE_KEY + machine_id, CollectablesOnField.Count);

		// max value of i will be whichever is higher, MAX_NUM_EXPECTED_ITEM_COUNT or the current collectable count
		var last_index_to_save = (MAX_NUM_EXPECTED_ITEM_COUNT >= CollectablesOnField.Count) ? MAX_NUM_EXPECTED_ITEM_COUNT : CollectablesOnField.Count;

		for (int i = 0; i < last_index_to_save; i++) {
			if (i < CollectablesOnField.Count) {
				// save the collectable itself, then every Saveable attached to it
				CollectablesOnField[i].save_from_index(machine_id, i, true);
				var collectable_saveables = CollectablesOnField[i].GetComponents<Saveable>();
				foreach (var oneSaveable in collectable_saveables) {
					oneSaveable.save_instance_data(index: i);
				}
			} else if (!ItemCollectable.delete_from_index(machine_id, i)) {
				// in order to save space, if we have a smaller set now then our largest allowed space (lastIndexToSave),
				// delete from the larger index, and break if the index is not found.
				// Until this point, every ItemCollectable has overwritten the space, so there shouldn't be
				// a discontinuous gap of save data
				break;
			}
		}
	}

	/// <summary>
	/// Rebuilds the list from scratch; items whose saved data yields no object are skipped, so the
	/// list can be shorter than the saved count.
	/// </summary>
	public void load_collectables_on_field() {
		if (!MachineProxy.HasCurrentMachine) {
			return;
		}
		var machineID = MachineProxy.CurrentMachineIdentifier;
		// define how many collectables we will create based on Save Manager
		var num_collectables = SaveSystemHelper.get_int(NUM_COLLECTABLES_ON_FIELD_SAVE_KEY + machineID, 0);
		CollectablesOnField = new List< ItemCollectable >(num_collectables);

		// True only once per install on this machine, because the key is written after the first
		// load below.
		var creating_red_brick_legacy_coins =
				Platforms.IsVanilla &&
				machineID == MachineTypes.RED_BRICK_ID &&
				!SaveSystem.has_key(LEGACY_RED_BRICK_COIN_LOADED_SAVE_KEY);
		
		for (int i = 0; i < num_collectables; i++) {
			// try to create an item from Save Manager
			var newObject = Singleton<ItemCollector>.Instance.create_item_from_saved_data(machineID, i, creating_red_brick_legacy_coins);

			// if null, the item is either not available yet (future add) or is legacy (prize which is no
			// longer used). Skip it and continue.
			if (newObject == null) {
				continue;
			}

			// Saveables are all going to be attached to an item that's persisted; loop through all saveables to get
			// the save data after the Item Collectable is created.
			// This MUST be done immediately after creation, otherwise if all collectables are created then this data will
			// not be available
			var collectable_saveables = newObject.GetComponents<Saveable>();
			foreach (var oneSaveable in collectable_saveables) {
				oneSaveable.load_instance_data(index: i);
			}

			add_item_collectable(newObject);
			// Items saved outside the board are discarded at load, which requires init to have run
			// first.
			collectable_bounds_check_and_destroy(newObject);
		}

		// Recounted from the list rather than trusted from the running increments done by
		// add_item_collectable.
		NumCoinsOnBoard = count_items(ItemSystemTypes.COIN);

		m_collectables_loaded = true;

		// Written even when the legacy flag was not used, so later loads on this machine never
		// create legacy coins.
		if (machineID == MachineTypes.RED_BRICK_ID) {
			SaveSystem.set_bool(LEGACY_RED_BRICK_COIN_LOADED_SAVE_KEY, true);
		}

		// notify anyone interested that we've loaded collectables
		if (ItemStorage.on_collectables_on_field_loaded_event != null) {
			ItemStorage.on_collectables_on_field_loaded_event();
		}
	}

	public void collectable_bounds_check_and_destroy(ItemCollectable item_collectable) {
		if (!m_item_bounds_initialized ||
			item_collectable == null) {
			return;
		}

		if (!m_item_bounds.Contains(item_collectable.transform.position)) {
			Singleton< ItemCollector >.Instance.discard_item(item_collectable);
		}
	}

	/// <summary>
	/// Ignores null and duplicates, so the coin count is never incremented twice for one item.
	/// </summary>
	public void add_item_collectable(ItemCollectable item_collectable) {
		if (item_collectable == null) {
			return;
		}

		if (CollectablesOnField.Contains(item_collectable)) {
			return;
		}

		var puzzle_item = item_collectable as ItemTypePuzzle;
		if (puzzle_item != null && puzzle_item.IsRidePiece) {
			IsRidePieceOnBoard = true;
		}

		item_collectable.on_destroy_event += on_item_destroyed_listener;
		CollectablesOnField.Add(item_collectable);

		// Reparenting under this object keeps all field items grouped in the hierarchy.
		item_collectable.transform.parent = m_transform;

		if (item_collectable is Coin) {
			++NumCoinsOnBoard;
		}
	}

	/// <summary>
	/// Skipped while quitting, when destruction order is arbitrary and the list may already be
	/// gone.
	/// </summary>
	void on_item_destroyed_listener(ItemCollectable item_collectable) {
		if (m_application_is_quitting) {
			return;
		}

		if (CollectablesOnField.is_null_or_empty()) {
			return;
		}

		CollectablesOnField.Remove(item_collectable);
	}

	/// <summary>
	/// Also recomputes the ride-piece flag by scanning the remaining puzzle items, since several
	/// ride pieces can be on the board.
	/// </summary>
	public void remove_item_collectable(ItemCollectable item_collectable) {
		if (item_collectable == null) {
			return;
		}

		// we do not need to remove our on_destroy_event because the ItemCollectable will always be deleted right after this
		// function is called. The ItemCollectable drops its ref on the ItemStorage "sometime in the future", possibly creating
		// the condition for removing the on_destroy_event with a missing owner.
		if (!CollectablesOnField.Remove(item_collectable)) {
			Debug.Assert(CollectablesOnField == null, "Attempted to remove " + item_collectable + ", but could not find it in ItemStorage");
		}

		var puzzle_item = item_collectable as ItemTypePuzzle;
		if (puzzle_item != null) {
			IsRidePieceOnBoard = false;

			foreach (var cur_collectable in CollectablesOnField) {
				var otherPuzzleItem = cur_collectable as ItemTypePuzzle;
				if (otherPuzzleItem != null && otherPuzzleItem.IsRidePiece) {
					IsRidePieceOnBoard = true;
					break;
				}
			}
		}

		if (item_collectable is Coin) {
			--NumCoinsOnBoard;
		}
	}

	/// <summary>
	/// Null or empty group_id and item_id act as wildcards; returns 0 before the list has been
	/// loaded.
	/// </summary>
	public int count_items(string system_id, string group_id = null, string item_id = null) {
		var count = 0;
		if (CollectablesOnField != null) {
			for (int i = 0; i < CollectablesOnField.Count; ++i) {
				if (CollectablesOnField[i].SystemId == system_id) {
					if (string.IsNullOrEmpty(group_id) || CollectablesOnField[i].GroupId == group_id) {
						if (string.IsNullOrEmpty(item_id) || CollectablesOnField[i].ItemId == item_id) {
							++count;
						}
					}
				}
			}
		}
		return count;
	}

	public Dictionary<string, int> get_all_item_counts() {
		var item_counts = new Dictionary<string, int>();
		for (int i = 0; i < CollectablesOnField.Count; ++i) {
			string item_id = CollectablesOnField[i].ItemCollectableID.ToString();
			if (!item_counts.ContainsKey(item_id)) {
				item_counts.Add(item_id, 1);
			}
			else {
				item_counts[item_id]++;
			}
		}
		return item_counts;
	}

	/// <summary>
	/// Counts coins outside the "Basic" group.
	/// </summary>
	public int count_special_coins() {
		var count = 0;
		for (int i = 0; i < CollectablesOnField.Count; ++i) {
			if (CollectablesOnField[i].SystemId == "Coin" &&
				CollectablesOnField[i].GroupId != "Basic") {
				++count;
			}
		}
		return count;
	}

	// Counting rare and super rare prizes on the field
	// Special cases that we are omitting from our counts:
	// - Overkill Prizes ( not worth it since they are technically rares, they look fine and Overkill Prizes are a rare edge case)
	// - Chute State Prizes ( tiny chute duration, will likely fly off chute before it checks )
	// - Any special customizations to feed algorithm to pipe additional prizes into the chute ( rare edge case since this is a custom flow, not to mention expensive custom logic to track )
	public int get_total_rare_prizes_on_field() {
		int total_rare_prizes_on_field = 0;
		foreach (ItemCollectable item_collectable in MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField) {
			if (null == item_collectable) {
				continue;
			}
			if (item_collectable.SystemId == "Prize") {
				ItemTypePrize prize_item = item_collectable as ItemTypePrize;
				if (null != prize_item) {
					// Rarity is a flag set, so an item marked with either bit counts once.
					if ((prize_item.Rarity & Rarity.Rare) != 0 ||
						(prize_item.Rarity & Rarity.SuperRare) != 0) {
						++total_rare_prizes_on_field;
					}
				}
			}
		}
		return total_rare_prizes_on_field;
	}

	/// <summary>
	/// Returns the index-th match in list order using the same filters as count_items; index 0 is
	/// the first match, null when there are fewer matches.
	/// </summary>
	public ItemCollectable get_item_by_index(int index, string system_id, string group_id = null, string item_id = null) {
		var matching_index = 0;    // start at zero to match the given index
		for (int i = 0; i < CollectablesOnField.Count; ++i) {
			// only test against those ItemCollectables that are in the passed-in system
			if (CollectablesOnField[i].SystemId == system_id) {
				// if group, only test against the items that are in the passed-in group
				if (string.IsNullOrEmpty(group_id) || CollectablesOnField[i].GroupId == group_id) {
					if (string.IsNullOrEmpty(item_id) || CollectablesOnField[i].ItemId == item_id) {
						// all things being equal, at the same ItemCollectable, so now test the index
						if (matching_index == index) {
							return CollectablesOnField[i];
						}
						++matching_index;	// since everything is the same, just found a new ItemCollectable of the same type
					}
				}
			}
		}

		return null;	// didn't find the index
	}

	public ItemCollectable get_next_item(ItemCollectable item_in, string system_id, string group_id = null, string item_id = null) {
		// start at the item after the item_in
		int i;
		// Returns null when item_in is absent or is the last entry.
		for (i = 0; i < CollectablesOnField.Count; ++i) {
			if (CollectablesOnField[i] == item_in) {
				++i;	// increase the at one passed the desired item
				break;
			}
		}

		// we did not find the item to start at
		if (i >= CollectablesOnField.Count) {
			return null;
		}

		for (; i < CollectablesOnField.Count; ++i) {
			// only test against those ItemCollectables that are in the passed-in system
			if (CollectablesOnField[i].SystemId == system_id) {
				// only test against those ItemCollectables that are in the passed-in group
				if (string.IsNullOrEmpty(group_id) || CollectablesOnField[i].GroupId == group_id) {
					if (string.IsNullOrEmpty(item_id) || CollectablesOnField[i].ItemId == item_id) {
						return CollectablesOnField[i];
					}
				}
			}
		}

		return null;	// did not find another one
	}

	public void discard_all_items() {
		// loop backwards since we are removing items from the list as we iterate
		var num_items_on_field = CollectablesOnField.Count;
		for (int i = num_items_on_field - 1; i >= 0; --i) {
			Singleton<ItemCollector>.Instance.discard_item(CollectablesOnField[i]);
		}
	}

	/// <summary>
	/// Walking backwards matches the other bulk loops; unfreezing also restores gravity and wakes
	/// the body so it moves at once.
	/// </summary>
	public void freeze_all_items(bool should_freeze) {
		var num_items_on_field = CollectablesOnField.Count;

		for (int i = num_items_on_field - 1; i >= 0; --i) {
			var item_field = CollectablesOnField[i];

			var rigidBody = item_field.GetComponent< Rigidbody >();
			if (rigidBody != null) {
				if (should_freeze) {
					rigidBody.useGravity = false;
					rigidBody.constraints = RigidbodyConstraints.FreezeAll;
				} else {
					rigidBody.useGravity = true;
					rigidBody.constraints = RigidbodyConstraints.None;
					rigidBody.WakeUp();
				}
			}
		}
	}

	public void wake_all_items() {
		var num_items_on_field = CollectablesOnField.Count;
		for (int i = num_items_on_field - 1; i >= 0; --i) {
			var rigidBody = CollectablesOnField[i].GetComponent<Rigidbody>();
			if (rigidBody != null) {
				rigidBody.WakeUp();
			}
		}
	}

	/// <summary>
	/// Calls to these debug helpers are removed entirely unless DEBUG is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	public void collect_all_items_of_type_debug(string system_id) {
		map_function_to_all_collectables(system_id , (item_collectable) => {
			if (item_collectable is Coin) {
				item_collectable.respond_to_touch();
			}
		});
	}

	[System.Diagnostics.Conditional("DEBUG")]
	public void gutter_all_items_of_type_debug(string system_id) {
		map_function_to_all_collectables(system_id, (item_collectable) => {
			ItemGutter itemGutter = item_collectable as ItemGutter;
			if (itemGutter!= null) {
				item_collectable.respond_to_touch();
			}
		});
	}

	[System.Diagnostics.Conditional("DEBUG")]
	public void discard_all_items_of_type_debug(string system_id) {
		map_function_to_all_collectables(system_id, (item_collectable) => {
			Singleton< ItemCollector >.Instance.discard_item(item_collectable);
		});
	}

	[System.Diagnostics.Conditional("DEBUG")]
	void map_function_to_all_collectables(string system_id, Action< ItemCollectable > operate_on_item_collectable) {
		// loop backwards since we are removing items from the list as we iterate
		var num_items_on_field = CollectablesOnField.Count;
		for (int i = num_items_on_field - 1; i >= 0; --i) {
			if (system_id == null || CollectablesOnField[i].SystemId == system_id) {
				operate_on_item_collectable(CollectablesOnField[i]);
			}
		}
	}

	void Awake() {
		MonoBehaviourSingleton<ItemStorage>.Instance = this;
		m_transform = transform;
	}
}
