using UnityEngine;

/// <summary>
/// Timed boost that multiplies one rate (shake points, key spawn rate, rare key weight) by Factor
/// while it runs. Which rate is told by the boost type.
/// </summary>
public class TimedBoostMultiplier : TimedBoostBase
{
	[SerializeField] protected float m_factor = 2f;

	/// <summary>
	/// The configured multiplier.
	/// </summary>
	public float Factor
	{
		get { return m_factor; }
	}

	/// <summary>
	/// The multiplier in effect: Factor times the trigger's multiplier while active, else 1.
	/// </summary>
	public float ActiveFactor
	{
		get { return IsActive ? m_factor * m_current_factor_multiplier : 1f; }
	}
}
