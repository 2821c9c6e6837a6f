using System;
using UnityEngine;

/// <summary>
/// An S-shaped curve (logistic function) from a minimum to a maximum: value(x) is near the minimum well
/// before the midpoint, halfway at the midpoint and near the maximum well after it; the steepness says
/// how quickly it rises (a negative one makes it fall). Used to map progress (e.g. collection tiers
/// completed) to a chance or a position.
/// </summary>
[Serializable]
public class Sigmoid
{
	/// <summary>
	/// The value far below the midpoint.
	/// </summary>
	[SerializeField] private float m_min;

	/// <summary>
	/// The value far above the midpoint.
	/// </summary>
	[SerializeField] private float m_max = 1f;

	/// <summary>
	/// The input at which the value is halfway between min and max.
	/// </summary>
	[SerializeField] private float m_midpoint;

	/// <summary>
	/// How quickly the value changes around the midpoint.
	/// </summary>
	[SerializeField] private float m_steepness = 1f;

	/// <summary>
	/// The standard curve from 0 to 1 around input 0.
	/// </summary>
	public Sigmoid() { }

	/// <summary>
	/// A curve from min to max, halfway at midpoint, with the given steepness.
	/// </summary>
	public Sigmoid(float min, float max, float midpoint, float steepness)
	{
		m_min = min;
		m_max = max;
		m_midpoint = midpoint;
		m_steepness = steepness;
	}

	/// <summary>
	/// The curve's value at x: min + (max - min) / (1 + e^(-steepness * (x - midpoint))).
	/// </summary>
	public float value(float x)
	{
		double exponent = -m_steepness * (x - m_midpoint);
		return m_min + (m_max - m_min) * (float)(1.0 / (1.0 + Math.Exp(exponent)));
	}
}
