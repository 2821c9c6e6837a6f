/*
 * Routes items to the ItemInterface registered for their system type, found by mapping SystemId
 * through ItemInterface.get_system_type_from_id. Collect, gutter and discard each raise the
 * interface's delist event first, then its matching event, and last this singleton's own event.
 * With an empty SystemId or no registered interface, they return without raising anything.
 * Creation goes through the same lookup, and create_item_from_saved_data rebuilds an item from a
 * save slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemCollector : Singleton<ItemCollector>
{
	public event System.Action<ItemCollectable> on_item_collected_event;
	public event System.Action<ItemCollectable> on_item_guttered_event;
	public event System.Action<ItemCollectable> on_item_discarded_event;

	private Dictionary<ItemInterface.SystemType, ItemInterface> m_item_interfaces = new Dictionary<ItemInterface.SystemType, ItemInterface>();
	public void add_interface(ItemInterface.SystemType type, ItemInterface item_interface)
	{
		// A type registered again (a machine's manager at each visit) takes the new interface.
		m_item_interfaces[type] = item_interface;
	}

	public void collect_item(ItemCollectable item_collectable)
	{
		ItemInterface itemInterface = get_item_interface(item_collectable.SystemId);
		if (itemInterface == null) { return; }
		itemInterface.delist_item(item_collectable);
		itemInterface.collect_item(item_collectable);

		if (on_item_collected_event != null) { on_item_collected_event(item_collectable); }
	}

	public void gutter_item(ItemCollectable item_collectable)
	{
		ItemInterface itemInterface = get_item_interface(item_collectable.SystemId);
		if (itemInterface == null) { return; }
		itemInterface.delist_item(item_collectable);
		itemInterface.gutter_item(item_collectable);

		if (on_item_guttered_event != null) { on_item_guttered_event(item_collectable); }
	}

	public void discard_item(ItemCollectable item_collectable)
	{
		ItemInterface itemInterface = get_item_interface(item_collectable.SystemId);
		if (itemInterface == null) { return; }
		itemInterface.delist_item(item_collectable);
		itemInterface.discard_item(item_collectable);

		if (on_item_discarded_event != null) { on_item_discarded_event(item_collectable); }
	}

	public ItemCollectable create_item(ItemCollectableID id, bool display_only = false)
	{
		return create_item(id.SystemID, id.GroupID, id.ItemID, display_only);
	}

	public ItemCollectable create_item(string type_id, string group_id, string item_id, bool display_only = false)
	{
		ItemInterface item_interface = get_item_interface(type_id);
		if (item_interface == null) { return null; }
		return item_interface.create_item(group_id, item_id, display_only);
	}

	/// <summary>
	/// Returns null when the slot has no system or group id, or when no interface creates an item
	/// for that type. Otherwise the new item's transform, metrics id and FTUE index are loaded from
	/// the same slot.
	/// </summary>
	public ItemCollectable create_item_from_saved_data(string machine_identifier, int storage_index, bool handle_legacy_coin_transform = false)
	{
		ItemCollectable item = null;

		ItemCollectableID id = ItemCollectable.get_item_collectable_id_from_save_key(machine_identifier, storage_index);
		if (id == null) { return null; }

		item = Singleton<ItemCollector>.Instance.create_item(id);
		if (item == null) { return null; }
		item.load_from_index(machine_identifier, storage_index, handle_legacy_coin_transform);

		return item;
	}

	private ItemInterface get_item_interface(string type_id)
	{
		// Unknown ids map to SystemType.Default, so they resolve only if an interface was
		// registered under Default.
		if (string.IsNullOrEmpty(type_id)) { return null; }// Legacy
		ItemInterface.SystemType system_type = ItemInterface.get_system_type_from_id(type_id);

		ItemInterface item_interface = null;
		if(!m_item_interfaces.TryGetValue(system_type, out item_interface)) { return null; }// Legacy
		
		return item_interface;
	}
}
