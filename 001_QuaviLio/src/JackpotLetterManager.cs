/*
 * Drives the jackpot letter mechanic. Each finished slot spin either advances a shared spin
 * counter or, once the next eligible letter's cooldown is reached, queues that letter's icons as a
 * spin result on the jackpot slot machine. init wires the listeners, registers callbacks with the
 * item collector for creating, collecting, guttering and discarding letter items, and then loads
 * saved state. shutdown saves and unhooks the spin and save listeners. The next letter is the
 * first one in the serialized array that is not collected, not on the field and not already
 * queued. Collection flags and the counter persist through the save system under keys built from
 * each letter's SaveID.
 */
using System;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

/**
 * JackpotLetterManager is responsible for the mechanic in the jackpot game where
 * a "letter" prize spins into the reels after a certain number of spins. The player
 * collects the letters one by one; collection state is saved between sessions.
 *  
 * Letters and terminology:
 * - collected: letter has been collected by the player
 * - onField: letter is visible on the game field but has not been collected yet
 */
public class JackpotLetterManager : MonoBehaviourSingleton<JackpotLetterManager>
{
	public const string ITEM_SYSTEM_IDENTIFIER = "JackpotLetters";
	private const string SPIN_COUNTER_SAVE_KEY = "JackpotLetterManager::SpinCounter";
	/// <summary>
	/// The {0} in both key formats is filled with a letter's SaveID, so each letter gets its own
	/// save key and its own named value.
	/// </summary>
	private const string LETTER_IS_COLLECTED_SAVE_KEY = "JackpotLetterManager::{0}IsCollected";
	private const string IS_COLLECTED_NAMED_VALUE = "JackpotLetterManager.{0}IsCollected";

	[SerializeField]
	private LetterData[] m_letter_data;
	/// <summary>
	/// One counter is shared by all letters. It is reset to 0 whenever a letter result is queued,
	/// so the next letter starts its cooldown from zero.
	/// </summary>
	private int m_spin_counter;

	public static event Action<string> on_letter_spawned_event;
	public static event Action<string> on_letter_collected_event;
	public static event Action<string> on_letter_guttered_event;

	public int LetterCount { get { return m_letter_data.Length; } }
	public string NextLetter
	{
		get
		{
			LetterData data = get_next_letter();
			return (data != null) ? data.SaveID : "None";
		}
	}
	public bool IsLetterInField { get { return MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.FirstOrDefault(x => x.SystemId == ITEM_SYSTEM_IDENTIFIER) != null; } }
	public int Cooldown
	{
		get
		{
			LetterData data = get_next_letter();
			// Spins left before the next letter can be queued: cooldown 10 with counter 7 gives 3.
			// The value is clamped at 0, and -1 means no letter is eligible.
			return (data != null) ? Mathf.Max(0, data.Cooldown - m_spin_counter) : -1;
		}
	}

	public string get_letter_description(int index)
	{
		// Replace removes every occurrence, so a SaveID such as LetterQ yields Q.
		string value = m_letter_data[index].SaveID.Replace("Letter", string.Empty);
		return value;
	}

	public bool letter_is_collected(int index)
	{
		bool value = m_letter_data[index].IsCollected;
		return value;
	}

	/// <summary>
	/// Calls are compiled out unless DEBUG or UNITY_EDITOR is defined. Setting the counter to the
	/// cooldown makes the next counted finished spin queue the letter.
	/// </summary>
	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public void debug_skip_cooldown()
	{
		LetterData data = get_next_letter();
		if (data != null)
		{
			m_spin_counter = data.Cooldown;
		}
	}

	static JackpotLetterManager()
	{
		
	}

	public void init()
	{
		Main.on_before_save_event += on_before_save_listener;
		JackpotSlotMachineUI.on_spin_finished_event += on_spin_finished_listener;

		// Each letter must be initialised before load, since IsCollected reads and writes the
		// named value created in LetterData.init.
		for (int i = 0; i < m_letter_data.Length; i++)
		{
			m_letter_data[i].init();
		}

		load();

		ItemInterface item_interface = new ItemInterface();
		item_interface.on_item_collected_event += collect_item;
		item_interface.on_item_guttered_event += gutter_item;
		item_interface.on_item_discarded_event += discard_item;
		item_interface.on_item_created_event += create_item;
		// Delisting is routed straight to the item storage; the other callbacks are handled by
		// this manager.
		item_interface.on_item_delist_event += MonoBehaviourSingleton<ItemStorage>.Instance.remove_item_collectable;
		Singleton<ItemCollector>.Instance.add_interface(ItemInterface.SystemType.JackpotLetters, item_interface);
	}

