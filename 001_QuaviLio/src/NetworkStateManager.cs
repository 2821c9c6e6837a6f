using System;
using UnityEngine;

/// <summary>
/// Whether the device can reach the internet, and an event when that changes. The state is the engine's
/// reachability; while anyone listens it is checked every frame.
/// </summary>
public static class NetworkStateManager
{
	private static bool s_last_connected = false;
	private static UnityEventManager s_polling_host = null;
	private static Action<bool> s_on_connected = null;

	/// <summary>
	/// True when the internet is reachable (by Wi-Fi / LAN or carrier data).
	/// </summary>
	public static bool isConnected
	{
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}

	/// <summary>
	/// Raised with the new state when the device gets or loses its connection (checked once a frame).
	/// </summary>
	public static event Action<bool> OnConnectedEvent
	{
		add
		{
			s_on_connected += value;
			ensure_polling();
		}
		remove
		{
			s_on_connected -= value;
		}
	}

	/// <summary>
	/// Hooks the per-frame check onto the scene's UnityEventManager (again, if that one was destroyed with a scene
	/// or an engine reset), taking the present state as the known one.
	/// </summary>
	private static void ensure_polling()
	{
		if (s_polling_host != null)
		{
			return;
		}
		s_last_connected = isConnected;
		s_polling_host = UnityEventManager.Instance;
		s_polling_host.on_unity_update_event += on_unity_update_listener;
	}

	private static void on_unity_update_listener(float delta_time)
	{
		bool connected = isConnected;
		if (connected == s_last_connected)
		{
			return;
		}
		s_last_connected = connected;
		if (s_on_connected != null)
		{
			s_on_connected(connected);
		}
	}
}
