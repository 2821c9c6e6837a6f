using UnityEngine;

/// <summary>
/// Asks about and opens other apps (the maker's cross-promoted games). Telling whether an app is installed and
/// launching it take the native plug-in, which this build carries none of; so no other app counts as installed, and
/// launching one opens its store page instead.
/// </summary>
public static class MarketUtilities
{
	/// <summary>
	/// True when the app with that package (Android) or URL scheme (iOS) is on the device; always false without the
	/// native plug-in, and for an empty name.
	/// </summary>
	public static bool is_application_installed(string package_name)
	{
		return false;
	}

	/// <summary>
	/// Launches the app if it is installed, else opens its store page (store_url) for the player to get it.
	/// </summary>
	public static void launch_application(string package_name, string store_url)
	{
		if (is_application_installed(package_name))
		{
			Debug.LogWarning("MarketUtilities: cannot launch " + package_name + " without the native plug-in");
			return;
		}
		if (!string.IsNullOrEmpty(store_url))
		{
			Application.OpenURL(store_url);
		}
	}
}
