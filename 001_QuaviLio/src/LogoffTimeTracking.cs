/*
 * Keeps the time of the player's last pause or quit. The first LogoffTime read or init call loads
 * the saved "logoff_time", or now if none is saved. That first call also subscribes to
 * SessionManager's pause and quit events, each of which saves the current time. init runs once;
 * later calls return early.
 */
using System;

public class LogoffTimeTracking : Singleton<LogoffTimeTracking>
{
	private bool	m_is_initialized = false;
	private DateTime m_logoff_time;
	
	public DateTime LogoffTime
	{
		get
		{
			if (!m_is_initialized) init();

			return m_logoff_time;
		}
		
		private set
		{
			m_logoff_time = value;
		}
	}

	public void init()
	{
		if (m_is_initialized) { return; }

		StopwatchHelper.Start();

		m_is_initialized = true;

		load();

		// Keep track of when the player pauses or quits the game.
		SessionManager.OnApplicationPauseEvent += on_application_pause_listener;
		SessionManager.OnApplicationQuitEvent += on_application_quit_listener;

		StopwatchHelper.Stop();
	}

	private void load()
	{
		LogoffTime = TimeUtility.get_date_from_key("logoff_time", GCDateTime.Now);
	}

	private void save()
	{
		LogoffTime = GCDateTime.Now;
		TimeUtility.save_date_with_key("logoff_time", LogoffTime);
	}

	private void on_application_pause_listener(bool start_new_session_on_next_resume)
	{
		save();
	}

	private void on_application_quit_listener()
	{
		save();
	}
}
