using System.Diagnostics;

using UnityEngine;


/// <summary>
/// Binds a named string value to trigger_binding; subclasses override trigger_binding to act on the
/// text.
/// </summary>
public class ValueStringBinding : ValueBindingBase
{
	private NamedValueString	m_trigger_value_string	= null;	// a reference to the NamedValueString that we are bound to


	#region CORE_FUNCTIONALITY

	[Conditional("UNITY_EDITOR")]
	void validity_checks()
	{
		if ( string.IsNullOrEmpty( m_named_value ) )
		{
			UnityEngine.Debug.LogWarning( "Invalid m_named_value!", this );
		}
	}	// end validity_checks()

	public virtual void Awake()
	{
	}	// end Awake()

	void OnDisable()
	{
	}	// end OnDisable()

	void OnEnable()
	{
		// Pushes the current text on every enable, and an empty string when nothing is bound yet.
		set_value ( calc_parameter_state() );
	}	// end OnEnable()

	void OnDestroy()
	{
		disconnect_trigger();
	}	// end OnDestroy()

	// Method for string value
	void on_value_changed_listener_string( NamedValueBase value_in )
	{
		if ( value_in != null )
		{
			set_value ( calc_parameter_state() );
		}
	}	// end on_value_changed_listener_string()

	void on_value_disconnect_listener_string ( NamedValueBase value_in )
	{
		// value is gone, disconnect our trigger
		disconnect_trigger();
	}	// end on_value_disconnect_listener_string()

	/// <summary>
	/// Safe to call more than once; clearing the field lets Update bind again.
	/// </summary>
	void disconnect_trigger()
	{
		if ( m_trigger_value_string != null )
		{
			m_trigger_value_string.on_changed_event    -= on_value_changed_listener_string;
			m_trigger_value_string.on_disconnect_event -= on_value_disconnect_listener_string;
			m_trigger_value_string = null;
		}
	}	// end disconnect_trigger()

	void set_value( string string_value )
	{
		set_value ( this.gameObject, string_value );
	}

	void set_value( GameObject game_object, string string_value )
	{
		trigger_binding ( game_object, string_value );
	}

	/// <summary>
	/// Handles the message from the name value.
	/// </summary>
	protected virtual void trigger_binding ( GameObject game_object, string string_value )
	{
	}	// end trigger_binding ()

	public string calc_parameter_state()
	{
		// An unbound value reads as an empty string, not null.
		string calc_value = string.Empty;
		if ( m_trigger_value_string != null )
		{
			calc_value = m_trigger_value_string.Value;
		}
		return calc_value;
	}	// end calc_parameter_state()

	/// <summary>
	/// Retries binding each frame until the named value is found.
	/// </summary>
	protected void Update()
	{
		if ( m_trigger_value_string != null )
		{
			// if we have a trigger object, we don't need to do any of the following checks
			return;
		}

		if ( !cache_value_registry() )
		{
			return;
		}

		if ( m_trigger_value_string == null )
		{
			NamedValueBase named_value = m_value_registry.get_named_value( m_named_value );
			NamedValueString string_value = named_value as NamedValueString;

			// A name that resolves to a value of another type is not bound, but the empty string
			// is still pushed once and the lookup repeats every frame.
			if ( named_value != null )
			{
				if ( string_value != null )
				{
					m_trigger_value_string = string_value;
					m_trigger_value_string.on_changed_event    += on_value_changed_listener_string;
					m_trigger_value_string.on_disconnect_event += on_value_disconnect_listener_string;
				}
				// make sure the initial state is correct
				set_value( calc_parameter_state() );
			}
		}
	}	// end Update()

	#endregion  //CORE_FUNCTIONALITY
}	// end ValueStringBinding
