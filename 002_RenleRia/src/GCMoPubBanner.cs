using UnityEngine;

/// <summary>
/// The bridge to the MoPub banner plug-in. The plug-in and its network are not part of this build: a banner never
/// loads, so create_banner and refresh_banner answer at once with "failedToLoadBanner" ("MoPub:") to the callback
/// handler object, and show/hide/destroy have nothing to act on.
/// </summary>
public static class GCMoPubBanner
{
	private const string FAILED_TO_LOAD_MESSAGE = "failedToLoadBanner";
	private const string PAYLOAD = "MoPub:";

	private static string s_callback_handler = string.Empty;

	/// <summary>
	/// Names the object that receives the plug-in's results.
	/// </summary>
	public static void set_callback_handler(string callback_handler)
	{
		s_callback_handler = callback_handler ?? string.Empty;
	}

	/// <summary>
	/// Starts the plug-in with the banner ad unit; an empty id starts nothing.
	/// </summary>
	public static void init(string ad_unit_id)
	{
		if (!string.IsNullOrEmpty(ad_unit_id))
		{
			GCMoPub.IsInitialized = true;
		}
	}

	/// <summary>
	/// Asks for a banner at the position: none loads, so the handler hears the failure.
	/// </summary>
	public static void create_banner(int refresh_frequency_in_sec, AdSystemBannerPosition position)
	{
		report_failure();
	}

	/// <summary>
	/// Removes the banner (there is none).
	/// </summary>
	public static void destroy_banner()
	{
	}

	/// <summary>
	/// Shows the banner (there is none).
	/// </summary>
	public static void show_banner()
	{
	}

	/// <summary>
	/// Hides the banner (there is none).
	/// </summary>
	public static void hide_banner()
	{
	}

	/// <summary>
	/// Asks for the next banner: none loads, so the handler hears the failure.
	/// </summary>
	public static void refresh_banner()
	{
		report_failure();
	}

	private static void report_failure()
	{
		GameObject handler = string.IsNullOrEmpty(s_callback_handler) ? null : GameObject.Find(s_callback_handler);
		if (handler != null)
		{
			handler.SendMessage(FAILED_TO_LOAD_MESSAGE, PAYLOAD, SendMessageOptions.DontRequireReceiver);
		}
	}
}
