using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The maker's cross-promotion of its other apps: campaigns for the placements named in setup come from the
/// maker's promotion server, which is not part of this build, so no campaign is ever ready, no texture is
/// downloaded and a redirect goes nowhere. The impressions the game reports are counted all the same.
/// </summary>
public static class CrossPromo
{
	private const string IMPRESSION_COUNT_SAVE_KEY = "CrossPromo.ImpressionCount";

	private static readonly Dictionary<string, Texture> s_downloaded_textures = new Dictionary<string, Texture>();
	private static readonly List<string> s_placements = new List<string>();

	/// <summary>
	/// The player's level, which campaigns may target.
	/// </summary>
	public static int progression_level = 0;

	/// <summary>
	/// True when a campaign is downloaded and can show: never without the promotion server.
	/// </summary>
	public static bool IsCrossPromotionReady
	{
		get { return false; }
	}

	/// <summary>
	/// The package of the app the current campaign promotes; empty without a campaign.
	/// </summary>
	public static string PackageName
	{
		get { return string.Empty; }
	}

	/// <summary>
	/// The downloaded campaign textures by placement; empty without the promotion server.
	/// </summary>
	public static Dictionary<string, Texture> DownloadedTextures
	{
		get { return s_downloaded_textures; }
	}

	/// <summary>
	/// Names the placements whose campaigns are wanted (no server asked here).
	/// </summary>
	public static void setup(string[] placements)
	{
		s_placements.Clear();
		if (placements != null)
		{
			s_placements.AddRange(placements);
		}
	}

	/// <summary>
	/// Opens the target of the placement's campaign: there is none, so nothing opens.
	/// </summary>
	public static void redirect_to_target_url(string placement)
	{
	}

	/// <summary>
	/// Counts impressions of the current campaign (kept in the save); counts that are not positive are ignored.
	/// </summary>
	public static void increase_campaign_impression_count(int count)
	{
		if (count <= 0)
		{
			return;
		}

		SaveSystem.set_int(IMPRESSION_COUNT_SAVE_KEY, SaveSystem.get_int(IMPRESSION_COUNT_SAVE_KEY, 0) + count);
	}

	/// <summary>
	/// Starts the campaign waterfall over: forgets the impression count.
	/// </summary>
	public static void reset_campaign_waterfall()
	{
		SaveSystem.set_int(IMPRESSION_COUNT_SAVE_KEY, 0);
	}
}
