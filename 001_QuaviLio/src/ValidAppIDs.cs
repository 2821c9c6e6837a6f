/// <summary>
/// The names under which the build's service ids are kept (the entries of AppInfo's id list).
/// </summary>
public static class ValidAppIDs
{
	/// <summary>Chartboost app id.</summary>
	public const string ChartboostID = "ChartboostID";
	/// <summary>Chartboost app signature.</summary>
	public const string ChartboostSignature = "ChartboostSignature";
	/// <summary>AdMob mediation id.</summary>
	public const string AdMobMediationID = "AdMobMediationID";
	/// <summary>The maker's own cross-promotion app id (a number).</summary>
	public const string InternalCrossPromotionID = "InternalCrossPromotionID";
	/// <summary>MoPub banner ad unit id.</summary>
	public const string MoPubBannerID = "MoPubBannerID";
	/// <summary>IronSource app key.</summary>
	public const string IronSourceAppKey = "IronSourceAppKey";
}
