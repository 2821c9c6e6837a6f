/// <summary>
/// Older names for boost types, still read by the debug menu.
/// </summary>
public static class BoostTypes
{
	/// <summary>
	/// The bonus challenge is the shake-points multiplier boost.
	/// </summary>
	public static BoostType BonusChallenge
	{
		get { return BoostType.TimedBoostMultiplierShakePoints; }
	}
}
