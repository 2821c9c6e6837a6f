using UnityEngine;

/// <summary>
/// Moves a transform along one axis of its local position (relative to its parent).
/// </summary>
public static class TransformUtil
{
	/// <summary>
	/// Sets the local x position; y and z stay.
	/// </summary>
	public static void set_x_pos(Transform transform, float x)
	{
		Vector3 position = transform.localPosition;
		position.x = x;
		transform.localPosition = position;
	}

	/// <summary>
	/// Sets the local y position; x and z stay.
	/// </summary>
	public static void set_y_pos(Transform transform, float y)
	{
		Vector3 position = transform.localPosition;
		position.y = y;
		transform.localPosition = position;
	}

	/// <summary>
	/// Moves the local x position by the amount (each call adds to the last).
	/// </summary>
	public static void translate_x(Transform transform, float amount)
	{
		Vector3 position = transform.localPosition;
		position.x += amount;
		transform.localPosition = position;
	}
}
