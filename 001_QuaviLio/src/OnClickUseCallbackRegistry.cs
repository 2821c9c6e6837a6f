/*
 * Sends a click to a named callback, either in the default registry or in registries found from
 * this GameObject. The first registry comes from find_registry and is cached. If its call reports
 * no handler, find_registry is asked for the next registry after it, until a call succeeds or none
 * is left. The callback gets m_callback_parameter and m_callback_object, or this GameObject when
 * that field is unset. The ICallbackConsumer members expose the callback name and the registry
 * choice.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class listens for a OnClick message and then calls a callback function in some,
/// within the parent chain of this object
/// </summary>
public class OnClickUseCallbackRegistry : OnClickBase, ICallbackConsumer
{
	[SerializeField]
	private string m_callback_name;
	[SerializeField]
	private GameObject m_callback_object;
	[SerializeField]
	private bool m_use_default_registry;

	[SerializeField]
	[HideInInspector]
	private int m_callback_parameter;

	[SerializeField]
	private string m_parameter_type = string.Empty;

	private ICallbackRegistry m_callback_registry;

	IEnumerable<string> ICallbackConsumer.CallbackNames {
		get {
			yield return m_callback_name;
		}
	}

	bool ICallbackConsumer.UseDefaultRegistry {
		get {
			return m_use_default_registry;
		}
	}

	// -----------------------------------------------
	// input events
	// -----------------------------------------------
	void OnClick()
	{
		if (!enabled)
        {
            return;
        }

		if (string.IsNullOrEmpty(m_callback_name))
        {
            return;
        }

		if (m_use_default_registry) {
			if (!DefaultCallbackRegistry.Instance.call(m_callback_name, m_callback_parameter, m_callback_object != null ? m_callback_object : gameObject)) {
			}
		} else {
			// Only the starting registry is cached; the later registries are looked up again on
			// each click.
			if (m_callback_registry == null) {
				m_callback_registry = CallbackRegistry.find_registry(gameObject);
				if (m_callback_registry == null) {
					return;
				}
			}
			ICallbackRegistry registry = m_callback_registry;
			while (registry != null) {
				if (registry.call(m_callback_name, m_callback_parameter, m_callback_object != null ? m_callback_object : gameObject)) {
					break;
				} else if (registry != null) {
					registry = CallbackRegistry.find_registry(gameObject, registry);
				}
			}
		}
	}

	void OnEnable() {
	}
}
