/*
 * Measures frame rate in half-second windows of unscaled time. After each window it publishes the
 * current FPS and a High, Medium or Low level. About every 15 seconds it also publishes the
 * current, minimum, average and maximum window FPS, then resets those statistics. Tracking runs
 * only while IsTrackingFPS is set, and Start keeps the object active only in debug builds.
 */
using UnityEngine;

public class FpsTracker : MonoBehaviourSingleton<FpsTracker>
{
	public delegate void OnFpsSampleDelegate(int current_fps, int min_fps, int avg_fps, int max_fps);

	public enum FpsLevel
	{
		High = 0,
		Medium = 1,
		Low = 2
	}

	private const float FPS_UPDATE_INTERVAL = 0.5f;

	private float m_time_remaining = FPS_UPDATE_INTERVAL;

	private float m_time_accumulator;

	private int m_frames;

	private int m_fps_accumulator;

	private int m_num_fps_updates;

	/// <summary>
	/// Min and max start at the extremes so that the first window sets both.
	/// </summary>
	private int m_min_fps = int.MaxValue;

	private int m_max_fps = int.MinValue;

	private float m_sample_rate_accumulator;

	private float m_sample_rate_sec = 15f;

	private int m_current_fps;

	/// <summary>
	/// Below this many FPS the level is Low; below the warning threshold it is Medium, otherwise
	/// High. With the defaults, 8 FPS is Low, 20 is Medium and 56 is High.
	/// </summary>
	private int m_low_fps_alert_threshold = 10;

	private int m_low_fps_warning_threshold = 30;

	private FpsLevel m_fps_level;

	public bool IsTrackingFPS { get; set; }

	public int FPS
	{
		get
		{
			return m_current_fps;
		}
		set
		{
			m_current_fps = value;
			if (this.on_fps_update_event != null)
			{
				this.on_fps_update_event(m_current_fps);
			}
		}
	}

	public FpsLevel FPSLevel
	{
		get
		{
			return m_fps_level;
		}
		set
		{
			m_fps_level = value;
			if (this.on_fps_level_update_event != null)
			{
				this.on_fps_level_update_event(m_fps_level);
			}
		}
	}

	public int LowFPSAlertThreshold
	{
		get
		{
			return m_low_fps_alert_threshold;
		}
		set
		{
			m_low_fps_alert_threshold = value;
		}
	}

	public int LowFPSWarningThreshold
	{
		get
		{
			return m_low_fps_warning_threshold;
		}
		set
		{
			m_low_fps_warning_threshold = value;
		}
	}

	public event System.Action<int> on_fps_update_event;

	public event System.Action<FpsLevel> on_fps_level_update_event;

	public event OnFpsSampleDelegate on_fps_sample_event;

	private void Awake()
	{
		MonoBehaviourSingleton<FpsTracker>.Instance = this;
		m_time_remaining = FPS_UPDATE_INTERVAL;
	}

	private void Start()
	{
		base.gameObject.SetActive(Debug.isDebugBuild);
	}

	private void Update()
	{
		// Frames are skipped while time is paused (timeScale at or near zero), which also keeps
		// the next division defined.
		if (IsTrackingFPS && !(UnityEngine.Time.timeScale <= float.Epsilon))
		{
			// Dividing by timeScale undoes slow motion: a deltaTime of 0.01 at timeScale 0.5
			// counts as 0.02 real seconds.
			float real_delta_time = UnityEngine.Time.deltaTime / UnityEngine.Time.timeScale;
			m_time_remaining -= real_delta_time;
			m_time_accumulator += real_delta_time;
			m_sample_rate_accumulator += real_delta_time;
			m_frames++;
			if (m_time_remaining <= 0f)
			{
				m_num_fps_updates++;
				// The accumulated time is used instead of the fixed 0.5 because the last frame
				// overshoots the window: 28 frames over 0.52 s gives 54 FPS.
				FPS = Mathf.RoundToInt((float)m_frames / m_time_accumulator);
				m_fps_accumulator += FPS;
				m_max_fps = Mathf.Max(m_max_fps, FPS);
				m_min_fps = Mathf.Min(m_min_fps, FPS);
				if (FPS < LowFPSAlertThreshold)
				{
					FPSLevel = FpsLevel.Low;
				}
				else if (FPS < LowFPSWarningThreshold)
				{
					FPSLevel = FpsLevel.Medium;
				}
				else
				{
					FPSLevel = FpsLevel.High;
				}
				m_time_remaining = FPS_UPDATE_INTERVAL;
				m_time_accumulator = 0f;
				m_frames = 0;
				// This is checked only at window ends, so a sample can arrive up to one window
				// after 15 s. The average is the mean of the window values: windows of 60, 50 and
				// 40 give 50.
				if (m_sample_rate_accumulator >= m_sample_rate_sec)
				{
					m_sample_rate_accumulator = 0f;
					if (this.on_fps_sample_event != null)
					{
						float average_fps = (float)m_fps_accumulator / (float)m_num_fps_updates;
						this.on_fps_sample_event(FPS, m_min_fps, Mathf.RoundToInt(average_fps), m_max_fps);
					}
					// The statistics reset even when nothing is subscribed.
					m_fps_accumulator = 0;
					m_num_fps_updates = 0;
					m_min_fps = int.MaxValue;
					m_max_fps = int.MinValue;
				}
			}
		}
	}
}
