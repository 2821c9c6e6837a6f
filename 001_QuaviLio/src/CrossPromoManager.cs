/*
 * Wraps the static CrossPromo API for a single placement, the toaster. init wires the level-change
 * and bonus-dismiss events so CrossPromo's progression level and impression count stay current.
 * After that, the getters read the ready state, package name and downloaded texture, and
 * open_current_toaster_url sends the player to the campaign target.
 */
using UnityEngine;
using System.Diagnostics;

public class CrossPromoManager : Singleton<CrossPromoManager>
{
	public const string TOASTER_BUTTON_IDENTIFIER = "CrossPromo";
	public const string TOASTER_PROMO_CAMPAIGN_PLACEMENT = "toaster";
	
	public void init()
	{
		// Call init once: each call subscribes both listeners again, so a dismissal would then add
		// one impression per subscription.
		StopwatchHelper.Start(string.Empty);

		// Setup Progression callback.
		Progression.on_level_change_event += on_level_change_listener;
		
		// Setup BonusItemSlideInButtonsManager callbacks.
		BonusItemSlideInButtonsManager.on_bonus_button_dismissed += on_bonus_button_dismissed_listener;
		
		CrossPromo.setup(new string[] { TOASTER_PROMO_CAMPAIGN_PLACEMENT });
		CrossPromo.progression_level = Progression.Instance.CurrentLevel;
		StopwatchHelper.Stop(string.Empty);
	}
	
	public bool is_promo_available()
	{
		return CrossPromo.IsCrossPromotionReady;
	}

	public string get_current_toaster_package_name()
	{
		return CrossPromo.PackageName;
	}

	public Texture get_current_toaster_texture()
	{
		Texture tex = null;
		// TryGetValue leaves tex null when no texture has been downloaded for the placement, so
		// callers must handle null.
		CrossPromo.DownloadedTextures.TryGetValue(TOASTER_PROMO_CAMPAIGN_PLACEMENT, out tex);
		return tex;
	}

	public void open_current_toaster_url()
	{
		CrossPromo.redirect_to_target_url(TOASTER_PROMO_CAMPAIGN_PLACEMENT);
	}

	public void increment_impression_count()
	{
		CrossPromo.increase_campaign_impression_count(1);
	}
	
	// Progression callbacks.
	private void on_level_change_listener(int current_level, int previous_level)
	{
		CrossPromo.progression_level = current_level;
	}
	
	// BonusItemSlideInButtonsManager callbacks.
	private void on_bonus_button_dismissed_listener(string identifier)
	{
		// If it was the cross promo that was dismissed, increase the impression count.
		if (identifier.Contains(TOASTER_BUTTON_IDENTIFIER))
		{
			// Contains matches any identifier that holds the button identifier as a substring, not
			// only an exact match.
			CrossPromo.increase_campaign_impression_count(1);
		}
	}
	
#region debug
	/// <summary>
	/// Calls to these methods are removed at compile time unless DEBUG or UNITY_EDITOR is defined.
	/// </summary>
	[Conditional("DEBUG"),Conditional("UNITY_EDITOR")]
	public void DEBUG_clear_cross_promo_files()
	{

	}

	[Conditional("DEBUG"),Conditional("UNITY_EDITOR")]
	public void DEBUG_reset_waterfall()
	{
		CrossPromo.reset_campaign_waterfall();
		
	}
#endregion
}
