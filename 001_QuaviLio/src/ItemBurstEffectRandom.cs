using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for bursts that turn a random share of one item group on the field into another group;
/// subclasses decide what converting one item means.
/// </summary>
public abstract class ItemBurstEffectRandom : IItemBurstEffect
{
	string m_item_group_id_source; protected string m_item_group_id_target;
	float m_proportion_of_items_to_convert;
	System.Comparison<ItemCollectable> m_comparison;
	YieldInstruction m_yield_instruction;

	protected ItemBurstEffectRandom(string item_group_id_source, string item_group_id_target, float proportion_of_items_to_convert, float seconds_between_item_spawns, System.Comparison<ItemCollectable> comparison = null)
	{
		m_item_group_id_source = item_group_id_source;
		m_item_group_id_target = item_group_id_target;
		m_proportion_of_items_to_convert = proportion_of_items_to_convert;
		// A zero or negative spacing leaves no yield instruction, so every conversion happens in
		// the same frame.
		if (seconds_between_item_spawns > 0) { m_yield_instruction = new WaitForSeconds(seconds_between_item_spawns); }
		m_comparison = comparison;
	}

	public IEnumerator burst_spawn_coroutine()
	{
		// Build the set of coins we want to explode.
		List<ItemCollectable> list_items = new List<ItemCollectable>(64);
		// Only the ids gathered here are converted, so items that enter the source group after the
		// burst starts are left alone.
		Dictionary<int, bool> set_coin_instance_ids = new Dictionary<int, bool>(64); // Store as a set of InstanceIds so that we only process the current coins of the size when we start the effect.
		if (ItemStorage.Instance.CollectablesOnField == null) { yield break; }
		for (int i = 0; i < ItemStorage.Instance.CollectablesOnField.Count; ++i)
		{
			ItemCollectable item = ItemStorage.Instance.CollectablesOnField[i];
			if (item == null || (item.GroupId != m_item_group_id_source)) { continue; }
			list_items.Add(item);
			set_coin_instance_ids[item.InstanceID] = true;
		}

		// Sort the items by the comparator, if applicable.
		if (m_comparison != null)
		{
			list_items.Sort(m_comparison);
		}

		// Transform the items at random into the target size, with a delay between each one.
		for (int i = 0; i < list_items.Count; ++i)
		{
			ItemCollectable item = list_items[i];
			// Items can be destroyed, disabled or already regrouped while the coroutine waits
			// between spawns, so each one is checked again just before converting.
			if (item == null || !item.gameObject.activeInHierarchy || (item.GroupId != m_item_group_id_source)  || !set_coin_instance_ids.ContainsKey(item.InstanceID)) { continue; }
			// Each item is rolled on its own, so the proportion sets the expected share rather
			// than an exact count; 0.25 over 40 coins converts about 10.
			if (!UnityHelper.get_random_chance_from_0_to_1(m_proportion_of_items_to_convert)) { continue; }
			convert_item(item);
			// The wait follows only a real conversion, so skipped items cost no time.
			if (m_yield_instruction != null) { yield return m_yield_instruction; }
		}

		yield break;
	}

	protected abstract void convert_item(ItemCollectable item);
}
