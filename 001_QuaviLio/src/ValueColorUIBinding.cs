/*
 * Drives a UIWidget's color from a ComparableColor named value found by m_named_value in the value
 * registry. Update keeps trying each frame until the value exists, then subscribes to its change
 * and disconnect events and applies the color once. After a disconnect it starts looking again.
 */
using System.Diagnostics;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class ValueColorUIBinding : ValueBindingBase
{
	private UIWidget m_cached_ui_widget;
	private NamedValue<ComparableColor> m_color_value = null;

	[SerializeField]
	[HideInInspector]
	private string m_screen_type = string.Empty;

	[SerializeField]
	[HideInInspector]
	private string m_color_override_type = string.Empty;

	[SerializeField]
	private Color m_default_color = Utility.COLOR_WHITE;
	
	/// <summary>
	/// Because of Conditional, calls to this compile only in editor builds; clearing m_color_value
	/// makes the next Update look the name up again.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public void set_named_value(string named_value)
	{
		m_named_value = named_value;
		m_color_value = null;
	}

	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		// ensure that every widget has a named value that was set in the inspector
		if (string.IsNullOrEmpty(m_named_value))
		{
			UnityEngine.Debug.LogError("Invalid m_named_value!", this);
		}
	}

	#region MonoBehaviour functions
	void Awake()
	{
		m_cached_ui_widget = GetComponent<UIWidget>();
		Update();
	} // Awake()

	void OnDestroy()
	{
		if (m_color_value != null)
		{
			m_color_value.on_changed_event -= on_color_value_changed_listener;
			m_color_value.on_disconnect_event -= on_color_value_disconnect_listener;
		}
	} // OnDestroy()
	#endregion //MonoBehaviour functions

	private void on_color_value_changed_listener(NamedValueBase value_in)
	{
		set_color();
	}

	private void on_color_value_disconnect_listener(NamedValueBase value_in)
	{
		NamedValue<ComparableColor> value = value_in as NamedValue<ComparableColor>;
		value.on_changed_event -= on_color_value_changed_listener;
		value.on_disconnect_event -= on_color_value_disconnect_listener;
		// Nulling the handle lets Update search for the name again on the next frame.
		m_color_value = null;
	} // on_color_value_disconnect_listener()

	/// <summary>
	/// Falls back to m_default_color when no value is bound or the bound value holds null, which is
	/// what UIOverrideManager.clear_color writes.
	/// </summary>
	private void set_color()
	{
		Color c = m_default_color;
		if (m_color_value != null && m_color_value.Value != null)
			c = m_color_value.Value.Color;
		m_cached_ui_widget.color = c;
	}

	private void Update()
	{
		if (m_color_value != null) // already set up so don't need to do anything
			return;

		if (!cache_value_registry())
			return;

		NamedValueBase named_value = m_value_registry.get_named_value(m_named_value);
		m_color_value = named_value as NamedValue<ComparableColor>;
		if (m_color_value != null)
		{
			m_color_value.on_changed_event += on_color_value_changed_listener;
			m_color_value.on_disconnect_event += on_color_value_disconnect_listener;
		}
		
		// Until a value is found, the widget keeps whatever color it already had.
		if (m_color_value != null)
		{
			set_color();
		}
	}
} // ValueColorUIBinding (class)
