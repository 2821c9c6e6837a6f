using UnityEngine;

/// <summary>
/// Base for grid items that a scroll view sorts and centres on.
/// </summary>
public abstract class WidgetScrollable : MonoBehaviour
{
	[SerializeField] protected string m_widget_identifier = string.Empty;
	[SerializeField] private Transform m_center = null;

	/// <summary>
	/// The object identifier for this widget.
	/// </summary>
	public string Identifier
	{
		get
		{
			return m_widget_identifier;
		}
		set
		{
			m_widget_identifier = value;
		}
	}
	public Transform Center
	{
		get
		{
			// Falls back to the widget's own transform when no centre is assigned.
			return m_center != null ? m_center : transform;
		}
	}
	// the sortable that defines this widget's position in the grid
	public abstract ISortable Data { get; }

	public abstract void populate (object data);
	public abstract void refresh ();
}
