using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the screen's touches into TouchResults (what lies under each touch: the UI object that NGUI's UICamera finds
/// there, else what a ray from the main camera hits) and hands
/// them out: first to the input layers over the game, top down, then, unless a layer kept them, to the listeners of
/// OnTouchResultEvent. The touches are read once a frame while anyone listens; automation and replays feed touches of
/// their own with simulate_touch.
/// </summary>
public static class InputManager
{
	/// <summary>
	/// How far the ray through a touch looks for an object.
	/// </summary>
	private const float RAYCAST_DISTANCE = 1000f;

	private static UnityEventManager s_polling_host = null;
	private static Action<List<TouchResult>> s_on_touch_result = null;

	/// <summary>
	/// The layers over the game (banners, dialogs) that see touches first and may keep them.
	/// </summary>
	public static InputLayers input_layer = new InputLayers();

	/// <summary>
	/// Raised with the touches of a frame (or one simulated touch) that no input layer kept; never with an empty list.
	/// </summary>
	public static event Action<List<TouchResult>> OnTouchResultEvent
	{
		add
		{
			s_on_touch_result += value;
			ensure_polling();
		}
		remove
		{
			s_on_touch_result -= value;
		}
	}

	/// <summary>
	/// Handles a touch at that screen position and phase as if the player had made it, at once.
	/// </summary>
	public static void simulate_touch(Vector2 screen_position, TouchPhase phase)
	{
		List<TouchResult> touches = new List<TouchResult>();
		touches.Add(make_touch_result(screen_position, phase));
		dispatch(touches);
	}

	/// <summary>
	/// Hooks the per-frame read of the touches onto the scene's UnityEventManager (again, if that one was destroyed).
	/// </summary>
	private static void ensure_polling()
	{
		if (s_polling_host != null)
		{
			return;
		}
		s_polling_host = UnityEventManager.Instance;
		s_polling_host.on_unity_update_event += on_unity_update_listener;
	}

	private static void on_unity_update_listener(float delta_time)
	{
		int count = Input.touchCount;
		if (count == 0)
		{
			return;
		}
		List<TouchResult> touches = new List<TouchResult>(count);
		for (int i = 0; i < count; i++)
		{
			Touch touch = Input.GetTouch(i);
			touches.Add(make_touch_result(touch.position, touch.phase));
		}
		dispatch(touches);
	}

	/// <summary>
	/// What lies under the screen position: the UI object that takes the touch, else the first collider the main
	/// camera's ray through it hits.
	/// </summary>
	private static TouchResult make_touch_result(Vector2 screen_position, TouchPhase phase)
	{
		GameObject touched_object = null;
		Vector3 intersection = Vector3.zero;
		Camera camera = Camera.main;
		if (UICamera.Raycast(screen_position))
		{
			touched_object = UICamera.hoveredObject;
			intersection = UICamera.lastHit.point;
		}
		else if (camera != null)
		{
			RaycastHit hit;
			Ray ray = camera.ScreenPointToRay(new Vector3(screen_position.x, screen_position.y, 0f));
			if (Physics.Raycast(ray, out hit, RAYCAST_DISTANCE) && hit.collider != null)
			{
				touched_object = hit.collider.gameObject;
				intersection = hit.point;
			}
		}
		return new TouchResult(screen_position, phase, touched_object, intersection);
	}

	private static void dispatch(List<TouchResult> touches)
	{
		if (input_layer != null && !input_layer.should_continue_processing(touches))
		{
			return;
		}
		if (s_on_touch_result != null)
		{
			s_on_touch_result(touches);
		}
	}
}
