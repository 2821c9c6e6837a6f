using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.IO;
using System.Linq;
using System.Text;

/// <summary>
///  Static class to allow the user to record a series of user input events on the device, save it,
///  and then replay the input as many times as they like.
/// </summary>
public static class InputLogger
{
	#region Internal Classes
	/// <summary>
	/// Hold the information for a simulated touch event, mostly for call to InputManager.ForceForward.
	/// </summary> 
	private class InputData
	{
		public float time;
		public Vector2 position = Utility.VECTOR2_ZERO;
		public string target = string.Empty;
		
		public override string ToString ()
		{
			return string.Format("Time={0}, Position={1}, Target={2}", time, position.ToString ("F6"), target);
		}
	}
	#endregion
	
	#region Serialized Variables
	/// <summary>
	/// For the very first step, we want a delay at the start of the replay, but that cannot be saved as
	/// press/release events (causes unneeded confirm dialogs to occur).  Therefore, when we record the first step,
	/// capture its real time under the assumption that the tutorial ends before X seconds.
	/// This allows the playback to work the way it was recorded originally.
	/// If we later find out the tutorial ends after X seconds (or variable), we can change the constant or remove
	/// this.
	/// </summary>
	private const float FIRST_STEP_START_TIME = 10.0f;
	
	/// <summary>
	/// Keys are the step time formatted as fixed-width text, so ordinal string order matches time
	/// order. Example: 12.5 becomes "0000000012.500000", which sorts before "0000000100.000000".
	/// </summary>
	private static SortedList<string, InputData> s_sorted_input_data = new SortedList<string, InputData>();
	
	// Only necessary because we need to reset the UI between runs.
	private static Menus s_menu_script = null;
	
	private static bool s_scene_ready_to_start = false;
	
	private static bool s_has_inited = false;
	
	// For the very first step, we want a delay at the start of the replay, but that cannot be saved as
	// press/release events (causes unneeded confirm dialogs to occur).  Therefore, when we record the first step,
	// capture its real time under the assumption that the tutorial ends before X seconds.
	// This allows the playback to work the way it was recorded originally.
	// If we later find out the tutorial ends after X seconds (or variable), we can change the constant or remove
	// this.
	private static float s_time_reduction = 0.0f;
	private static float s_send_input_timer = 0.0f;
	private static int s_data_index = 0;
	private static int s_times_repeated = 0;
	private static string s_input_loop_file_name = "inputData";
	private static bool s_automated_input_running = false;
	private static bool s_logging_input = false;
	#endregion
	
	#region Control Properties
	public static string InputLoopFileName
	{
		get { return s_input_loop_file_name; }
		set { s_input_loop_file_name = value; }
	}
	
	public static bool AutomatedInputRunning
	{
		get { return s_automated_input_running; }
		set { s_automated_input_running = value; }
	}
	
	public static bool IsLoggingInput { get { return s_logging_input; } }
	#endregion
	
	#region Data Storing Methods
	/// <summary>
	/// Save all the input data that we recorded to a file that can serve as a replay of what the user just did. 
	/// </summary> 
	public static void save_input_data (string file_name)
	{
		// No point in saving empty data.
		if (s_sorted_input_data.Count <= 0)
		{
			return;
		}
		
		InputLoopFileName = file_name;
		// Saving adds the "InputLoop_" prefix and ".txt", but load_input_data adds neither, so the
		// caller must pass the full file name when loading.
		file_name = Application.persistentDataPath + "/InputLoop_" + file_name + ".txt";
		if (File.Exists (file_name))
		{
			File.Delete (file_name);
		}
		
		SortedDictionary<string, object> items = new SortedDictionary<string, object>();
		foreach (KeyValuePair<string, InputData> kvp in s_sorted_input_data)
		{
			try
			{
				// Each step is saved as three flat keys, "<time>:x", "<time>:y" and
				// "<time>:target". load_input_data splits them on the colon to rebuild the step.
				items.Add (kvp.Key + ":x", kvp.Value.position.x);
				items.Add (kvp.Key + ":y", kvp.Value.position.y);
				items.Add (kvp.Key + ":target", kvp.Value.target);
			}
			catch (System.Exception)  {}
		}
		
		// The dictionary is sorted, so the keys are written in time order.
		string json = MiniJsonExtensions.to_json ((IDictionary)items);
		try
		{
		File.WriteAllText (file_name, json);
		}
		catch (System.Exception) { }
	}
	#endregion
	
