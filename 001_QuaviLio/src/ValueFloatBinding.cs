using UnityEngine;

/// <summary>
/// Binds a named float value to trigger_binding; subclasses override trigger_binding to act on it.
/// The binding is tried at Awake and then every frame until the value is found; the current value
/// is pushed when it is found, on every enable and on every change.
/// </summary>
public class ValueFloatBinding : ValueBindingBase
{
	private NamedValueFloat	m_trigger_value_float	= null;	// a reference to the NamedValueFloat that we are bound to

	#region CORE_FUNCTIONALITY

	/// <summary>
	/// Tries to bind at once, so a subclass that is ready before calling this gets the value
	/// straight away.
	/// </summary>
	public virtual void Awake()
	{
		Update();
	}	// end Awake()

	void OnEnable()
	{
		// Values pushed while disabled or before a subclass was ready are pushed again here.
		if ( m_trigger_value_float != null )
		{
			trigger_binding( gameObject, m_trigger_value_float.Value );
		}
	}	// end OnEnable()

	void OnDestroy()
	{
		disconnect_trigger();
	}	// end OnDestroy()

	void on_value_changed_listener( NamedValueBase value_in )
	{
		trigger_binding( gameObject, m_trigger_value_float.Value );
	}	// end on_value_changed_listener()

	void on_value_disconnect_listener( NamedValueBase value_in )
	{
		// value is gone, disconnect our trigger
		disconnect_trigger();
	}	// end on_value_disconnect_listener()

	/// <summary>
	/// Safe to call more than once; clearing the field lets Update bind again.
	/// </summary>
	void disconnect_trigger()
	{
		if ( m_trigger_value_float != null )
		{
			m_trigger_value_float.on_changed_event    -= on_value_changed_listener;
			m_trigger_value_float.on_disconnect_event -= on_value_disconnect_listener;
			m_trigger_value_float = null;
		}
	}	// end disconnect_trigger()

	/// <summary>
	/// Handles the message from the named value.
	/// </summary>
	protected virtual void trigger_binding( GameObject game_object, float new_value )
	{
	}	// end trigger_binding()

	/// <summary>
	/// Retries binding each frame until the named value is found; a name holding another type is
	/// not bound.
	/// </summary>
	protected void Update()
	{
		if ( m_trigger_value_float != null )
		{
			// if we have a trigger object, we don't need to do any of the following checks
			return;
		}

		if ( string.IsNullOrEmpty( m_named_value ) || !cache_value_registry() )
		{
			return;
		}

		m_trigger_value_float = m_value_registry.get_named_value( m_named_value ) as NamedValueFloat;
		if ( m_trigger_value_float != null )
		{
			m_trigger_value_float.on_changed_event    += on_value_changed_listener;
			m_trigger_value_float.on_disconnect_event += on_value_disconnect_listener;

			// make sure the initial state is correct
			trigger_binding( gameObject, m_trigger_value_float.Value );
		}
	}	// end Update()

	#endregion  //CORE_FUNCTIONALITY
}	// end ValueFloatBinding