	/// <summary>
	/// Saves, as the machine's info is saved at its shutdown, so that the next init loads the letters collected since
	/// the last save, and removes the listeners that init added.
	/// </summary>
	public void shutdown()
	{
		save();
		Main.on_before_save_event -= on_before_save_listener;
		JackpotSlotMachineUI.on_spin_finished_event -= on_spin_finished_listener;
	}

	public void reset_letter_collected()
	{
		Array.ForEach(m_letter_data, x => { x.IsCollected = false; });
	}

	public void collect_item(ItemCollectable item)
	{
		if (item == null)
		{
			return;
		}
		// Items are matched by ItemCollectableID. An item that is not one of these letters is left
		// alone and not destroyed.
		LetterData letter_data = m_letter_data.FirstOrDefault(x => x.Prefab.ItemCollectableID == item.ItemCollectableID);
		if (letter_data == null)
		{
			return;
		}
		letter_data.IsCollected = true;

		Activator.activate_all_activators(item, Activator.TriggerType.OnCollection);

		Destroy(item.gameObject);
		MonoBehaviourSingleton<ResourceManager>.Instance.unload_unused_assets_next_frame();

		// Unity's Destroy takes effect at the end of the frame, so MetricsId can still be read for
		// the event.
		if (on_letter_collected_event != null)
			on_letter_collected_event(item.MetricsId);
	}

	public void gutter_item(ItemCollectable item)
	{
		if (item == null)
		{
			return;
		}

		// Guttering leaves the collection flag unchanged.
		Activator.activate_all_activators(item, Activator.TriggerType.OnGutter);

		Destroy(item.gameObject);
		MonoBehaviourSingleton<ResourceManager>.Instance.unload_unused_assets_next_frame();

		if (on_letter_guttered_event != null)
			on_letter_guttered_event(item.MetricsId);
	}

	/// <summary>
	/// Creates a jackpot letter by a group identifier and item identifier.
	/// </summary>
	/// <param name="group_id">The item's group identifier.</param>
	/// <param name="item_id">The item's item identifier.</param>
	/// <param name="display_only">If true returns a display only
	/// item that is not in the field</param>
	/// <returns>The jackpot letter.</returns>
	public ItemCollectable create_item(string group_id, string item_id, bool display_only = false)
	{
		if(!MachineProxy.HasCurrentMachine)
		{
			return null;
		}
		LetterData letter_data = m_letter_data.FirstOrDefault(x => x.Prefab.GroupId == group_id && x.Prefab.ItemId == item_id);
		if (letter_data == null)
		{
			return null;
		}

		// Display-only requests get the shared prefab itself rather than a copy, and they raise no
		// spawn event.
		if (display_only)
		{
			return letter_data.Prefab;
		}

		GameObject item = Instantiate(letter_data.Prefab.gameObject, MathHelper.VECTOR3_ZERO, Quaternion.identity);
		ItemCollectable item_collectable = item.GetComponent<ItemCollectable>();

		if (on_letter_spawned_event != null)
			on_letter_spawned_event(item_collectable.MetricsId);

		return item_collectable;
	}

	public void spawn_next_letter_debug(Vector3 location)
	{
		LetterData letter_data = get_next_letter();
		if (letter_data == null)
		{
			return;
		}
		ItemCollectable item = create_item(letter_data.Prefab.GroupId, letter_data.Prefab.ItemId);
		item.transform.position = location;
		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(item);
		Activator.activate_all_activators(item, Activator.TriggerType.OnSpawn);
	}

	public void discard_item(ItemCollectable item)
	{
		if (item == null)
		{
			return;
		}

		Destroy(item.gameObject);
		MonoBehaviourSingleton<ResourceManager>.Instance.unload_unused_assets_next_frame();
	}

