/*
 * Exposes on_rate_us and close_dialog as named callbacks through a CallbackRegistry filled in
 * Awake, so they can be called by name. Rating raises the static on_rate_us_event and then closes
 * the dialog. Both paths close through DialogManager, which is given this object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RateUsDialog : MonoBehaviour, ICallbackRegistry
{
	private CallbackRegistry m_callback_registry = new CallbackRegistry();

	public static event Action on_rate_us_event;

	bool ICallbackRegistry.call(string name, int index, GameObject game_object)
	{
		return m_callback_registry.call(name, index, game_object);
	}

	IEnumerable<string> ICallbackRegistry.get_callbacks()
	{
		return m_callback_registry.get_callbacks();
	}

	void ICallbackRegistry.register_callback(string name, CallbackRegistryDelegate callback)
	{
		m_callback_registry.register_callback(name, callback);
	}

	/// <summary>
	/// Listeners run before the dialog closes.
	/// </summary>
	private void on_rate_us(int index = 0, GameObject game_object = null)
	{
		if (RateUsDialog.on_rate_us_event != null)
		{
			RateUsDialog.on_rate_us_event();
		}
		close_dialog();
	}

	private void close_dialog(int index = 0, GameObject game_object = null)
	{
		MonoBehaviourSingleton<DialogManager>.Instance.close_parent_dialog(base.gameObject);
	}

	private void Awake()
	{
		((ICallbackRegistry)this).register_callback("on_rate_us", on_rate_us);
		((ICallbackRegistry)this).register_callback("close_dialog", close_dialog);
	}
}
