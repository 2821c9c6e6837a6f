using System;
using UnityEngine;

/**
* Class that tracks the #3 question metric: how long do players play before they drop their first coin?
* 
* When a player's first coin is dropped, we will send the total time the player has been in the game. Since save data
* is not wiped when reinstalling, we will accumulate a "total time in game value" that will be continuously saved to
* disk, and be restored when we open the game.
* 
* This value will only be tracked while a player is a new player. Once the player has dropped a coin, this value will
* be saved and no longer incremented.
*/
public class FirstCoinDropTracking : GameTimeTrackingData
{
	// Events
	public static event Action<float> on_first_coin_dropped_event;
	
	// Variables
	protected override string BaseSaveKey { get { return "GameTime.FirstCoinDrop"; } }

	// Mono Behaviour
	private void Start()
	{
		// Every launch as a new player rewrites the start key, so the stored start time is the
		// latest such launch, not the very first one.
		if (StateScript.IsNewPlayer)
		{
			// Save a start time since this is a new player
			SaveSystemHelper.set_float(StartSaveKey, GameTimeTracking.TotalSecondsInGame);
		}

		// Load the tracking data. If our tracking data is valid and we have already been tracking, check if we should
		// stop tracking.
		load();
		// Tracking needs a saved start time and no saved stop time. A player who was never new has
		// no start key and stops at once.
		if (m_tracking_stop_time == null && m_tracking_start_time != null)
		{
			// Register for coin drops
			CoinDropSystem.coin_drop_event += on_coin_drop_listener;
		}
		else
		{
			// No need to continue to track since we already have a valid stop time
			on_tracking_stopped();
		}
	}

	// Code
	private void load()
	{
		// Load the start time
		if (SaveSystemHelper.has_key(StartSaveKey))
		{
			m_tracking_start_time = SaveSystemHelper.get_float(StartSaveKey);
		}

		// Load the stop time
		if (SaveSystemHelper.has_key(StopSaveKey))
		{
			m_tracking_stop_time = SaveSystemHelper.get_float(StopSaveKey);
		}
	}

	// Listeners
	private void on_coin_drop_listener(Coin coin)
	{
		// Get the current elapsed time and save it for metric purposes
		m_tracking_stop_time = GameTimeTracking.TotalSecondsInGame;
		// Saving the stop time first means the next Start sees it and never subscribes again, even
		// if a listener below throws.
		SaveSystemHelper.set_float(StopSaveKey, m_tracking_stop_time.Value);

		// Broadcast that the tracking data has stopped
		if (on_first_coin_dropped_event != null)
		{
			on_first_coin_dropped_event(m_tracking_stop_time.Value);
		}

		// No need to continue listening for this coin drop since the first one has occured
		CoinDropSystem.coin_drop_event -= on_coin_drop_listener;
		// Raises the stopped event; GameTimeTracking responds by destroying this object.
		on_tracking_stopped();
	}
}
