/// <summary>
/// What kind of build this is, beyond the device: Pro (paid, no ads) or Free.
/// </summary>
public static class CoinDozerPlatforms
{
	/// <summary>
	/// True for the paid Pro builds (iPhone Pro, iPad Pro), from Config's distribution.
	/// </summary>
	public static bool IsPro
	{
		get { return Config.does_distribution_contain_bits(Config.DistributionType.Pro); }
	}
}
