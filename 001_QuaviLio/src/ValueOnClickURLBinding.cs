using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

/// <summary>
/// A class for 'tying' an OnClick event to a NamedValueString
/// expecting a URL
/// </summary>
public class ValueOnClickURLBinding : OnClickBase, INamedValueConsumer
{
	NamedValueString	m_string_value		= null;

	[SerializeField]
	protected string				m_named_value		= null;

	protected NamedValueRegistry	m_value_registry	= null;	// a reference to a NamedValueRegistry,'cached' after first use

	public string NamedValue { get { return m_named_value; } }

	public virtual IEnumerable<string> NamedValues
    {
		get
        {
			yield return m_named_value;
        }
    }	// end NamedValues property

    #region CORE_FUNCTIONALITY

	/// <summary>
	/// Returns false when no registry is present; a registry set by override_value_registry is kept
	/// and not replaced by Root.
	/// </summary>
	protected bool cache_value_registry()
	{
		if ( m_value_registry == null )
		{
			// get our value registry
			m_value_registry = NamedValueRegistry.Root;

			if ( m_value_registry == null )
			{
				// no value registry present in the scene
				return false;
			}
		}
		return true;
	}	// end cache_value_registry()

	public void override_value_registry( NamedValueRegistry use_this_registry )
	{
		if ( use_this_registry == null )
		{
			return;
		}
		// cache the value registry to be used
		m_value_registry = use_this_registry;

	}	// end override_value_registry()

	/// <summary>
	/// Checks for issues that could cause errors or
	/// unexpected results
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	void validity_checks()
	{
		if ( string.IsNullOrEmpty( m_named_value ) )
		{
			UnityEngine.Debug.LogError( "Invalid m_named_value!", this );
		}

	}	// end validity_checks()

	void Awake()
	{
		// Tries to bind at once so a click right after creation can already find the URL; Update
		// keeps retrying if the registry or value is not there yet.
		Update();
	}	// end Awake()

	void OnDestroy()
	{
		if ( m_string_value != null )
		{
			 // Only the disconnect event is subscribed, because the URL is read at click time and
			 // no change event is needed.
			 m_string_value.on_disconnect_event -= on_string_value_disconnect_listener;
		}
	}	// end OnDestroy()

	void on_string_value_disconnect_listener( NamedValueBase value_in )
	{
		// value is gone, disconnect our trigger
		value_in.on_disconnect_event -= on_string_value_disconnect_listener;
		m_string_value                = null;
	}	// end on_string_value_disconnect_listener()

	void Update()
	{
		if ( m_string_value != null )
		{
			// if we have a trigger object, we don't need to do any of the following checks
			return;
		}

		// Binding is retried every frame until the named string value is found, then this returns
		// early.
		if ( !cache_value_registry() )
		{
			return;
		}

		NamedValueBase named_value = m_value_registry.get_named_value( m_named_value );
		m_string_value = named_value as NamedValueString;

		if ( m_string_value != null )
		{
			m_string_value.on_disconnect_event += on_string_value_disconnect_listener;
		}
	}	// end Update()
	#endregion

	#region ONCLICKEVENTS
	public void OnClick()
	{
		// With no connection a short message is shown and no link is opened.
		if( NetworkStateManager.isConnected == false )
		{
			StatusMessage.show_message( "Internet Connection Required", 3f );
		}
		else
		{
			// We don't want to show the take vote screen after visiting a webpage
			SessionManager.start_new_session_on_resume = true;
			// A click before the value is bound still sets the session flag but opens nothing.
			if ( m_string_value != null )
			{
				Application.OpenURL( m_string_value.Value );
			}
		}
	}
	#endregion
}	// end ValueOnClickURLBinding