	#region Setup Methods
	/// <summary>
	/// Most of our gameobjects are set to inactive when not in use, so we can't use Start(),
	/// This indicates that it should be ok to start recording and playing back input.
	/// </summary> 
	public static void init (Menus menu_script)
	{
		s_has_inited = true;
		s_menu_script = menu_script;
		// The tutorial is switched off when automated input is running.
		MonoBehaviourSingleton<TutorialPopup>.Instance.IsTutorialActive = ! AutomatedInputRunning;
		// The listener is added on every call, so calling init again adds another subscription.
		WelcomeScreenContinueButton.on_loading_countdown_finished_event += loading_countdown_finished_listener;
	}
	
	public static void loading_countdown_finished_listener ()
	{
		s_scene_ready_to_start = true;
	}
	#endregion
	
	#region Automation Methods
	/// <summary>
	/// Loasd the input data from the file, returning true if we have any
	/// input data to start automation with.
	/// </summary> 
	public static bool load_input_data (string file_name)
	{
		s_sorted_input_data.Clear();
		// The name is used as given, apart from the data path in front.
		file_name = Application.persistentDataPath + "/" + file_name;

		// Read the file
        string json = null;
        try
        {
            json = File.ReadAllText(file_name);
        }
        catch (System.Exception) { return false; }
		
		// Parse it
		Hashtable @object = MiniJsonExtensions.hash_table_from_json(json);
		if (@object == null)
		{
			return false;
		}
		
		// Construct the list.
		foreach (DictionaryEntry entry in @object)
		{
			// Keys that do not split into exactly a time and one field are skipped.
			string[] keys = entry.Key.ToString ().Split(new char[] { ':' });
			if (keys.Length != 2)
			{
				continue;
			}
			
			string key = keys[0];
			string key_modifier = keys[1];
			
			// Insert the sorted dictionary entry with its time stamp if it does
			// not exist.
			if (! s_sorted_input_data.ContainsKey(key))
			{
				float time = 0.0f;
				// A key whose time part does not parse creates no step. Its field values are
				// dropped too.
				if (! float.TryParse (key, out time))
				{
					continue;
				}
				
				InputData id = new InputData();
				id.time = time;
				s_sorted_input_data[key] = id;
			}
			
			// Store the position and target as applicable.
			if (key_modifier == "x")
			{
				float value = 0.0f;
				if (! float.TryParse (entry.Value.ToString(), out value))
				{
					continue;
				}

				s_sorted_input_data[key].position.x = value;
			}
			else if (key_modifier == "y")
			{
				float value = 0.0f;
				if (! float.TryParse (entry.Value.ToString (), out value))
				{
					continue;
				}
				s_sorted_input_data[key].position.y = value;
			}
			else if (key_modifier == "target")
			{
				s_sorted_input_data[key].target = entry.Value.ToString ();
			}
		}
		// Returns false for a missing file, unparseable JSON, or no valid keys, and the earlier
		// data is cleared in each of these cases.
		return s_sorted_input_data.Count > 0;
	}
	
	/// <summary>
	/// Input will only be recorded if we are not in the middle of replaying input.
	/// </summary>
	public static void begin_logging ()
	{
		// Recording is refused during replay, so replayed taps never feed back into the recording.
		if (AutomatedInputRunning)
		{
			return;
		}
		
		s_sorted_input_data.Clear();
		
		InputManager.OnTouchResultEvent += input_received_listener;
		s_logging_input = true;
	}
	
	/// <summary>
	/// After recording, save the data for future use.
	/// </summary>
	public static void end_logging ()
	{
		if (AutomatedInputRunning)
		{
			return;
		}
		
		s_logging_input = false;
		save_input_data (InputLoopFileName);
		InputManager.OnTouchResultEvent -= input_received_listener;
	}
	
	public static void input_received_listener (List<TouchResult> touch_results)
	{
		// Metrics won't start until input is empty for x seconds.
		// Therefore, don't record the begin-phase, as it causes re-trigger on auto-replay
		if (IsLoggingInput &&  touch_results[0].Phase == TouchPhase.Ended)
		{
			string target = string.Empty;
			if (touch_results[0].TouchedObject != null)
			{
				target = touch_results[0].TouchedObject.ToString ();
			}
			add_input_step (touch_results[0].ScreenTouchPosition, target);
		}
	}
	
	/// <summary>
	/// Use this method to track any input actions generated by code that you want replayed in the automation
	/// run.  For example, hardware escape or a notification accept.
	/// </summary> 
	[Conditional ("DEBUG")]
	public static void track_input_action (string action)
	{
		if (IsLoggingInput)
		{
			add_input_step (Utility.VECTOR2_ZERO, action);
		}
	}

