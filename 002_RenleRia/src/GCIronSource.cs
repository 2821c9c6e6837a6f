using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The bridge to the ironSource plug-in (offer wall, rewarded videos, interstitials). The plug-in and its network
/// are not part of this build: nothing is ever loaded, so every request answers at once to the callback handler
/// object the way the plug-in reports "no fill" ("interstitial_failed_to_load_listener" /
/// "incentivized_failed_to_load_listener" and their "track_" twins, with "IronSource_alias"), and the offer wall
/// account holds no points.
/// Stand-in call, only for a test's own use: stand_in_complete_video reports a rewarded video shown to its end, as the
/// plug-in does once the network pays.
/// </summary>
public static class GCIronSource
{
	private const string IDENTITY = "IronSource";

	private static string s_callback_handler = string.Empty;

	/// <summary>
	/// Names the object that receives the plug-in's results.
	/// </summary>
	public static void set_callback_handler(string callback_handler)
	{
		s_callback_handler = callback_handler ?? string.Empty;
	}

	/// <summary>
	/// Turns the plug-in's logging on (nothing to log without it).
	/// </summary>
	public static void enable_logging()
	{
	}

	/// <summary>
	/// Starts the plug-in with the app key and the user id (no plug-in: nothing starts).
	/// </summary>
	public static void init(string app_key, string user_id)
	{
	}

	/// <summary>
	/// Sets the user id the network credits (no plug-in: kept nowhere).
	/// </summary>
	public static void set_user_id(string user_id)
	{
	}

	/// <summary>
	/// Starts the offer wall; client_side_rewarding means the game credits the points itself.
	/// </summary>
	public static void init_offerwall(bool client_side_rewarding)
	{
	}

	/// <summary>
	/// Starts rewarded videos; client_side_rewarding means the game grants the reward itself.
	/// </summary>
	public static void init_rewarded_video(bool client_side_rewarding)
	{
	}

	/// <summary>
	/// Starts interstitials.
	/// </summary>
	public static void init_interstitial()
	{
	}

	/// <summary>
	/// Asks the offer wall account for new points: there are none, so no credit is reported.
	/// </summary>
	public static void check_offerwall_account()
	{
	}

	/// <summary>
	/// Opens the offer wall: there is none to open, so the handler hears that the placement failed to load.
	/// </summary>
	public static void show_offerwall(string placement_alias)
	{
		report_failure("incentivized", placement_alias);
	}

	/// <summary>
	/// Asks for a rewarded video (cache_only: load it without showing): nothing loads, so the handler hears that
	/// the placement failed to load.
	/// </summary>
	public static void request_incentivized(string placement_alias, string placement_id, bool cache_only)
	{
		report_failure("incentivized", placement_alias);
	}

	/// <summary>
	/// Asks for an interstitial (cache_only: load it without showing): nothing loads, so the handler hears that the
	/// placement failed to load.
	/// </summary>
	public static void request_interstitial(string placement_alias, string placement_id, bool cache_only)
	{
		report_failure("interstitial", placement_alias);
	}

	/// <summary>
	/// False: no rewarded video is ever loaded.
	/// </summary>
	public static bool has_cached_incentivized()
	{
		return false;
	}

	/// <summary>
	/// False: no interstitial is ever loaded.
	/// </summary>
	public static bool has_cached_interstitial()
	{
		return false;
	}

	/// <summary>
	/// Stand-in call, only for a test's own use: the placement's rewarded video was shown and watched to its end. The
	/// handler hears that it is displayed, that its reward is granted (JSON: GC_PROVIDER_NAME, GC_PLACEMENT_ALIAS,
	/// REWARD_AMOUNT, ADDITIONAL_DATA) and that it is dismissed.
	/// </summary>
	public static void stand_in_complete_video(string placement_alias, int reward_amount)
	{
		GameObject handler = string.IsNullOrEmpty(s_callback_handler) ? null : GameObject.Find(s_callback_handler);
		if (handler == null)
		{
			return;
		}

		string payload = IDENTITY + "_" + placement_alias;
		Dictionary<string, string> reward = new Dictionary<string, string>
		{
			{ "GC_PROVIDER_NAME", IDENTITY },
			{ "GC_PLACEMENT_ALIAS", placement_alias },
			{ "REWARD_AMOUNT", reward_amount.ToString(CultureInfo.InvariantCulture) },
			{ "ADDITIONAL_DATA", string.Empty },
		};
		handler.SendMessage("incentivized_displayed_listener", payload, SendMessageOptions.DontRequireReceiver);
		handler.SendMessage("incentivized_reward_granted_listener", MiniJsonExtensions.to_json(reward), SendMessageOptions.DontRequireReceiver);
		handler.SendMessage("incentivized_dismissed_listener", payload, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Sends "kind_failed_to_load_listener" and "track_kind_failed_to_load_listener" with "IronSource_alias" to the
	/// callback handler object, when it exists.
	/// </summary>
	private static void report_failure(string kind, string placement_alias)
	{
		GameObject handler = string.IsNullOrEmpty(s_callback_handler) ? null : GameObject.Find(s_callback_handler);
		if (handler == null)
		{
			return;
		}

		string payload = IDENTITY + "_" + placement_alias;
		handler.SendMessage(kind + "_failed_to_load_listener", payload, SendMessageOptions.DontRequireReceiver);
		handler.SendMessage("track_" + kind + "_failed_to_load_listener", payload, SendMessageOptions.DontRequireReceiver);
	}
}
