/*
 * Drives scripted first-time spawns on the first machine. Two ABVariables strings are parsed into
 * an ordered prize list and an ordered list of special coins with positions, and spawners take
 * entries one at a time through get_next_prize and get_next_coin. Both cursors persist in the save
 * system: init loads them and each before-save event writes them back, so a restarted session
 * resumes mid-script. init should run before load_ftue_spawn_lists. Spawn, collect and gutter
 * events for scripted items are relayed through on_ftue_item_resolved_event as a category, an
 * action and "Element" plus the item's scripted index.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[System.Serializable]
public class FTUECoinSpawn
{
	[SerializeField]
	private Coin m_coin;

	[SerializeField]
	private Vector3 m_spawn_point = new Vector3(0f, 0.0913f, 0f);

	/// <summary>
	/// Returns the coin's GameObject, or null when no coin is assigned.
	/// </summary>
	public GameObject Coin
	{
		get
		{
			if (m_coin != null)
			{
				return m_coin.gameObject;
			}
			return null;
		}
	}

	public Vector3 SpawnPoint
	{
		get
		{
			return m_spawn_point;
		}
	}

	public FTUECoinSpawn(Coin coin, Vector3 spawn_point)
	{
		m_coin = coin;
		m_spawn_point = spawn_point;
	}
}
public class FTUESpawnManager : MonoBehaviourSingleton<FTUESpawnManager>
{
	private const string FTUE_SPAWN_PRIZE_INDEX_SAVE_KEY = "FTUESpawnManager.PrizeIndexKey";

	private const string FTUE_SPAWN_COIN_INDEX_SAVE_KEY = "FTUESpawnManager.CoinIndexKey";

	/// <summary>
	/// Null unless the coin script is enabled and parsed on the first machine.
	/// </summary>
	private List<FTUECoinSpawn> m_coin_list;

	private List<ItemTypePrize> m_prize_list;

	/// <summary>
	/// Saved position of the next scripted prize. It can exceed the list length, for example after
	/// the script gets shorter, and every reader treats that as the script being finished.
	/// </summary>
	private int m_next_prize_index;

	private int m_next_coin_index;

	/// <summary>
	/// Arguments are the category ("SpecialCoins" or "Prizes"), the action ("Spawned", "Collected"
	/// or "Guttered") and "Element" followed by the scripted index.
	/// </summary>
	public static event System.Action<string, string, string> on_ftue_item_resolved_event;

	/// <summary>
	/// Peeks at the next prize without advancing; returns "Normal Spawn" when there is no list or
	/// it is used up.
	/// </summary>
	public string NextPrizeName
	{
		get
		{
			if (m_prize_list != null && m_next_prize_index < m_prize_list.Count)
			{
				return m_prize_list[m_next_prize_index].ItemCollectableID.ToString();
			}
			return "Normal Spawn";
		}
	}

	public string NextCoinName
	{
		get
		{
			if (m_coin_list != null && m_next_coin_index < m_coin_list.Count && m_coin_list[m_next_coin_index].Coin != null)
			{
				return m_coin_list[m_next_coin_index].Coin.GetComponent<Coin>().ItemCollectableID.ToString();
			}
			return "Normal Spawn";
		}
	}

	public int CurrentCoinIndex
	{
		get
		{
			return m_next_coin_index;
		}
	}

	public int CurrentPrizeIndex
	{
		get
		{
			return m_next_prize_index;
		}
	}

	private void Awake()
	{
		MonoBehaviourSingleton<FTUESpawnManager>.Instance = this;
	}

	public void init()
	{
		StopwatchHelper.Start();
		Main.on_before_save_event += on_before_save_listener;
		CoinManager.on_coin_collected_event += on_coin_collected_listener;
		CoinManager.on_coin_guttered_event += on_coin_guttered_listener;
		Coin.on_special_coin_spawned_event += on_coin_spawned_listener;
		CollectionsManager.on_prize_collected_event += on_prize_collected_listener;
		CollectionsManager.on_prize_guttered_event += on_prize_guttered_listener;
		CollectionsManager.on_prize_spawned_event += on_prize_spawned_listener;
		// The saved indices are restored here, but the lists are built later in
		// load_ftue_spawn_lists, so a cursor can point past its list; get_next_* then return null.
		m_next_prize_index = SaveSystemHelper.get_int(FTUE_SPAWN_PRIZE_INDEX_SAVE_KEY, 0);
		m_next_coin_index = SaveSystemHelper.get_int(FTUE_SPAWN_COIN_INDEX_SAVE_KEY, 0);
		StopwatchHelper.Stop();
	}

	public void load_ftue_spawn_lists()
	{
		// On any other machine both lists are cleared, so get_next_prize and get_next_coin return
		// null there. When a script flag is off, its list keeps what it held.
		if (MachineProxy.CurrentMachine.MachineType == MachineType.First)
		{
			if (ABVariables.FTUE_PRIZE_SCRIPT_ENABLED.Value)
			{
				m_prize_list = get_prize_list();
			}
			if (ABVariables.FTUE_SPECIAL_COIN_SCRIPT_ENABLED.Value)
			{
				m_coin_list = get_coin_list();
			}
		}
		else
		{
			m_prize_list = null;
			m_coin_list = null;
		}
	}

	private List<ItemTypePrize> get_prize_list()
	{
		// The format is comma-separated "collection.item" pairs; for example "A.x,B.y" gives two
		// prizes in that order.
		string[] entries = ABVariables.FTUE_PRIZE_SCRIPT.Value.Split(',');
		List<ItemTypePrize> prizes = new List<ItemTypePrize>(entries.Length);
		foreach (string entry in entries)
		{
			string[] id_parts = entry.Split('.');
			// A malformed or unresolved entry discards the whole list rather than being skipped.
			// An empty script yields one empty entry with one part, so it also returns null.
			if (id_parts.Length != 2)
			{
				return null;
			}
			Collection collection = MonoBehaviourSingleton<CollectionsManager>.Instance.find_collection_by_identifier(id_parts[0]);
			if (collection == null)
			{
				return null;
			}
			GameObject prize_prefab = collection.get_prefab_by_item_id(id_parts[1]);
			if (prize_prefab == null)
			{
				return null;
			}
			ItemTypePrize prize = prize_prefab.GetComponent<ItemTypePrize>();
			if (prize == null)
			{
				return null;
			}
			prizes.Add(prize);
		}
		return prizes;
	}

	private List<FTUECoinSpawn> get_coin_list()
	{
		List<FTUECoinSpawn> coin_spawns = new List<FTUECoinSpawn>();
		// The script is flat triples of type, x and z: "T,1.5,-2" becomes one coin of type T at
		// (1.5, 0, -2).
		string[] entries = ABVariables.FTUE_SPECIAL_COIN_SCRIPT.Value.Split(',');
		// A count not divisible by three rejects the whole list. An empty script counts as one
		// entry, so it is rejected too.
		if (entries.Length % 3 != 0)
		{
			return null;
		}
		for (int i = 0; i < entries.Length; i += 3)
		{
			string type = entries[i];
			float x;
			// Coordinates are parsed with the invariant culture, so the script always uses a point
			// as the decimal separator.
			if (!float.TryParse(entries[i + 1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out x))
			{
				return null;
			}
			float z;
			if (!float.TryParse(entries[i + 2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out z))
			{
				return null;
			}
			// The current machine resolves the type. A missing prefab or Coin component drops the
			// whole list, like a parse failure.
			GameObject coin_prefab = MachineProxy.CurrentMachine.get_coin_prefab_from_type(type);
			if (coin_prefab == null)
			{
				return null;
			}
			Coin coin = coin_prefab.GetComponent<Coin>();
			if (coin == null)
			{
				return null;
			}
			coin_spawns.Add(new FTUECoinSpawn(coin, new Vector3(x, 0f, z)));
		}
		return coin_spawns;
	}

	public ItemTypePrize get_next_prize()
	{
		// Returns the entry at the cursor and then advances, so each prize is handed out once.
		// When the list is disabled or exhausted it returns null and leaves the cursor unchanged.
		if (m_prize_list != null && m_next_prize_index < m_prize_list.Count)
		{
			ItemTypePrize result = m_prize_list[m_next_prize_index];
			m_next_prize_index++;
			return result;
		}
		return null;
	}

	public FTUECoinSpawn get_next_coin()
	{
		if (m_coin_list != null && m_next_coin_index < m_coin_list.Count)
		{
			FTUECoinSpawn result = m_coin_list[m_next_coin_index];
			m_next_coin_index++;
			return result;
		}
		return null;
	}

	private void save()
	{
		// Runs from the before-save event, so the current cursors are stored whenever the game
		// saves.
		SaveSystemHelper.set_int(FTUE_SPAWN_COIN_INDEX_SAVE_KEY, m_next_coin_index);
		SaveSystemHelper.set_int(FTUE_SPAWN_PRIZE_INDEX_SAVE_KEY, m_next_prize_index);
	}

	private void on_before_save_listener()
	{
		save();
	}

	private void on_coin_collected_listener(Coin coin, int delta, bool rescued_from_gutter)
	{
		// Only coins spawned by the script are reported. A scripted coin with FTUEIndex 2 that is
		// collected raises ("SpecialCoins", "Collected", "Element2").
		if (coin.SpawnType == Coin.CoinSpawnType.FTUE && FTUESpawnManager.on_ftue_item_resolved_event != null)
		{
			string arg = "Element" + coin.FTUEIndex;
			FTUESpawnManager.on_ftue_item_resolved_event("SpecialCoins", "Collected", arg);
		}
	}

	private void on_coin_guttered_listener(Coin coin)
	{
		if (coin.SpawnType == Coin.CoinSpawnType.FTUE && FTUESpawnManager.on_ftue_item_resolved_event != null)
		{
			string arg = "Element" + coin.FTUEIndex;
			FTUESpawnManager.on_ftue_item_resolved_event("SpecialCoins", "Guttered", arg);
		}
	}

	private void on_coin_spawned_listener(Coin coin)
	{
		if (coin.SpawnType == Coin.CoinSpawnType.FTUE && FTUESpawnManager.on_ftue_item_resolved_event != null)
		{
			string arg = "Element" + coin.FTUEIndex;
			FTUESpawnManager.on_ftue_item_resolved_event("SpecialCoins", "Spawned", arg);
		}
	}

	private void on_prize_collected_listener(ItemCollectable prize, int xp_earned, bool rescued_from_gutter)
	{
		// Prizes are marked by FTUEIndex rather than by a spawn type; -1 means the prize did not
		// come from the script.
		if (prize.FTUEIndex != -1 && FTUESpawnManager.on_ftue_item_resolved_event != null)
		{
			string arg = "Element" + prize.FTUEIndex;
			FTUESpawnManager.on_ftue_item_resolved_event("Prizes", "Collected", arg);
		}
	}

	private void on_prize_guttered_listener(ItemCollectable item)
	{
		if (item.FTUEIndex != -1 && FTUESpawnManager.on_ftue_item_resolved_event != null)
		{
			string arg = "Element" + item.FTUEIndex;
			FTUESpawnManager.on_ftue_item_resolved_event("Prizes", "Guttered", arg);
		}
	}

	private void on_prize_spawned_listener(string mericsId, CollectionsManager.PrizeSpawnType spawn_type, int ftue_index)
	{
		// The spawn event passes the index directly, because no item instance is given.
		if (spawn_type == CollectionsManager.PrizeSpawnType.FTUE && FTUESpawnManager.on_ftue_item_resolved_event != null)
		{
			string arg = "Element" + ftue_index;
			FTUESpawnManager.on_ftue_item_resolved_event("Prizes", "Spawned", arg);
		}
	}
}