	/// <summary>
	/// If current phase is "end", try to record where the user's input occurred, and when.
	/// </summary> 
	private static void add_input_step (Vector2 position, string target)
	{
		InputData data = new InputData();
		
		// Hack for very first step, read comment at constant declaration.
		if (s_sorted_input_data.Count < 1)
		{
			// Shifts every later step so its time is measured from the first step placed at 10
			// seconds. Example: a first tap at 25s gives a reduction of 15, and a tap at 31s is
			// stored as 16.
			s_time_reduction = Time.realtimeSinceStartup - FIRST_STEP_START_TIME;
			// The first step is always stored at 10 seconds, whatever the real time was.
			data.time = FIRST_STEP_START_TIME;
		}
		else
		{
			data.time = Time.realtimeSinceStartup - s_time_reduction;
		}
		data.position = position;
		data.target = target;
		
		// The sorted key is a string, so pad it out with zeroes to 10 whole digits,
		// keeping everything as 6 decimal places.
		s_sorted_input_data.Add (data.time.ToString ("0000000000.000000"), data);
	}
	
	/// <summary>
	/// Update is called with the game state is ingame.
	/// </summary>
	public static void update (float deltaTime, bool save_screenshots)
	{
		// Nothing replays until init has run and the loading countdown has finished.
		if (! s_has_inited || ! s_scene_ready_to_start)
		{
			return;
		}
		
		// Exit out if we don't have any input data, or, if we've completed the desired number of repeats.
		if (s_times_repeated >= AutomationSetup.TimesToRepeat ||
			s_data_index >= s_sorted_input_data.Count)
		{
			if (AutomationSetup.ExitWhenFinished)
			{
           		Application.Quit();
			}
			
			return;
		}
		
		// Increment the timer, if it there were any recorded input steps we haven't replayed yet, simulate input.
		s_send_input_timer += deltaTime;
		// Step times are measured from the start of a run, because the timer is reset to zero
		// whenever a run completes.
		if (s_send_input_timer >= (s_sorted_input_data.Values[s_data_index].time))
		{
			InputData data = s_sorted_input_data.Values[s_data_index];
			
			// Do this just before sending the data to see how expensive the last step was.
			log_metric_data_to_file (AutomationSetup.MetricsFileName);
			
			// Use the static methods instead of the forward_input methods, there are static GameObjects etc that
			// may or may not be active in the hierarchy.
			if (data.target == "Escape")
			{
				GCAutomationUtilitiesAndroid.press_hardware_back();
			}
			else if (data.target == "Menu")
			{
				GCAutomationUtilitiesAndroid.press_hardware_menu();
			}
			else
			{
				InputManager.simulate_touch (data.position, TouchPhase.Began);
				InputManager.simulate_touch (data.position, TouchPhase.Ended);
			}
			
			// Setup for next step, if we can find one.
			s_data_index++;
			if (save_screenshots)
			{
				Application.CaptureScreenshot (
					"Screenshot_" + Time.time.ToString() + "_" + (s_data_index + 1) + ".png");
			}
			
			// After the last step, the index and timer go back to zero so the next repeat replays
			// from the first step.
			if (s_data_index >= s_sorted_input_data.Count)
			{
				// Completed a run.
				s_times_repeated++;
				s_data_index = 0;
				s_send_input_timer = 0.0f;
				
				// Reset the UI
				if (AutomationSetup.ShouldResetUIBetweenLoops &&
					s_menu_script != null)
				{
					s_menu_script.close_all_and_return_to_main_screen ();
				}
			}
		}
	}

	// Output the metrics data to a file so we can view it after the session completed.
	private static void log_metric_data_to_file (string file_name)
	{
		// The file is opened for appending, so metrics from earlier sessions stay in it.
		StreamWriter sw = File.AppendText (file_name);
		
		if (sw == null)
		{
			return;
		}
		
		StringBuilder output = new StringBuilder();
		output.Append ("========================================\n");
		// Give a bit of orientation
		output.Append ("Repeat number " + s_times_repeated + "/" +
			AutomationSetup.TimesToRepeat + ". Step " + (s_data_index + 1) + ".\n");
		output.Append ("Touch event position " + s_sorted_input_data.Values[s_data_index].position + ".\n");
		output.Append ("Touched Object " + s_sorted_input_data.Values[s_data_index].target + ".\n");
		output.Append(GCProfilerScript.get_metrics_data());

		sw.WriteLine (output);
		sw.Close();
	}
	#endregion
}