	private void on_spin_finished_listener()
	{
		// No counting happens while a letter is on the field or already queued, so the cooldown
		// only runs between letters.
		if (IsLetterInField)
		{
			return;
		}
		if (MonoBehaviourSingleton<JackpotSlotMachine>.Instance.is_any_letter_spin_result_queued())
		{
			return;
		}

		LetterData letter_data = get_next_letter();
		if (letter_data == null)
		{
			return;
		}

		JackpotSlotMachineResult result = new JackpotSlotMachineResult(JackpotSlotMachineResultType.Spin, letter_data.Icons);
		// With cooldown 3 and counter 0, finished spins raise the counter to 1, 2 and 3, and the
		// fourth queues the letter and resets the counter. A cooldown of 0 or less queues on the
		// first eligible spin.
		if (m_spin_counter >= letter_data.Cooldown)
		{
			m_spin_counter = 0;
			MonoBehaviourSingleton<JackpotSlotMachine>.Instance.enqueue_spin_result(result);
		}
		else
		{
			m_spin_counter++;
		}
	}

	private LetterData get_next_letter()
	{
		int letter_count = m_letter_data.Length;
		for (int i = 0; i < letter_count; i++)
		{
			LetterData data = m_letter_data[i];
			if (data.IsCollected)
			{
				continue;
			}
			ItemCollectable item = MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.FirstOrDefault(x => x.ItemCollectableID == data.Prefab.ItemCollectableID);
			if (item != null)
			{
				continue;
			}
			// A queued result is recognised by the letter's first icon only.
			if (MonoBehaviourSingleton<JackpotSlotMachine>.Instance.is_letter_spin_result_queued(data.Icons[0]))
			{
				continue;
			}
			return data;
		}
		return null;
	}

	private void on_before_save_listener()
	{
		save();
	}

	private void load()
	{
		m_spin_counter = SaveSystemHelper.get_int(SPIN_COUNTER_SAVE_KEY, 0);
		bool all_collected = true;
		for (int i = 0; i < m_letter_data.Length; i++)
		{
			LetterData data = m_letter_data[i];
			data.IsCollected = SaveSystemHelper.load_bool(string.Format(LETTER_IS_COLLECTED_SAVE_KEY, data.SaveID), false);
			if (!data.IsCollected)
			{
				all_collected = false;
			}
		}

		// Once every letter has been collected the set starts over, so a full collection is
		// cleared on the next load instead of leaving no eligible letter.
		if (all_collected)
		{
			reset_letter_collected();
		}
	}

	private void save()
	{
		SaveSystemHelper.set_int(SPIN_COUNTER_SAVE_KEY, m_spin_counter);
		for (int i = 0; i < m_letter_data.Length; i++)
		{
			LetterData data = m_letter_data[i];
			SaveSystemHelper.save_bool(string.Format(LETTER_IS_COLLECTED_SAVE_KEY, data.SaveID), data.IsCollected);
		}
	}

	private void Awake()
	{
		MonoBehaviourSingleton<JackpotLetterManager>.Instance = this;
	}

	[Serializable]
	private class LetterData
	{
		public JackpotSlotMachineIconType[] Icons;
		public ResourceID ResourceID;
		public string SaveID;
		public string LeanplumID;

		private NamedValueBool m_is_collected;
		private int m_cooldown_base;
		private ItemCollectable m_prefab;

		public ItemCollectable Prefab
		{
			get
			{
				// The prefab is loaded on first use and cached for later calls.
				if (m_prefab == null)
				{
					var letter_go = MonoBehaviourSingleton<ResourceManager>.Instance.load_prefab(ResourceID);
					m_prefab = letter_go.GetComponent<ItemCollectable>();
				}
				return m_prefab;
			}
		}
		public bool IsCollected
		{
			get { return m_is_collected.value; }
			set { m_is_collected.value = value; }
		}
		/// <summary>
		/// Cooldown is the number of spins between spawns
		/// </summary>
		public int Cooldown
		{
			// The base value from the A/B variables minus the bonus spawn-rate value. A larger
			// bonus means fewer spins between letters, and the result can drop to zero or below.
			get { return m_cooldown_base - MonoBehaviourSingleton<BonusSystem>.Instance.JackpotLetterSpawnRates.Value; }
		}

		public void init()
		{
			// Registers the flag under the root named-value registry with default false; load then
			// overwrites it from the save.
			m_is_collected = NamedValueRegistry.Root.set_bool(string.Format(IS_COLLECTED_NAMED_VALUE, SaveID), false);
			m_cooldown_base = ABVariables.get_int(LeanplumID);
		}
	}
}
