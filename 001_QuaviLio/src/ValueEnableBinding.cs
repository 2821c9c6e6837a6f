using UnityEngine;

/// <summary>
/// Shows its object while a named value holds: a bool when true, an int when it equals
/// m_reference_value (m_invert turns the result round); with several of these bindings on one
/// object, while all of their values hold. Showing turns the object's colliders and widgets on, so
/// a button bound to values takes taps only while they allow them. The binding is tried at Awake
/// and then every frame until the value is found; the state is applied when it is found and on
/// every change.
/// </summary>
public class ValueEnableBinding : ValueBindingBase
{
	[SerializeField]
	private int				m_reference_value	= 0;
	[SerializeField]
	private bool			m_invert			= false;

	private NamedValueBase	m_trigger_value		= null;	// the NamedValueBool or NamedValueInt that we are bound to
	private bool			m_value_holds		= true;	// true until the value is found

	void Awake()
	{
		Update();
	}

	void OnDestroy()
	{
		disconnect_trigger();
	}

	void on_value_changed_listener( NamedValueBase value_in )
	{
		NamedValueBool value_bool = value_in as NamedValueBool;
		NamedValueInt value_int = value_in as NamedValueInt;
		m_value_holds = ( value_bool != null ? value_bool.get_value() : value_int.get_value() == m_reference_value ) != m_invert;
		bool shown = System.Array.TrueForAll( GetComponents<ValueEnableBinding>(), binding => binding.m_value_holds );

		foreach ( Collider current_collider in GetComponents<Collider>() )
		{
			current_collider.enabled = shown;
		}
		foreach ( UIWidget current_widget in GetComponents<UIWidget>() )
		{
			current_widget.enabled = shown;
		}
	}

	void on_value_disconnect_listener( NamedValueBase value_in )
	{
		disconnect_trigger();
	}

	void disconnect_trigger()
	{
		if ( m_trigger_value != null )
		{
			m_trigger_value.on_changed_event    -= on_value_changed_listener;
			m_trigger_value.on_disconnect_event -= on_value_disconnect_listener;
			m_trigger_value = null;
		}
	}

	/// <summary>
	/// Retries binding each frame until the named value is found; a name holding another type than
	/// bool or int is not bound.
	/// </summary>
	void Update()
	{
		if ( m_trigger_value != null || string.IsNullOrEmpty( m_named_value ) || !cache_value_registry() )
		{
			return;
		}

		NamedValueBase named_value = m_value_registry.get_named_value( m_named_value );
		if ( named_value is NamedValueBool || named_value is NamedValueInt )
		{
			m_trigger_value = named_value;
			m_trigger_value.on_changed_event    += on_value_changed_listener;
			m_trigger_value.on_disconnect_event += on_value_disconnect_listener;
			on_value_changed_listener( m_trigger_value );
		}
	}
}
