using UnityEngine;

/// <summary>
/// Registers placeholder listeners for the hardware BACK and MENU buttons.
/// Only for debugging purposes; the object destroys itself when it wakes.
/// </summary>
public class DebugHardwareButtons : MonoBehaviour, ICallbackProvider, ICallbackRegistry
{
	private CallbackRegistry m_callbacks = new CallbackRegistry();

	public void register_callbacks(bool for_validation = false)
	{
		m_callbacks.register_callback("HardwareMenu", hardware_menu_listener);
		m_callbacks.register_callback("HardwareBack", hardware_back_listener);
	}

	void Awake()
	{
		// Destroyed on wake, so Start never runs and these callbacks are never registered.
		Destroy(gameObject);
	}

	void Start()
	{
		register_callbacks(false);
	}

	private void hardware_menu_listener(int index, UnityEngine.GameObject game_object)
	{

	}

	private void hardware_back_listener(int index, UnityEngine.GameObject game_object)
	{

	}

	System.Collections.Generic.IEnumerable<string> ICallbackRegistry.get_callbacks()
	{
		return m_callbacks.get_callbacks();
	}

	void ICallbackRegistry.register_callback(string name, CallbackRegistryDelegate callback)
	{
		m_callbacks.register_callback(name, callback);
	}

	bool ICallbackRegistry.call(string name, int index, UnityEngine.GameObject game_object)
	{
		return m_callbacks.call(name, index, game_object);
	}
}
