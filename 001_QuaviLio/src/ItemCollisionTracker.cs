/*
 * Keeps a list of the items currently inside this object's trigger. An item is added on enter and
 * removed on exit or when its on_delete_event fires. The list is cleared whenever the component is
 * disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemCollisionTracker : MonoBehaviour
{
	List<ItemCollectable> m_items = new List<ItemCollectable>();
	public List<ItemCollectable> Items { get { return m_items; } }

	public void OnDisable()
	{
		m_items.Clear();
	}

	void OnTriggerEnter(Collider collider)
	{
		ItemCollectable item = collider.gameObject.GetComponent<ItemCollectable>();
		if (item != null && !m_items.Contains(item))
		{
			m_items.Add(item);
			item.on_delete_event += on_item_delete_listener;
		}
	}

	void OnTriggerExit(Collider collider)
	{
		ItemCollectable item = collider.gameObject.GetComponent<ItemCollectable>();
		if (item != null) { m_items.Remove(item); }
	}

	void on_item_delete_listener(ItemCollectable item)
	{
		m_items.Remove(item);
	}
}
