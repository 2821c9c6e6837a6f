using UnityEngine;

/// <summary>
/// The bridge to the maker's Android utility plug-in (other apps, store pages). Off an Android device there are no
/// other apps: none is installed, and a store page opens as a URL.
/// </summary>
public static class GCUtilityToolsAndroid
{
	private const string GOOGLE_PLAY_URL_FORMAT = "market://details?id={0}";
	private const string AMAZON_URL_FORMAT = "amzn://apps/android?p={0}";

	/// <summary>
	/// Whether the app with the package name is installed: false off a device.
	/// </summary>
	public static bool is_application_installed(string package_name)
	{
		return false;
	}

	/// <summary>
	/// Starts the installed app with the package name: nothing is installed, so nothing starts.
	/// </summary>
	public static void launch_installed_application(string package_name)
	{
	}

	/// <summary>
	/// Opens the store page of the package in Google Play, or in the Amazon Appstore when amazon; a full URL
	/// (with "://") opens as it is.
	/// </summary>
	public static void open_market_url(string package_or_url, bool amazon)
	{
		if (string.IsNullOrEmpty(package_or_url))
		{
			return;
		}

		string url = package_or_url.Contains("://") ? package_or_url : string.Format(amazon ? AMAZON_URL_FORMAT : GOOGLE_PLAY_URL_FORMAT, package_or_url);
		Application.OpenURL(url);
	}
}
