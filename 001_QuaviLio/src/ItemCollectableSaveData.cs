/*
 * Records a collectable's three ids and its world position and rotation in a Unity-serializable
 * form. Later it rebuilds the item through ItemCollector.create_item and puts it back at the saved
 * position and rotation. The collection class holds an array of these records so a set of items
 * can be serialized together.
 */
using UnityEngine;

/// <summary>
/// Save data required to reload items in remade rides.
/// </summary>
[System.Serializable]
public class ItemCollectableSaveData
{
	[SerializeField] private string m_system_id;
	[SerializeField] private string m_group_id;
	[SerializeField] private string m_item_id;
	[SerializeField] private Vector3 m_position = MathHelper.VECTOR3_ZERO;
	[SerializeField] private Quaternion m_rotation = Quaternion.identity;

	/// <summary>
	/// The item must be non-null, since its ids and transform are read directly.
	/// </summary>
	public ItemCollectableSaveData(ItemCollectable item)
	{
		m_system_id = item.SystemId;
		m_group_id = item.GroupId;
		m_item_id = item.ItemId;
		m_position = item.gameObject.transform.position;
		m_rotation = item.gameObject.transform.rotation;
	}

	public override string ToString()
	{
		// Joins the ids with dots, as system.group.item.
		return m_system_id + "." + m_group_id + "." + m_item_id;
	}

	public ItemCollectable get_item()
	{
		ItemCollectable item = Singleton<ItemCollector>.Instance.create_item(m_system_id, m_group_id, m_item_id);

		// If create_item returns null, no position or rotation is applied and null is returned, so
		// callers must check the result.
		if (item != null)
		{
			Transform item_transform = item.gameObject.transform;
			item_transform.position = m_position;
			item_transform.rotation = m_rotation;
		}

		return item;
	}
}

/// <summary>
/// A collection of item save data.
/// </summary>
[System.Serializable]
public class ItemCollectableSaveDataCollection
{
	[SerializeField] private ItemCollectableSaveData[] m_collectable_save_data;
	public ItemCollectableSaveData[] CollectableSaveData { get { return m_collectable_save_data; } }
}
