/*
 * Each time the component is enabled, it waits m_seconds_until_call seconds and then invokes the
 * named callback with the configured int and object. The call goes through either the default
 * registry or registries found from this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimedCallbackRegistry : MonoBehaviour {

	[SerializeField] private float m_seconds_until_call = 4.0f;
	[SerializeField] private string m_callback_name = null;
	[SerializeField] private int m_callback_parameter = 0;
	[SerializeField] private GameObject m_callback_object = null;
	[SerializeField] private bool m_use_default_registry = false;

	private ICallbackRegistry m_callback_registry = null;
	
	public void OnEnable()
	{
		StartCoroutine( wait_around( ) );
	}
	
	private IEnumerator wait_around()
	{
		yield return new WaitForSeconds( m_seconds_until_call );
		
		do_callback();
	}
	
	private void do_callback()
	{
		if ( string.IsNullOrEmpty ( m_callback_name ) )
		{
			return;
		}

		if ( m_use_default_registry )
		{
			if ( !DefaultCallbackRegistry.Instance.call( m_callback_name, m_callback_parameter, m_callback_object ) )
			{
			}
			return;
		}
		
		if ( m_callback_registry == null )
		{
			m_callback_registry = CallbackRegistry.find_registry( gameObject, null );
			if ( m_callback_registry == null )
			{
				return;
			}
		}

		// Walks the registry chain from the cached first one, finding each next registry from the
		// previous one, and stops at the first that reports handling the call.
		for ( ICallbackRegistry registry = m_callback_registry; registry != null; registry = CallbackRegistry.find_registry( gameObject, registry ) )
		{
			if ( registry.call( m_callback_name, m_callback_parameter, m_callback_object ) )
			{
				break;
			}
		}
	}
}
