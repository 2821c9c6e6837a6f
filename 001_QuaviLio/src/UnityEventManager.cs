using System;
using UnityEngine;

/// <summary>
/// Hands the engine's frame and pause messages to plain objects as events. Lives on a GameObject of its own, made
/// on first use and kept across scene loads.
/// </summary>
public class UnityEventManager : MonoBehaviour
{
	private const string HOST_NAME = "UnityEventManager";

	private static UnityEventManager s_instance = null;

	/// <summary>
	/// Raised every frame with the frame's (scaled) delta time.
	/// </summary>
	public event Action<float> on_unity_update_event;

	/// <summary>
	/// Raised when the application is paused or resumed; the argument is true on resume, false when it goes to the
	/// background (listeners resynchronise their clocks on true).
	/// </summary>
	public event Action<bool> on_unity_pause_event;

	/// <summary>
	/// The scene's manager; made, with its own GameObject kept across scene loads, if there is none (or it was
	/// destroyed).
	/// </summary>
	public static UnityEventManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject host = new GameObject(HOST_NAME);
				DontDestroyOnLoad(host);
				s_instance = host.AddComponent<UnityEventManager>();
			}
			return s_instance;
		}
	}

	/// <summary>
	/// Passes the frame on to the update listeners.
	/// </summary>
	private void Update()
	{
		if (on_unity_update_event != null)
		{
			on_unity_update_event(Time.deltaTime);
		}
	}

	/// <summary>
	/// Passes the engine's pause message on, as "resumed" (true) or "paused" (false).
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if (on_unity_pause_event != null)
		{
			on_unity_pause_event(!paused);
		}
	}
}
