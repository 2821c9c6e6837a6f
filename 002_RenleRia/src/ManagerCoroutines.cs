/*
 * Drives the RenleRia.Manager singleton from the Unity lifecycle. Start launches the manager's
 * run_fixed_update coroutine and does a first leaderboard flush. OnApplicationQuit flushes again,
 * then saves leaderboards, server settings and IAP verifier state.
 */
using UnityEngine;
using RenleRia.IAP;

/**
 * Component will have the start and update coroutine for the RenleRia.Manager instance.
 * This is the only GameObject that will have any association with RenleRia.
 **/
public class ManagerCoroutines : MonoBehaviour {

	void Start () {
		DebugManager.log(LogLevel.LogVerbose, "Entering Start for ManagerCoroutines");
		StartCoroutine(RenleRia.Manager.Instance.run_fixed_update());

		//	initial call to leaderboad flush
		if(RenleRia.Manager.Instance.ServerSettings.last_score_timestamp <= 1.0)
		{
			// A last_score_timestamp of 1.0 or less counts as never set, so it is stamped with the
			// current fractional epoch time before the flush.
			RenleRia.Manager.Instance.ServerSettings.last_score_timestamp = RenleRia.Utility.DateTimeUtils.get_epoch_utc_timestamp_double();
		}
		RenleRia.Manager.Instance.ServerSettings.flush_leaderboards();

		DebugManager.log(LogLevel.LogVerbose, "Leaving Start");
	}

	void OnApplicationQuit()
	{
		if(RenleRia.Manager.Instance.ServerSettings.last_score_timestamp <= 1.0)
		{
			RenleRia.Manager.Instance.ServerSettings.last_score_timestamp = RenleRia.Utility.DateTimeUtils.get_epoch_utc_timestamp_double();
		}
		RenleRia.Manager.Instance.ServerSettings.flush_leaderboards();
		RenleRia.Leaderboards.Leaderboards.Instance.save_leaderboards();
		RenleRia.Leaderboards.Leaderboards.Instance.save_server_settings();
		RenleRia.Manager.Instance.ServerSettings.save_settings();
		GCIAPVerifier.cache_in();
	}
}
