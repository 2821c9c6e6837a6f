using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling list of widgets, one per data entry (ISortable), made from one widget prefab (or held) under a grid in
/// a scroll view. A rebuild makes the widgets at once but lays them out on the next frame: until then the list is
/// dirty (DirtyCounter above zero) and a snap waits for the layout. ScrollIndex is the entry nearest the view's
/// centre.
/// </summary>
public class UIScrollableBase : MonoBehaviour
{
	[SerializeField] private WidgetScrollable m_widget_prefab = null;
	[SerializeField] private UIGrid m_grid = null;
	[SerializeField] private UIScrollView m_scroll_view = null;

	private ISortable[] m_data = null;
	private readonly List<WidgetScrollable> m_widgets = new List<WidgetScrollable>();
	private int m_pending_snap_index = -1;
	private int m_dirty_counter = 0;

	/// <summary>
	/// The entries shown, in order; null before the first rebuild.
	/// </summary>
	public ISortable[] Data
	{
		get { return m_data; }
	}

	/// <summary>
	/// Rebuilds whose layout is still to be applied (on the next frame).
	/// </summary>
	public int DirtyCounter
	{
		get { return m_dirty_counter; }
	}

	/// <summary>
	/// Index of the entry nearest the centre of the view (0 when there is none).
	/// </summary>
	public int ScrollIndex
	{
		get
		{
			if (m_widgets.Count == 0 || m_scroll_view == null)
			{
				return 0;
			}
			UIPanel panel = m_scroll_view.panel;
			Vector2 clip_offset = panel != null ? panel.clipOffset : Vector2.zero;
			Vector3 view_centre = m_scroll_view.transform.TransformPoint(new Vector3(clip_offset.x, clip_offset.y, 0f));
			int nearest = 0;
			float nearest_distance = float.MaxValue;
			for (int i = 0; i < m_widgets.Count; i++)
			{
				float distance = (m_widgets[i].Center.position - view_centre).sqrMagnitude;
				if (distance < nearest_distance)
				{
					nearest_distance = distance;
					nearest = i;
				}
			}
			return nearest;
		}
	}

	/// <summary>
	/// Finds the grid and scroll view among the children when not set, and shows the data if any is given.
	/// </summary>
	public void setup(ISortable[] data)
	{
		if (m_grid == null)
		{
			m_grid = GetComponentInChildren<UIGrid>();
		}
		if (m_scroll_view == null)
		{
			m_scroll_view = GetComponentInChildren<UIScrollView>();
		}
		if (data != null)
		{
			rebuild(data);
		}
	}

	/// <summary>
	/// Replaces the widgets with one per entry, each populated with its entry; the layout follows on the next frame.
	/// Without a widget prefab the grid holds the widgets, each with its own identifier (inactive until populated, so
	/// that its Awake registers it first): the entries go to them in order, and one left over is given null (it hides
	/// itself).
	/// </summary>
	public void rebuild(ISortable[] data)
	{
		m_data = data;
		foreach (WidgetScrollable widget in m_widgets)
		{
			if (widget != null && m_widget_prefab != null)
			{
				Destroy(widget.gameObject);
			}
		}
		m_widgets.Clear();

		if (m_widget_prefab == null && m_grid != null)
		{
			WidgetScrollable[] widgets = m_grid.GetComponentsInChildren<WidgetScrollable>(true);
			for (int i = 0; i < widgets.Length; i++)
			{
				bool has_entry = data != null && i < data.Length;
				widgets[i].populate(has_entry ? data[i] : null);
				if (has_entry)
				{
					m_widgets.Add(widgets[i]);
				}
			}
		}
		else if (data != null && m_widget_prefab != null && m_grid != null)
		{
			foreach (ISortable entry in data)
			{
				GameObject widget_object = NGUITools.AddChild(m_grid.gameObject, m_widget_prefab.gameObject);
				WidgetScrollable widget = widget_object.GetComponent<WidgetScrollable>();
				widget.populate(entry);
				m_widgets.Add(widget);
			}
		}
		m_dirty_counter++;
	}

	/// <summary>
	/// Has every widget show its entry's present state.
	/// </summary>
	public void refresh()
	{
		foreach (WidgetScrollable widget in m_widgets)
		{
			widget.refresh();
		}
	}

	/// <summary>
	/// Centres the view on the entry of that index (clamped to the entries), after the layout when dirty.
	/// </summary>
	public void snap_to_index(int index)
	{
		m_pending_snap_index = Mathf.Max(0, index);
		if (m_dirty_counter == 0)
		{
			apply_snap();
		}
	}

	/// <summary>
	/// Centres the view on that entry; an entry not shown is ignored.
	/// </summary>
	public void snap_to_data(ISortable entry)
	{
		if (m_data == null || entry == null)
		{
			return;
		}
		int index = System.Array.IndexOf(m_data, entry);
		if (index >= 0)
		{
			snap_to_index(index);
		}
	}

	/// <summary>
	/// Lets the player drag the list, or not.
	/// </summary>
	public void toggle_additional_input(bool available)
	{
		if (m_scroll_view != null)
		{
			m_scroll_view.enabled = available;
		}
	}

	/// <summary>
	/// Applies the layout of the last rebuild, then the snap that waited for it.
	/// </summary>
	private void Update()
	{
		if (m_dirty_counter == 0)
		{
			return;
		}
		if (m_grid != null)
		{
			m_grid.Reposition();
		}
		m_dirty_counter = 0;
		apply_snap();
	}

	private void apply_snap()
	{
		if (m_pending_snap_index < 0 || m_widgets.Count == 0 || m_scroll_view == null)
		{
			return;
		}
		WidgetScrollable widget = m_widgets[Mathf.Min(m_pending_snap_index, m_widgets.Count - 1)];
		m_pending_snap_index = -1;

		m_scroll_view.ResetPosition();
		UIPanel panel = m_scroll_view.panel;
		Vector2 clip_offset = panel != null ? panel.clipOffset : Vector2.zero;
		Vector3 widget_local = m_scroll_view.transform.InverseTransformPoint(widget.Center.position);
		m_scroll_view.MoveRelative(new Vector3(clip_offset.x - widget_local.x, clip_offset.y - widget_local.y, 0f));
	}
}
