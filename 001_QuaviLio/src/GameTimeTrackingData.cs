/*
 * Base for one tracked metric: a subclass supplies BaseSaveKey, from which the start and stop save
 * keys are built, and keeps nullable start and stop times; on_tracking_stopped hands this instance
 * to the event so its owner can unhook and destroy it.
 */
using System;
using UnityEngine;

/**
* Base class for all game time tracking data objects.
*/
public abstract class GameTimeTrackingData : MonoBehaviour
{
	protected GameTimeTrackingData() { }

	// Classes
	protected const string START_KEY_SUFFIX = ".Start";
	protected const string STOP_KEY_SUFFIX = ".Stop";
	
	// Events
	public event Action<GameTimeTrackingData> on_tracking_stopped_event;

	// Variables
	protected abstract string BaseSaveKey { get; }
	/// <summary>
	/// E.g. "GameTime.FirstCoinDrop" gives "GameTime.FirstCoinDrop.Start".
	/// </summary>
	protected string StartSaveKey { get { return BaseSaveKey + START_KEY_SUFFIX; } }
	protected string StopSaveKey { get { return BaseSaveKey + STOP_KEY_SUFFIX; } }
	
	protected float? m_tracking_start_time;
	protected float? m_tracking_stop_time;

	// Code
	protected virtual void on_tracking_stopped()
	{
		if (on_tracking_stopped_event != null)
		{
			on_tracking_stopped_event(this);
		}
	}
}
