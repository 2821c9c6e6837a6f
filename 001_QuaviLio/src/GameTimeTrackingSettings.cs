using System.Collections.Generic;
using UnityEngine;

/**
* Loads a settings Scriptable object that a designer can use to populate a list of all the game tracking time tracking
* objects they want to instantiate.
*/
public class GameTimeTrackingSettings : ScriptableObject
{
	[SerializeField]
	// Private variables because we have a serailized property, TrackingDataObjects
	private List<GameTimeTrackingData> m_tracking_data_objects;
	
	/// <summary>
	/// This path is not used by the loader; Resources.Load uses the filename below.
	/// </summary>
	private const string GAME_TIME_TRACKING_SETTINGS_PATH = "Assets/Resources/GameTimeTrackingSettings.asset";
	private const string GAME_TIME_TRACKING_SETTINGS_FILENAME = "GameTimeTrackingSettings";
	
	// Singleton reference
	private static GameTimeTrackingSettings s_instance = null;
	public static GameTimeTrackingSettings Instance
	{
		get
		{
			if (s_instance == null)
			{
				// Returns null if no asset with this name sits in a Resources folder.
				// GameTimeTracking.load would then throw a NullReferenceException.
				s_instance = Resources.Load(GAME_TIME_TRACKING_SETTINGS_FILENAME) as GameTimeTrackingSettings;
			}
			
			return s_instance;
		}
	}
	
	// Accessors
	public List<GameTimeTrackingData> TrackingDataObjects { get { return m_tracking_data_objects; } }
}
