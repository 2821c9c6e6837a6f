using System;
using UnityEngine;

/// <seealso cref="LogoffTimeTracking"/>
public class TimeBasedSessionTracking : Singleton<TimeBasedSessionTracking>
{
	/// <summary>This value is consistent across releases. <para/>
	/// You cannot change these values between releases. <para/>
	/// Do not refactor this.</summary>
	private const string TIME_BASED_SESSION_COUNT_SAVE_KEY = "TimeBasedSessionTracking.SessionCount";

	private bool m_is_initialized = false;
	private int m_session_count = 0;

	private static readonly TimeSpan TIME_BEFORE_NEW_SESSION_START_THRESHOLD = TimeSpan.FromMinutes(60);

	/// <summary>This can be used to trigger logic when a new session is started.</summary>
	public event Action<int> on_new_session_event;

	/// <summary>
	/// Reading the count lazily runs init, so callers get the loaded and threshold-checked value
	/// even if init was never called explicitly.
	/// </summary>
	public int SessionCount
	{
		get
		{
			if (!m_is_initialized)
			{ init(); }

			return m_session_count;
		}
		private set { m_session_count = value; }
	}

	/// <summary>
	/// A count of zero means no absence longer than the threshold has yet been seen.
	/// </summary>
	public bool IsFirstSession { get { return SessionCount <= 0; } }

	/// <summary>
	/// Init runs once, in order: the count is loaded first so the logoff check increments the saved
	/// value and doesn't get overwritten by it.
	/// </summary>
	public void init()
	{
		if (m_is_initialized)
		{ return; }  // Do not init multiple times.
		m_is_initialized = true;

		load();
		check_time_since_logoff();

		SessionManager.OnApplicationPauseEvent += on_application_pause_listener;
		SessionManager.OnApplicationQuitEvent += on_application_quit_listener;
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
	}

	private void load()
	{
		SessionCount = PlayerPrefs.GetInt(TIME_BASED_SESSION_COUNT_SAVE_KEY, 0);
	}

	private void save()
	{
		PlayerPrefs.SetInt(TIME_BASED_SESSION_COUNT_SAVE_KEY, SessionCount);
	}

	/// <summary>Need to call <see cref="load"/> first.</summary>
	private void check_time_since_logoff()
	{
		DateTime logoff_time = Singleton<LogoffTimeTracking>.Instance.LogoffTime;
		DateTime current_time = DateTime.Now;

		if (current_time < logoff_time)
		{ return; }  // Should not happen. Maybe the player cheated their OS clock.

		TimeSpan time_since_last_logoff = current_time - logoff_time;
		// Only an absence strictly longer than 60 minutes counts, so 60 minutes exactly does not
		// start a new session.
		if (time_since_last_logoff > TIME_BEFORE_NEW_SESSION_START_THRESHOLD)
		{
			// The increment stays in memory until the next pause or quit calls save.
			++SessionCount;
			if (on_new_session_event != null)
			{ on_new_session_event(SessionCount); }
		}
	}

	/// <summary>
	/// The flag is ignored here; the resume check decides about new sessions from the logoff time
	/// alone.
	/// </summary>
	private void on_application_pause_listener(bool start_new_session_on_next_resume)
	{
		save();
	}

	private void on_application_quit_listener()
	{
		save();
	}

	private void on_application_resume_listener(bool start_new_session)
	{
		check_time_since_logoff();
	}
}
