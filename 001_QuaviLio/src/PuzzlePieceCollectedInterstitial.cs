/*
 * Arms an interstitial when a puzzle piece is collected, provided more than one piece is collected
 * or internal interstitials are on. It shows the ad on the change from the puzzle screen to the
 * main screen. The placement starts disabled, and it is disabled right before showing, so each
 * arming leads to at most one show.
 */
using UnityEngine;
using System;

public class PuzzlePieceCollectedInterstitial : Interstitial
{
	override public void init()
	{
		base.init();

		this.disable();
		PuzzleManager.on_puzzle_piece_collected_event += this.puzzle_piece_collected_listener;
		Menus.on_before_screen_change_event += this.on_before_screen_change_listener;
	}

	public void puzzle_piece_collected_listener(String board_id, String piece_id, int num_collected, bool is_ride_piece, String metrics_id)
	{
		if (MonoBehaviourSingleton<PuzzleManager>.Instance.CurrentNumPiecesCollected > 1 || AdSystemCoinDozer.InternalInterstitialsEnabled == true )
		{
			this.enable();
		}
	}

	void on_before_screen_change_listener(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
	{
		if (this.Enabled && this.can_show_interstitial())
		{
			if (screen_before_change == ScreenType.Puzzle && screen_after_change == ScreenType.Main)
			{
				this.disable();
				MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.show_interstitial(this, true);
			}
		}
	}
}
