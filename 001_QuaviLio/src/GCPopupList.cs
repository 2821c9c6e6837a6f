using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The company's popup list (the debug widget's menu): a click opens a drop-down of one label row per item, one
/// row height apart below the list; clicking a row selects its item, closes the drop-down and runs onChange with
/// GCPopupList.current set. Setting value to another item runs onChange too; null clears it, so the same item can
/// be chosen again.
/// </summary>
public class GCPopupList : MonoBehaviour
{
	/// <summary>
	/// A row of the drop-down: a click selects its item.
	/// </summary>
	private class ItemRow : MonoBehaviour
	{
		public GCPopupList m_popup_list;
		public string m_item;

		private void OnClick()
		{
			m_popup_list.select(m_item);
		}
	}

	/// <summary>
	/// The popup list whose onChange is running.
	/// </summary>
	public static GCPopupList current;

	/// <summary>
	/// The items, in the drop-down's order.
	/// </summary>
	public List<string> items = new List<string>();

	/// <summary>
	/// Run when the value changes to an item.
	/// </summary>
	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>
	/// Width of the drop-down's background.
	/// </summary>
	public float background_width = 200f;

	/// <summary>
	/// Distance between two rows of the drop-down.
	/// </summary>
	[SerializeField] private float m_item_height = 20f;

	private string m_value = null;

	/// <summary>
	/// The object holding the drop-down's rows while it is open; null when closed.
	/// </summary>
	public GameObject DropDownList { get; private set; }

	/// <summary>
	/// Whether the drop-down is open.
	/// </summary>
	public bool isOpen
	{
		get { return DropDownList != null; }
	}

	/// <summary>
	/// The selected item; setting another item runs onChange.
	/// </summary>
	public string value
	{
		get { return m_value; }
		set
		{
			if (m_value == value)
			{
				return;
			}
			m_value = value;
			if (m_value != null)
			{
				GCPopupList previous = current;
				current = this;
				EventDelegate.Execute(onChange);
				current = previous;
			}
		}
	}

	/// <summary>
	/// Opens the drop-down, or closes it when open.
	/// </summary>
	public void OnClick()
	{
		if (isOpen)
		{
			Close();
			return;
		}

		DropDownList = NGUITools.AddChild(gameObject);
		DropDownList.name = "Drop-down List";
		for (int i = 0; i < items.Count; i++)
		{
			GameObject row = NGUITools.AddChild(DropDownList);
			row.name = items[i];
			row.transform.localPosition = row_local_position(i);
			row.AddComponent<UILabel>().text = items[i];
			row.AddComponent<BoxCollider>();
			ItemRow item_row = row.AddComponent<ItemRow>();
			item_row.m_popup_list = this;
			item_row.m_item = items[i];
		}
	}

	/// <summary>
	/// Closes the drop-down.
	/// </summary>
	public void Close()
	{
		if (DropDownList != null)
		{
			Destroy(DropDownList);
			DropDownList = null;
		}
	}

	/// <summary>
	/// The world position of the row of that index (where it is or would be drawn).
	/// </summary>
	public Vector3 get_label_position(int index)
	{
		return transform.TransformPoint(row_local_position(index));
	}

	private Vector3 row_local_position(int index)
	{
		return new Vector3(0f, -(index + 1) * m_item_height, 0f);
	}

	private void select(string item)
	{
		Close();
		value = item;
	}
}
