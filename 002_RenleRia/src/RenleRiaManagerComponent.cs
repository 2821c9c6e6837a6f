/*
 * Performs one-time startup on Awake. It warns if AppId is still 0, then loads or creates the
 * encrypted manager settings file under the persistent data path. It then loads server settings,
 * leaderboards and leaderboard server settings, in that order.
 */
using UnityEngine;

/**
 * Component for initializing things that need to be done after the engine has started.
 **/
[ExecuteInEditMode]
public class RenleRiaManagerComponent : MonoBehaviour {

	protected static bool s_initialized = false;

	protected string m_settings_file_name = "renleria_manager.json";

	void Awake() {

		//this could be called more than once.
		if(s_initialized)
		{
			return;
		}

		DebugManager.log(LogLevel.LogVerbose, "Entering Awake for RenleRiaManagerComponent");

		// Set before any loading, so a failed settings load is not retried by later Awake calls.
		s_initialized = true;

		if(RenleRia.Manager.AppId == 0)
		{
			Debug.LogError("AppId is 0. Perhaps the AppId hasn't been set yet.");
		}

		if(!RenleRia.Manager.Instance.load_settings(Application.persistentDataPath + RenleRia.Manager.system_dir_seperator() + m_settings_file_name, true, RenleRia.Manager.Instance.EKey))
		{
			DebugManager.log(LogLevel.LogError, "Failed to load or create the settings file for the RenleRia.Manager instance.");
			return;
		}

		RenleRia.Manager.Instance.ServerSettings.load_settings();
		RenleRia.Leaderboards.Leaderboards.Instance.load_leaderboards();
		RenleRia.Leaderboards.Leaderboards.Instance.load_server_settings();

		DebugManager.log(LogLevel.LogVerbose, "Leaving Awake");
	}
}
