/*
 * Gathers performance figures into static fields, so every instance shares them. Each frame it
 * counts frames for a once-per-second FPS sample. When enabled, it also samples heap use every
 * m_memory_query_time seconds. Named timers store their start times in real time since startup.
 * get_metrics_data formats the latest values as text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using UnityEngine.Profiling;

///Class to report the game's performance metrics.
public class GCProfilerScript : MonoBehaviour
{
	[SerializeField] private bool m_memory_profiling_enabled;
	/// <summary>
	/// Seconds between heap samples.
	/// </summary>
	[SerializeField] private float m_memory_query_time = 10.00f;

	// Memory Query
	private static float s_current_memory_query_elapsed_time = 0.0f;
	private static double s_current_memory_usage = 0.0f;
	private static double s_previous_memory_usage = 0.0f;
	private static double s_highest_memory_usage = 0.0f;
	private static double s_change_in_memory = 0.0f;
	// FPS
	private static int s_fps = 0;
	private static int s_delta_fps = 0;
	/// <summary>
	/// Starts high so the first FPS sample always replaces it.
	/// </summary>
	private static int s_lowest_fps = 10000;
	private static int s_highest_fps = 0;
	private static int s_frame_count = 0;
	private static float s_frame_rate_timer = 0.0f;
	// Timers
	private static Dictionary<string, float> s_running_timers = new Dictionary<string, float>();

	// ===============================================================================================
	// MonoBehaviour interface...
	// ===============================================================================================
	void Start()
	{
		// Outside debug builds the object removes itself. Otherwise it survives scene loads so the
		// sums go on across scenes.
		if(!UnityEngine.Debug.isDebugBuild)
		{
			Destroy(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	[Conditional("DEBUG")]
	void Update()
	{
		update_memory_usage();
		update_fps();
	}

	private void update_memory_usage()
	{
		if(!m_memory_profiling_enabled)
		{
			return;
		}
		// Elapsed time is reset to zero after each sample, so any overshoot past the interval is
		// dropped.
		s_current_memory_query_elapsed_time +=  Time.deltaTime;
		if(s_current_memory_query_elapsed_time >= m_memory_query_time)
		{
			s_previous_memory_usage = s_current_memory_usage;
			// Bytes times 0.000001 gives decimal megabytes. For example, 52,000,000 bytes reads as
			// 52.
			s_current_memory_usage = Profiler.usedHeapSizeLong * 0.000001;
			s_change_in_memory = s_current_memory_usage - s_previous_memory_usage;
			// Compared as floats, so the highest value keeps only float precision.
			s_highest_memory_usage = Mathf.Max((float)s_current_memory_usage, (float)s_highest_memory_usage);
			s_current_memory_query_elapsed_time = 0.0f;
		}
	}

	private void update_fps()
	{
		s_frame_count++;
		s_frame_rate_timer += Time.deltaTime;

		// The sample covers whatever frames arrived by the first frame at or past one second. If
		// 58 frames fit in that time and the last sample was 60, s_fps becomes 58 and s_delta_fps
		// becomes 2.
		if(s_frame_rate_timer >= 1.0f)
		{
			s_delta_fps = Math.Abs(s_fps - s_frame_count);
			s_fps = s_frame_count;
			s_frame_count = 0;
			s_highest_fps = Mathf.Max(s_highest_fps, s_fps);
			s_lowest_fps = Mathf.Min(s_lowest_fps, s_fps);
			s_frame_rate_timer = 0.0f;
		}
	}

	[Conditional("DEBUG")]
	public static void start_timer(string timer_name, string log = null)
	{
		// A name already running keeps its first start time; a second start call does not restart
		// it.
		if(!s_running_timers.ContainsKey(timer_name))
			s_running_timers.Add(timer_name, Time.realtimeSinceStartup);
	}

	[Conditional("DEBUG")]
	public static void check_timer_current_time(string timer_name, string log = null)
	{
		if(s_running_timers.Count < 1)
			return;
		float current_time = 0.0f;
		if(s_running_timers.TryGetValue(timer_name, out current_time))
		{
			float completed_time = Time.realtimeSinceStartup - current_time;
		}
	}

	[Conditional("DEBUG")]
	public static void end_timer(string timer_name, string log = null)
	{
		if(s_running_timers.Count < 1)
			return;
		float current_time = 0.0f;
		if(s_running_timers.TryGetValue(timer_name, out current_time))
		{
			float completed_time = Time.realtimeSinceStartup - current_time;
			// Removing the entry lets the same name be started again.
			s_running_timers.Remove(timer_name);
		}
	}

	[Conditional("DEBUG")]
	public static void clear_timers(string timer_name = "", string log = null)
	{
		if(s_running_timers == null)
			return;

		// A null or empty name clears every timer; any other name removes just that one.
		if(string.IsNullOrEmpty(timer_name))
		{
			s_running_timers.Clear();
		}
		else if (s_running_timers.Remove(timer_name))
		{
		}
	}

	//================================================================================================
	// Public Functions...
	//================================================================================================
	public static StringBuilder get_metrics_data()
	{
		StringBuilder builder = new StringBuilder();

		builder.Append(
			"Current Memory Usage: " + s_current_memory_usage.ToString() + " MB.\n" +
			"Change in Memory:     " + s_change_in_memory.ToString() + " MB.\n" +
			"Highest Memory Usage: " + s_highest_memory_usage.ToString()+ "MB." + "\n");

		builder.Append(
			"Current FPS:          " + s_fps.ToString() + ".\n" +
			"Change in FPS:        " + s_delta_fps.ToString() + ".\n" +
			"Highest FPS:          " + s_highest_fps.ToString() + ".\n" +
			"Lowest FPS:           " + s_lowest_fps.ToString() + " .\n");

		// Connectivity is read from NetworkStateManager when this is called, not sampled with the
		// other figures.
		builder.Append("Network Connectivity: " + NetworkStateManager.isConnected.ToString() + ".\n");

		return builder;
	}
}
