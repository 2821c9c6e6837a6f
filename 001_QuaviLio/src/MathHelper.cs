using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Number and vector helpers of the game: shared constant vectors, range and zero tests, wrapping,
/// angle differences and random jitter.
/// </summary>
public static class MathHelper
{
	/// <summary>
	/// The tolerance of is_zero when none is given.
	/// </summary>
	public const float DEFAULT_ZERO_TOLERANCE = 1e-5f;

	/// <summary>
	/// The identity rotation, kept to avoid building a new one at each use.
	/// </summary>
	public static readonly Quaternion QUATERNION_IDENTITY = new Quaternion(0f, 0f, 0f, 1f);

	/// <summary>
	/// (1, 1).
	/// </summary>
	public static readonly Vector2 VECTOR2_ONE = new Vector2(1f, 1f);

	/// <summary>
	/// (0, 0).
	/// </summary>
	public static readonly Vector2 VECTOR2_ZERO = new Vector2(0f, 0f);

	/// <summary>
	/// (0, -1, 0).
	/// </summary>
	public static readonly Vector3 VECTOR3_DOWN = new Vector3(0f, -1f, 0f);

	/// <summary>
	/// (1, 1, 1).
	/// </summary>
	public static readonly Vector3 VECTOR3_ONE = new Vector3(1f, 1f, 1f);

	/// <summary>
	/// (0, 1, 0).
	/// </summary>
	public static readonly Vector3 VECTOR3_UP = new Vector3(0f, 1f, 0f);

	/// <summary>
	/// (0, 0, 0).
	/// </summary>
	public static readonly Vector3 VECTOR3_ZERO = new Vector3(0f, 0f, 0f);

	/// <summary>
	/// True when value lies in the range from the lower bound (included) to the upper bound (excluded),
	/// as an index lies in [0, Length); the bounds may be given in either order.
	/// </summary>
	public static bool within(int value, int bound_a, int bound_b)
	{
		return value >= Math.Min(bound_a, bound_b) && value < Math.Max(bound_a, bound_b);
	}

	/// <summary>
	/// True when value lies in the range from the lower bound (included) to the upper bound (excluded);
	/// the bounds may be given in either order.
	/// </summary>
	public static bool within(float value, float bound_a, float bound_b)
	{
		return value >= Math.Min(bound_a, bound_b) && value < Math.Max(bound_a, bound_b);
	}

	/// <summary>
	/// True when value lies between the bounds, both included; the bounds may be given in either order.
	/// </summary>
	public static bool within_inclusive(this int value, int bound_a, int bound_b)
	{
		return value >= Math.Min(bound_a, bound_b) && value <= Math.Max(bound_a, bound_b);
	}

	/// <summary>
	/// True when value is no farther from zero than the tolerance.
	/// </summary>
	public static bool is_zero(float value, float tolerance = DEFAULT_ZERO_TOLERANCE)
	{
		return Math.Abs(value) <= tolerance;
	}

	/// <summary>
	/// Wraps value into [min, max): a value past one end comes back in from the other (max wraps to
	/// min). A range of no width gives min.
	/// </summary>
	public static float wrap(float value, float min, float max)
	{
		float width = max - min;
		if (width <= 0f)
		{
			return min;
		}

		float offset = (value - min) % width;
		if (offset < 0f)
		{
			offset += width;
		}

		return min + offset;
	}

	/// <summary>
	/// The signed turn, in degrees from -180 to 180, that takes angle from_angle to to_angle the short
	/// way round.
	/// </summary>
	public static float get_difference_between_angles(float from_angle, float to_angle)
	{
		float difference = (to_angle - from_angle) % 360f;
		if (difference > 180f)
		{
			difference -= 360f;
		}
		else if (difference < -180f)
		{
			difference += 360f;
		}

		return difference;
	}

	/// <summary>
	/// Moves the point by a random amount on each axis, up to the jitter's size on that axis either way.
	/// </summary>
	public static void jitter(ref Vector3 point, Vector3 jitter)
	{
		point.x += Random.Range(-jitter.x, jitter.x);
		point.y += Random.Range(-jitter.y, jitter.y);
		point.z += Random.Range(-jitter.z, jitter.z);
	}

	/// <summary>
	/// Makes each component of the vector non-negative.
	/// </summary>
	public static void abs(ref Vector3 vector)
	{
		vector.x = Math.Abs(vector.x);
		vector.y = Math.Abs(vector.y);
		vector.z = Math.Abs(vector.z);
	}
}
