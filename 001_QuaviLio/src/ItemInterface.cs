/*
 * Maps system id strings to SystemType, with an empty or unknown id giving Default. Each instance
 * is the per-system event hub that ItemCollector calls. The collect, gutter, discard and delist
 * methods only raise their events, so the real behaviour comes from whatever subscribed, and
 * create_item asks the subscribed create delegate for a new item.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemInterface
{
	private static readonly Dictionary<string, SystemType> s_system_id_dictionary = new Dictionary<string, SystemType>
	{
		{ "Coin",					SystemType.Coin},
		{ "Prize",					SystemType.Prize},

		{ "Puzzle",					SystemType.Puzzle},
		{ "MysteryBox",				SystemType.MysteryBox},
		{ "Die",					SystemType.Die},

		{ "JackpotLetters",			SystemType.JackpotLetters},
		{ "SeasonalPrize",			SystemType.SeasonalPrize},
		{ "CraftingKey",			SystemType.CraftingKey},
	};

	public static SystemType get_system_type_from_id(string system_id)
	{
		if (string.IsNullOrEmpty(system_id)) { return SystemType.Default; }

		SystemType type = SystemType.Default;
		// TryGetValue sets type to Default when the id is missing, so unknown ids return Default.
		if(!s_system_id_dictionary.TryGetValue(system_id, out type)) { }
		return type;
	}

	public enum SystemType
	{
		Default,
		Coin,
		Prize,
		Puzzle,
		MysteryBox,
		Die,
		JackpotLetters,
		SeasonalPrize,
		CraftingKey
	}

	public event System.Action<ItemCollectable> on_item_collected_event;
	public event System.Action<ItemCollectable> on_item_guttered_event;
	public event System.Action<ItemCollectable> on_item_discarded_event;
    public event System.Action<ItemCollectable> on_item_delist_event;
	public event ItemCreateDelegate on_item_created_event;
	public delegate ItemCollectable ItemCreateDelegate(string group_id, string item_id, bool display_only = false);

    public void collect_item(ItemCollectable item)
	{
		if (on_item_collected_event != null) { on_item_collected_event(item); }
	}

	public void gutter_item(ItemCollectable item)
	{
		if (on_item_guttered_event != null) { on_item_guttered_event(item); }
	}

	public void discard_item(ItemCollectable item)
	{
		if (on_item_discarded_event != null) { on_item_discarded_event(item); }
	}

	public void delist_item(ItemCollectable item)
    {
        if(on_item_delist_event != null) { on_item_delist_event(item); }
    }

	public ItemCollectable create_item(string group_id, string item_id, bool display_only = false)
	{
		ItemCollectable item = null;

		// Get the item from the subscribed delegates.
		if (on_item_created_event != null)
		{
			// With several subscribers, the multicast call runs each one and returns only the last
			// one's item; with none, create_item returns null.
			ItemCollectable delegateItem = on_item_created_event(group_id, item_id, display_only);
			if (item == null) { item = delegateItem; }
		}

		// Return null if there were no hits
		if (item == null) { return null; }
		return item;
	}
}
