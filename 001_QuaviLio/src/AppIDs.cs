/// <summary>
/// The ids of the outside services (ad networks, cross promotion) for this build, read from AppInfo's id list by the
/// names of ValidAppIDs. An id the build does not have is empty.
/// </summary>
public static class AppIDs
{
	/// <summary>Chartboost app id.</summary>
	public static string ChartboostID { get { return get_string_id(ValidAppIDs.ChartboostID); } }

	/// <summary>Chartboost app signature.</summary>
	public static string ChartboostSignature { get { return get_string_id(ValidAppIDs.ChartboostSignature); } }

	/// <summary>AdMob mediation id.</summary>
	public static string AdMobMediationID { get { return get_string_id(ValidAppIDs.AdMobMediationID); } }

	/// <summary>The maker's own cross-promotion app id (a number as text).</summary>
	public static string InternalCrossPromotionID { get { return get_string_id(ValidAppIDs.InternalCrossPromotionID); } }

	/// <summary>MoPub banner ad unit id.</summary>
	public static string MoPubBannerID { get { return get_string_id(ValidAppIDs.MoPubBannerID); } }

	/// <summary>
	/// The single-string id of that name; empty when the build has none, or the entry holds a list.
	/// </summary>
	public static string get_string_id(string name)
	{
		AppInfo app_info = AppInfo.Instance;
		AppID id = app_info == null ? null : app_info.find_app_id(name);
		string value = id == null ? null : id.StringID;
		return value ?? string.Empty;
	}

	/// <summary>
	/// True when the build has a non-empty single-string id of that name.
	/// </summary>
	public static bool has_string_id(string name)
	{
		return !string.IsNullOrEmpty(get_string_id(name));
	}
}
