using UnityEngine;
using System.Collections.Generic;

public class ActivatorCallback : Activator
	, ICallbackConsumer
{
	[SerializeField]private string m_callback_name;
	[SerializeField]private int m_callback_parameter;
	[SerializeField]private GameObject m_callback_object;
	[SerializeField]private bool m_use_default_registry = false;

	private ICallbackRegistry m_callback_registry;

	IEnumerable<string> ICallbackConsumer.CallbackNames
	{
		get { yield return m_callback_name; }
	}

	bool ICallbackConsumer.UseDefaultRegistry
	{
		get { return m_use_default_registry; }
	}

	/// <summary>
	/// An empty callback name does nothing.
	/// </summary>
	protected override void activate()
	{
		if (string.IsNullOrEmpty(m_callback_name))
		{
			return;
		}

		// Try the registry on the prefab's activator based upon use_default_registry
		if (m_use_default_registry)
		{
			DefaultCallbackRegistry.Instance.call(m_callback_name, m_callback_parameter, m_callback_object);
			return;
		}

		// If not using default registry, go for the registry closest(parent-wise) to the activator and work up the tree.
		if (m_callback_registry == null)
		{
			// The nearest registry is cached; if none is found the lookup is repeated on the next
			// activation.
			m_callback_registry = CallbackRegistry.find_registry(gameObject);
			if (m_callback_registry == null)
			{
				return;
			}
		}

		// Walks up to further registries until one reports that it handled the callback.
		for (ICallbackRegistry reg = m_callback_registry; reg != null; reg = CallbackRegistry.find_registry(gameObject, reg))
		{
			if (reg.call(m_callback_name, m_callback_parameter, m_callback_object))
			{
				return;
			}
		}
	}
}
