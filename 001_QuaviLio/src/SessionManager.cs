using System;
using UnityEngine;

/// <summary>
/// Turns the engine's application messages into the game's session events: pause (going to the background), resume
/// (coming back, as a new session or not), quit, and the clean-up before a new session. The events are static, so
/// the game listens without a reference; the component that receives the engine's messages is made on a GameObject
/// of its own (kept across scene loads) by the first listener, unless the scene already holds one.
/// </summary>
public class SessionManager : MonoBehaviour
{
	private const string HOST_NAME = "SessionManager";
	private const string NUM_SESSIONS_PLAYED_SAVE_KEY = "SessionManager::NumSessionsPlayed";

	private static SessionManager s_instance = null;
	private static Action<bool> s_on_application_pause = null;
	private static Action<bool> s_on_application_resume = null;
	private static Action s_on_application_quit = null;
	private static Action s_on_new_session_clean_up = null;
	private static bool s_sessions_loaded = false;
	private static int s_num_sessions_played = 0;

	/// <summary>
	/// Whether coming back from the background starts a new session. Cleared while the player is sent away on the
	/// game's behalf (an ad, the store, a purchase) so that coming back continues the session, and set again after.
	/// </summary>
	public static bool start_new_session_on_resume = true;

	/// <summary>
	/// Sessions played on this install, the present one included (1 in the first session).
	/// </summary>
	public static int num_sessions_played
	{
		get
		{
			load_num_sessions_played();
			return s_num_sessions_played;
		}
	}

	/// <summary>
	/// Seconds played on this install, over all sessions (TimeManager keeps and saves the count).
	/// </summary>
	public static float TotalSecondsInGame
	{
		get { return (float)TimeManager.TotalSecondsInGame; }
	}

	/// <summary>
	/// Raised when the application goes to the background, with whether coming back will start a new session.
	/// </summary>
	public static event Action<bool> OnApplicationPauseEvent
	{
		add { ensure_instance(); s_on_application_pause += value; }
		remove { s_on_application_pause -= value; }
	}

	/// <summary>
	/// Raised when the application comes back from the background, with whether this starts a new session.
	/// </summary>
	public static event Action<bool> OnApplicationResumeEvent
	{
		add { ensure_instance(); s_on_application_resume += value; }
		remove { s_on_application_resume -= value; }
	}

	/// <summary>
	/// Raised when the application quits.
	/// </summary>
	public static event Action OnApplicationQuitEvent
	{
		add { ensure_instance(); s_on_application_quit += value; }
		remove { s_on_application_quit -= value; }
	}

	/// <summary>
	/// Raised when a new session starts on resume, before OnApplicationResumeEvent, so first-session state can be
	/// cleared before the resume listeners run.
	/// </summary>
	public static event Action OnNewSessionCleanUpEvent
	{
		add { ensure_instance(); s_on_new_session_clean_up += value; }
		remove { s_on_new_session_clean_up -= value; }
	}

	/// <summary>
	/// Makes the receiving component if there is none in the scene (or it was destroyed).
	/// </summary>
	private static void ensure_instance()
	{
		if (s_instance != null)
		{
			return;
		}
		SessionManager existing = FindObjectOfType<SessionManager>();
		if (existing != null)
		{
			s_instance = existing;
			return;
		}
		GameObject host = new GameObject(HOST_NAME);
		DontDestroyOnLoad(host);
		s_instance = host.AddComponent<SessionManager>();
	}

	/// <summary>
	/// Reads the session count once; the launch itself is a session, so it is counted here.
	/// </summary>
	private static void load_num_sessions_played()
	{
		if (s_sessions_loaded)
		{
			return;
		}
		s_sessions_loaded = true;
		s_num_sessions_played = SaveSystem.get_int(NUM_SESSIONS_PLAYED_SAVE_KEY, 0) + 1;
		SaveSystem.set_int(NUM_SESSIONS_PLAYED_SAVE_KEY, s_num_sessions_played);
	}

	/// <summary>
	/// The first component is the one that passes the messages on; another one is removed.
	/// </summary>
	private void Awake()
	{
		if (s_instance != null && s_instance != this)
		{
			Destroy(this);
			return;
		}
		s_instance = this;
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	/// <summary>
	/// The engine's pause message: going to the background raises the pause event; coming back raises the resume
	/// event, after counting the new session and raising the clean-up event if it starts one.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if (s_instance != this)
		{
			return;
		}
		if (paused)
		{
			if (s_on_application_pause != null)
			{
				s_on_application_pause(start_new_session_on_resume);
			}
			return;
		}

		bool new_session = start_new_session_on_resume;
		if (new_session)
		{
			load_num_sessions_played();
			s_num_sessions_played++;
			SaveSystem.set_int(NUM_SESSIONS_PLAYED_SAVE_KEY, s_num_sessions_played);
			if (s_on_new_session_clean_up != null)
			{
				s_on_new_session_clean_up();
			}
		}
		if (s_on_application_resume != null)
		{
			s_on_application_resume(new_session);
		}
	}

	/// <summary>
	/// The engine's quit message.
	/// </summary>
	private void OnApplicationQuit()
	{
		if (s_instance != this)
		{
			return;
		}
		if (s_on_application_quit != null)
		{
			s_on_application_quit();
		}
	}
}
