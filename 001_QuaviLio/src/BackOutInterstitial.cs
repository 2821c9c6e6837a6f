using UnityEngine;

/// <summary>
/// An interstitial ad that shows when the player backs out of their slot machine spin back to the main menu
/// </summary>
public class BackOutInterstitial : Interstitial 
{
	public override void init () // set up by InterstitialInfo like the other placements
	{
		base.init ();
		
		// Starts disabled, so backing out shows nothing until something calls enable on this
		// interstitial.
		this.disable ();	
		Menus.on_before_screen_change_event += this.on_before_screen_change_listener;
	}

	private void on_before_screen_change_listener (ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
	{
		if (this.Enabled && this.can_show_interstitial ())
		{
			if (screen_before_change == ScreenType.Prize || screen_before_change == ScreenType.Puzzle)
			{
				if (screen_after_change == ScreenType.Main)
				{
					// Disabling before showing makes each enable yield at most one ad per
					// back-out.
					this.disable ();
					MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.show_interstitial (this);
				}
			}
		}
	}
}
