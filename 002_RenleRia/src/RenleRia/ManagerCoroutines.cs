/*
 * Unity component that stays alive for the whole game and receives string-argument callbacks: HTTP
 * call outcomes identified by a numeric id string, JSON broadcasts, and the end of native
 * initialization. Each HTTP callback fetches the pending GCHttpCall through Manager, records
 * whether it failed, and completes it through thread_http_call_finish. On waking it picks the API
 * base URL and log level from the build type. On pause or quit it saves leaderboards, then server
 * settings, then manager settings.
 */
using UnityEngine;
using System;
using System.Collections;

using RenleRia.Leaderboards;
using RenleRia.Net;

namespace RenleRia
{
	public class ManagerCoroutines : MonoBehaviour 
	{
		protected const string APIDEV_URL = "http://apidev.gameapi.example";
		protected const string API_URL = "http://api.gameapi.example";
		
		void Awake()
		{
			// DontDestroyOnLoad keeps this object, and with it these callbacks, alive across scene
			// loads.
			DontDestroyOnLoad(gameObject);
			// Development builds use the dev API host with verbose logging; release builds use the
			// main host and log errors only.
			if (Debug.isDebugBuild) {
				Manager.ServerBaseUrl = APIDEV_URL;
				DebugManager.set_log_level(LogLevel.LogVerbose);
			} else {
				Manager.ServerBaseUrl = API_URL;
				DebugManager.set_log_level(LogLevel.LogError);
			}

			DebugManager.log(LogLevel.LogDebug, "APi URL is:" + Manager.ServerBaseUrl, null);
		}
		
		void OnApplicationPause(bool pause)
		{
			// Saves only when the app is being paused, not when it resumes.
			if (pause) {
				save_manager_settings();
			}
		}

		void OnApplicationQuit()
		{
			save_manager_settings();
		}

		/// <summary>
		/// ServerSettings.save_settings stores its table into Manager.Instance.Settings, so it runs
		/// before Manager.Instance.save_settings; nothing is saved until Manager reports it is
		/// initialized.
		/// </summary>
		protected void save_manager_settings()
		{
			// We don't want to save things if we are trying to close the game before we've gotten the native class fields!
			if (!Manager.Instance.IsInitialized) {
				return;
			}
			
			// Save leaderboard scores for the game.
			Leaderboards.Leaderboards.Instance.save_leaderboards();
			
			// Save Server Settings
			Manager.Instance.ServerSettings.save_settings();
			
			// Save Settings
			Manager.Instance.save_settings();
		}
		
		//getting event for failed connection or connection timed out
		public void connect_create_failed(string call_id)
		{
			try {
				// int.Parse throws on a non-numeric id; the catch below logs it at debug level and
				// nothing is completed.
				int id = int.Parse(call_id);
				GCHttpCall request = Manager.Instance.dequeue_http_request(id);

				// An id with no pending request is logged and ignored.
				if (null == request) {
					DebugManager.log(LogLevel.LogError, "connect_create_failed request was null for call id:" + call_id, null);
					return;
				}

				// thread_http_call_finish reads this flag to choose between complete_with_error
				// and complete.
				request.ThreadCallError = true;
				
				thread_http_call_finish(request);
				
			} catch (Exception e) {
				DebugManager.log(LogLevel.LogDebug, "Exception thrown, " + e.ToString(), null);
				DebugManager.log(LogLevel.LogDebug, "connect_create_failed received an invalid numeric string. Received:" + call_id, null);
			}
		}
		
		/// <summary>
		/// Follows the same path as connect_create_failed: the request is marked as errored before
		/// it is completed.
		/// </summary>
		public void connection_failed(string call_id)
		{
			try {
				int id = int.Parse(call_id);
				GCHttpCall request = Manager.Instance.dequeue_http_request(id);
				if (null == request) {
					DebugManager.log(LogLevel.LogError, "conection_failed request was null for call id:" + call_id, null);
					return;
				}
				
				DebugManager.log(LogLevel.LogDebug, "Request connection failed", null);
				
				request.ThreadCallError = true;
				thread_http_call_finish(request);
			} catch (Exception e) {
				DebugManager.log(LogLevel.LogDebug, "Exception thrown, " + e.ToString(), null);
				DebugManager.log(LogLevel.LogDebug, "conection_failed received an invalid numeric string. Received:" + call_id, null);
			}
			
		}
		
		public void http_call_finished(string call_id)
		{
			try {
				int id = int.Parse(call_id);
				GCHttpCall request = Manager.Instance.dequeue_http_request(id);
				if (null == request) {
					DebugManager.log(LogLevel.LogError, "http_call_finished request was null for call id:" + call_id, null);
					return;
				}
				
				DebugManager.log(LogLevel.LogDebug, "Request completed normally", null);
				
				// Success explicitly clears the error flag before completing.
				request.ThreadCallError = false;
				thread_http_call_finish(request);
			} catch (Exception e) {
				DebugManager.log(LogLevel.LogDebug, "Exception thrown, " + e.ToString(), null);
				DebugManager.log(LogLevel.LogDebug, "http_call_finished received an invalid numeric string. Received:" + call_id, null);
			}
		}
		
		//got a finished http call on a native thread
		//need to make sure it finishes on the unity thread
		//this callback is the native -> managed thread callback
		//using the hook to process the call and call the appropriate callback in managed code
		private static void thread_http_call_finish(object the_call)
		{
			DebugManager.log(LogLevel.LogDebug, "Entered ThreadPool callback therad_http_call_finished", null);

			// The parameter is typed object, so it is cast back; anything other than a GCHttpCall
			// is logged and dropped.
			GCHttpCall call = the_call as GCHttpCall;
			if (null == call) {
				DebugManager.log(LogLevel.LogError, "object passed to http thread finisher was not a GCHttpCall", null);
				return;
			}

			if (call.ThreadCallError) {
				call.complete_with_error();
			} else {
				call.complete();
			}
		}

		public void forward_broadcast(string broadcast)
		{
			DebugManager.log(LogLevel.LogDebug, "Entered forward_broadcast", null);
			// The broadcast must be a JSON object; anything that does not decode to a Hashtable is
			// logged and ignored.
			Hashtable messages = JSONUtility.decode_json(broadcast) as Hashtable;

			if (null == messages) {
				DebugManager.log(LogLevel.LogError, "failed to decode json broadcast: " + broadcast, null);
				return;
			}

			foreach (DictionaryEntry kvp in messages) {
				string key = kvp.Key as string;
				// Each entry is forwarded as its own message named by its key; non-string and
				// empty keys are skipped.
				if (string.IsNullOrEmpty(key)) {
					DebugManager.log(LogLevel.LogError, "Message was null for broadcast:" + broadcast, null);
					continue;
				}
				
				KVOCentral.broadcast_message(this, key, kvp.Value);
			}
		}
		
		/// <summary>
		/// The string argument is never read; the broadcast goes out before the run_fixed_update
		/// coroutine is started.
		/// </summary>
		public void init_finished(string finished)
		{
			DebugManager.log(LogLevel.LogVerbose, "Native Init finished", null);

			// Invoke events for whatever was blocking this.
			KVOCentral.broadcast_message(this, "Manager.NativeInitFinished", null);

			// Start monitoring FixedUpdate.
			StartCoroutine(Manager.Instance.run_fixed_update());
		}

	} // ManagerCoroutines
} // RenleRia
