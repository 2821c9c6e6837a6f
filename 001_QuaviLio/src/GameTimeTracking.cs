using System.Collections.Generic;
using UnityEngine;

/**
* Instantiates the GameTimeTracking objects present in the game time tracking settings.
* 
* These objects work on the following principles:
* Each 'tracking' instance will have a start-point and a stop-point, where the start-point is the total time that has
* elapsed since the game was started. The stop-point is the total amount of time that has been elapsed in the game.
* Start-points should be set after a user's initial session and saved to disk accordingly.
*/
public class GameTimeTracking : MonoBehaviour
{
	// Classes
	private const string GAME_TIME_TRACKING_NAME = "GameTimeTracking";

	// Game Save Keys
	private const string TOTAL_TIME_IN_GAME_SAVE_KEY = "GameTime.Elapsed";

	// Singleton Instance
	private static GameTimeTracking s_instance = null;
	/// <summary>
	/// This is created on demand. It reuses an object named "GameTimeTracking" if one exists and
	/// keeps it across scene loads, so the total keeps counting after a scene change.
	/// </summary>
	private static GameTimeTracking Instance
	{
		get
		{
			// Find the instance if we don't have it
			if (s_instance == null)
			{
				// Attempt to find the game object
				GameObject game_object = GameObject.Find(GAME_TIME_TRACKING_NAME);

				if (game_object == null)
				{
					game_object = new GameObject(GAME_TIME_TRACKING_NAME);
				}

				// Get the component. If we don't have one, add it
				s_instance = game_object.GetComponent<GameTimeTracking>();
				if (s_instance == null)
				{
					s_instance = game_object.AddComponent<GameTimeTracking>();
				}
				
				// Set this as a 'persistent' game object
				GameObject.DontDestroyOnLoad(game_object);
			}

			return s_instance;
		}
	}

	// Flags
	static private bool s_is_running_time_loaded = false;
	static private bool s_initialized = false;

	// Variables
	private static float s_total_seconds_in_game = 0.0f;
	private List<GameTimeTrackingData> m_game_time_tracking_objects = new List<GameTimeTrackingData>();

	public static float TotalSecondsInGame
	{
		get
		{
			return s_total_seconds_in_game;
		}
		private set
		{
			s_total_seconds_in_game = value;
		}
	}

	// Code
	/**
	* Initializes the total time elapsed in the game and instantiates the game tracking objects.
	*/
	public static void init()
	{
		StopwatchHelper.Start("");
		
		// Touching Instance creates the object. Its Update only counts time once s_initialized is
		// set below, so loaded time is never overwritten by early ticks.
		Instance.load();
		
		// The total is written only when Main raises its save event; time since the last save is
		// lost on a crash.
		Main.on_before_save_event += on_before_save_listener;

		s_initialized = true;
		
		StopwatchHelper.Stop("");
	}

	// Mono Behaviour
	private void Update()
	{
		// Time from before init is never counted.
		if (!s_initialized)
		{
			return;
		}

		// Continuously add the delta time to the running save value
		TotalSecondsInGame += Time.deltaTime;
	}

	// Code
	private void load()
	{
		// Load the total time in the game recorded so far
		TotalSecondsInGame = SaveSystemHelper.get_float(TOTAL_TIME_IN_GAME_SAVE_KEY);
		// This flag is set here but is never read in the code shown.
		s_is_running_time_loaded = true;

		// Instantiate all the game time tracking objects specified in the GameTimeTrackingSettings singleton
		List<GameTimeTrackingData> tracking_data_objects = GameTimeTrackingSettings.Instance.TrackingDataObjects;
		if (tracking_data_objects != null)
		{
			// Each prefab is cloned under this object so the trackers live across scene loads. A
			// tracker destroys itself through the stopped event.
			foreach (GameTimeTrackingData tracking_data in tracking_data_objects)
			{
				// Instantiate the object then parent it to this game object
				GameTimeTrackingData tracking_data_obj = Instantiate(tracking_data);

				if (tracking_data_obj != null)
				{
					m_game_time_tracking_objects.Add(tracking_data_obj);
					tracking_data_obj.transform.parent = this.transform;
					// The subscription happens after Instantiate, but Start runs later, so a
					// tracker that stops straight away in Start is still destroyed.
					tracking_data_obj.on_tracking_stopped_event += destroy_tracked_object;
				}
			}
		}
	}

	// Code
	private static void save()
	{
		SaveSystemHelper.set_float(TOTAL_TIME_IN_GAME_SAVE_KEY, TotalSecondsInGame);
	}
	
	// Listeners
	private static void on_before_save_listener()
	{
		save();
	}

	// Callbacks
	private void destroy_tracked_object(GameTimeTrackingData object_to_destroy)
	{
		// The handler is removed before destruction so the list and the event keep no stale
		// reference.
		object_to_destroy.on_tracking_stopped_event -= destroy_tracked_object;
		m_game_time_tracking_objects.Remove(object_to_destroy);

		Destroy(object_to_destroy.gameObject);
	}
}
