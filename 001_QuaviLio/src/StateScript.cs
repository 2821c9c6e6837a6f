/*
 * Keeps static player-state flags and the daily startup time. IsNewPlayer and IsFirstAppSession
 * become true once, on the first load, when no "logoff_time" save key exists. The new-session
 * cleanup clears IsNewPlayer, while IsFirstAppSession is left unchanged. StartupTime is loaded
 * from "startup_date" and replaced with the current time whenever its date is not today, both at
 * init and on each resume.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class StateScript : MonoBehaviourSingleton<StateScript>
{
	public static DateTime StartupTime { get; private set; }

	public static bool IsFirstAppSession
	{
		get { return s_is_first_app_session; }
		private set { s_is_first_app_session = value; }
	}

	/// <summary>
	/// Loads lazily, so other code can read this before init has run.
	/// </summary>
	public static bool IsNewPlayer
	{
		get 
		{
			if (!s_are_new_player_values_loaded)
				load_new_player_values();
			
			return s_is_new_player; 
		}
		private set { s_is_new_player = value; }
	}

	/// <summary>
	/// The scene's ad system; set by AdSystem.Awake, null until then.
	/// </summary>
	public static AdSystem s_ad_system_script = null;
	/// <summary>
	/// The scene's AdMob banner script; set by AdMobScript.Awake, null until then.
	/// </summary>
	public static AdMobScript s_admob_script = null;

	private static bool s_are_new_player_values_loaded = false;
	public static bool s_is_first_app_session = false;
	private static bool s_is_new_player = false;

	public void init()
	{
		StopwatchHelper.Start();

		load_new_player_values();
		load_state();

		update_and_save_startup_time();

		Main.on_before_save_event += on_before_save_listener;
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
		SessionManager.OnNewSessionCleanUpEvent += on_new_session_clean_up_listener;

		StopwatchHelper.Stop();
	}

	private void load_state()
	{
		StartupTime = TimeUtility.get_date_from_key("startup_date", default(DateTime));
	}


	private static void load_new_player_values()
	{
		if(s_are_new_player_values_loaded)
			return;

		// Set first, so the check below runs at most once per process.
		s_are_new_player_values_loaded = true;

		if (!SaveSystemHelper.has_key("logoff_time"))
		{
			IsNewPlayer = true;
			IsFirstAppSession = true;
		}
	}

	private void on_before_save_listener()
	{
		save();
	}

	private static void on_application_resume_listener(bool start_new_session)
	{
		update_and_save_startup_time();
	}

	/// <summary>
	/// A new session ends the new-player status, but IsFirstAppSession keeps its value.
	/// </summary>
	private static void on_new_session_clean_up_listener()
	{
		IsNewPlayer = false;
	}

	[Conditional("DEBUG")]
	public static void debug_turn_off_new_player()
	{
		IsNewPlayer = false;
	}

	private static void save()
	{
	}

	private static void update_and_save_startup_time()
	{
		// A date saved yesterday is replaced with now; one saved earlier today is kept, so
		// StartupTime holds today's first launch.
		if (StartupTime.Date != GCDateTime.Today)
		{
			StartupTime = GCDateTime.Now;
			TimeUtility.save_date_with_key("startup_date", StartupTime);
		}
	}

	public static bool get_spending_quota_complete()
	{
		// True once the player has ever made a purchase, as reported by IAPManager.
		return IAPManager.Instance.MadePurchaseEver;
	}

	private void Awake()
	{
		Instance = this;
	}
}
