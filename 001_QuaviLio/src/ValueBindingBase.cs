using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Base of the components that show a named value: the name, set in the inspector, and the registry
/// it is looked up in, which is the nearest INamedValueRegistry up the object tree or else
/// NamedValueRegistry.Root.
/// </summary>
public abstract class ValueBindingBase : MonoBehaviour, INamedValueConsumer
{
	[SerializeField]
	protected string				m_named_value		= null;

	protected INamedValueRegistry	m_value_registry	= null;	// a reference to the registry the name is looked up in, 'cached' after first use

	/// <summary>
	/// The names this binding reads; subclasses reading more names list them all.
	/// </summary>
	public virtual IEnumerable<string> NamedValues
	{
		get
		{
			yield return m_named_value;
		}
	}	// end NamedValues property

	/// <summary>
	/// Finds the registry once: the nearest one up the object tree, else the root. Returns false
	/// when there is none.
	/// </summary>
	protected bool cache_value_registry()
	{
		if ( m_value_registry == null )
		{
			m_value_registry = NamedValueRegistry.find_registry( gameObject );

			if ( m_value_registry == null )
			{
				m_value_registry = NamedValueRegistry.Root;
			}
		}
		return m_value_registry != null;
	}	// end cache_value_registry()
}	// end ValueBindingBase
