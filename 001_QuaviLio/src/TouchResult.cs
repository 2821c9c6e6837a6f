using UnityEngine;

/// <summary>
/// One touch as the game sees it: where on the screen, in which phase, and what in the scene is under it.
/// </summary>
public class TouchResult
{
	/// <summary>
	/// Makes the result of one touch.
	/// </summary>
	public TouchResult(Vector2 screen_touch_position, TouchPhase phase, GameObject touched_object, Vector3 raycast_intersection_position)
	{
		ScreenTouchPosition = screen_touch_position;
		Phase = phase;
		TouchedObject = touched_object;
		RaycastIntersectionPosition = raycast_intersection_position;
	}

	/// <summary>
	/// The touch's position on the screen, in pixels.
	/// </summary>
	public Vector2 ScreenTouchPosition { get; private set; }

	/// <summary>
	/// Began, Moved, Stationary, Ended or Canceled.
	/// </summary>
	public TouchPhase Phase { get; private set; }

	/// <summary>
	/// The object whose collider the camera's ray through the touch hits first; null when it hits nothing.
	/// </summary>
	public GameObject TouchedObject { get; private set; }

	/// <summary>
	/// Where the ray hits that object, in world space (zero when it hits nothing).
	/// </summary>
	public Vector3 RaycastIntersectionPosition { get; private set; }
}
