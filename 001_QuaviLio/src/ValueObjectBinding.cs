using System;
using System.Diagnostics;

using UnityEngine;


/// <summary>
/// Instantiates the prefab held by a named object value as a child of this object, replacing the
/// previous instance whenever the value changes.
/// </summary>
public class ValueObjectBinding : ValueBindingBase
{
	NamedValueObject m_prefab_value = null;

	private GameObject m_current_game_object = null;
	[SerializeField]
	private float m_scale_multiplier = 1.0f;

	#region CORE_FUNCTIONALITY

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
	}	// end Awake()

	void OnDestroy()
	{
		if ( m_prefab_value != null )
		{
			disconnect_trigger();
		}
	}	// end OnDestroy()

	void on_value_changed_listener( NamedValueBase value_in )
	{
		set_object();
	}	// end on_value_changed_listener()

	void on_value_disconnect_listener( NamedValueBase value_in )
	{
		// value is gone, disconnect our trigger
		disconnect_trigger();
	}	// end on_value_disconnect_listener()

	void disconnect_trigger()
	{
		m_prefab_value.on_changed_event    -= on_value_changed_listener;
		m_prefab_value.on_disconnect_event -= on_value_disconnect_listener;
		m_prefab_value = null;
	}	// end disconnect_trigger()

	void set_object()
	{
		if ( m_prefab_value != null )
		{
			GameObject new_prefab = m_prefab_value.Value;
			if ( m_current_game_object != null )
			{
				// Instances are matched by name only, so a new prefab with the same name as the
				// current instance keeps the old instance.
				if ( new_prefab != null && new_prefab.name == m_current_game_object.name )
				{
					//this already exists
					return;
				}
				// The old instance is destroyed before any null check on the new prefab, so a null
				// value clears the child.
				UnityEngine.Object.Destroy( m_current_game_object );
			}

			if ( new_prefab == null )
			{
				return;
			}
			var new_object = GameObject.Instantiate( new_prefab ) as GameObject;

			if ( new_object != null )
			{
				new_object.layer = gameObject.layer;
				// The clone is moved onto this object's layer so the UI camera that draws this
				// object also draws it.
				NGUITools.SetChildLayer( new_object.transform, this.gameObject.layer );

				// parent the new game object to "us"
				Vector3 current_position = new_object.transform.localPosition;

				// The local position is read before reparenting and written back after, so the
				// prefab's own offset is kept relative to this object.
				new_object.transform.parent = gameObject.transform;
				new_object.transform.localPosition = current_position;

				// A multiplier of zero is skipped because it would collapse the instance to
				// nothing.
				if ( m_scale_multiplier != 0 ) new_object.transform.localScale *= m_scale_multiplier;

				// keep the object reference around, because we'll need to delete it, the next time the value is 'set'
				m_current_game_object = new_object;
			}
		}
	}	// end set_object()

	/// <summary>
	/// Binding is retried every frame until the registry exists and the name resolves to an object
	/// value; after that this returns at once.
	/// </summary>
	void Update()
	{
		if ( m_prefab_value != null )
		{
			// if we have a trigger object, we don't need to do any of the following checks
			return;
		}
		if ( !cache_value_registry() )
		{
			return;
		}

		NamedValueBase named_value = m_value_registry.get_named_value( m_named_value );
		m_prefab_value = named_value as NamedValueObject;

		if ( m_prefab_value != null )
		{
			m_prefab_value.on_changed_event    += on_value_changed_listener;
			m_prefab_value.on_disconnect_event += on_value_disconnect_listener;
		}

		// make sure the initial state is correct
		set_object();
	}	// end Update()

	#endregion  //CORE_FUNCTIONALITY

}	// end ValueObjectBinding
