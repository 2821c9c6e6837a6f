using System;
using UnityEngine;

/**
* Used for metric tracking for the #3 question: how long does it take for a player to run out of coins from the first
* time they drop?
* 
* Will track the total time in the game, which will be syncd across installs since it is continuously saved to disk.
*/
public class FirstTimeOutOfCoinsTracking : GameTimeTrackingData
{
	/// <summary>
	/// This must match FirstCoinDropTracking's BaseSaveKey plus ".Stop", or the coin drop time
	/// reads as a missing key.
	/// </summary>
	[SerializeField]
	private string m_first_coin_drop_save_key = "GameTime.FirstCoinDrop.Stop";

	// Events
	public static event Action<float, float> on_first_out_of_coins_event;
	
	// Variables
	protected override string BaseSaveKey { get { return "GameTime.FirstOutOfCoins"; } }

	// Mono Behaviour
	private void Start()
	{
		// The start time is rewritten on every launch while the player is still new, so it marks
		// the latest new-player launch.
		if (StateScript.IsNewPlayer)
		{
			// Save a start time since this is a new player
			SaveSystemHelper.set_float(StartSaveKey, GameTimeTracking.TotalSecondsInGame);
		}

		// Load the tracking data. If our tracking data is valid and we have already been tracking, check if we should
		// stop tracking.
		load();
		// Listens only when a start key exists and no stop key has been saved yet.
		if (m_tracking_stop_time == null && m_tracking_start_time != null)
		{
			// Register for coin drops
			CoinDropSystem.on_out_of_coins_event += on_out_of_coins_listener;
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
	private void on_out_of_coins_listener()
	{
		// Load the first coin drop time value
		float first_coin_drop_time = SaveSystemHelper.get_float(m_first_coin_drop_save_key);

		// Get the current elapsed time and save it for metrics purposes
		m_tracking_stop_time = GameTimeTracking.TotalSecondsInGame;
		// Elapsed time is counted from the first coin drop, not from the start key, so the start
		// time plays no part here. With the drop at 120 s and running out at 300 s, this gives 180
		// s.
		float elapsed_time_since_coin_drop = m_tracking_stop_time.Value - first_coin_drop_time;
		SaveSystemHelper.set_float(StopSaveKey, m_tracking_stop_time.Value);

		// Broadcast that the tracking data has stopped
		if (on_first_out_of_coins_event != null)
		{
			// The first argument is the total game time at the stop; the second is the time since
			// the first coin drop.
			on_first_out_of_coins_event(m_tracking_stop_time.Value, elapsed_time_since_coin_drop);
		}

		// No need to continue listening for this coin drop since the first one has occured
		CoinDropSystem.on_out_of_coins_event -= on_out_of_coins_listener;
		on_tracking_stopped();
	}
}
