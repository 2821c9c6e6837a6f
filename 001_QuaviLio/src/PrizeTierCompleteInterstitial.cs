/*
 * Arms an interstitial when a prize line's tier rises and shows it when the player leaves a prize
 * screen for the main screen. The placement starts disabled after init, and it is disabled again
 * just before showing, so each arming leads to at most one show. A tier that stays level or drops
 * leaves the placement as it was.
 */
using System;
using UnityEngine;

public class PrizeTierCompleteInterstitial : Interstitial
{
	public override void init()
	{
		base.init();

		this.disable();
		Collection.on_prize_bonus_level_changed_event += this.on_prize_bonus_level_changed_listener;
		Menus.on_before_screen_change_event += this.on_before_screen_change_listener;
	}

	void on_prize_bonus_level_changed_listener(String prize_line_name, int tier_before, int tier_now)
	{
		if (tier_before < tier_now)
		{
			this.enable();
		}
	}

	void on_before_screen_change_listener(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
	{
		if (this.Enabled && this.can_show_interstitial())
		{
			if (screen_before_change == ScreenType.Prize || screen_before_change == ScreenType.NewPrizeScreen)
			{
				if (screen_after_change == ScreenType.Main)
				{
					this.disable();
					MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.show_interstitial(this, true);
				}
			}
		}
	}
}
