/*
 * A lazily created singleton that owns the device identity, storage paths, settings file and the
 * queues that drive requests. Instance creates a GameObject carrying ManagerCoroutines, whose
 * Start launches run_fixed_update. On each fixed update that coroutine retries waiting actions,
 * drains queued callbacks, then updates server settings and leaderboards. Callers hand in work
 * through add_callback and the waiting and running queues, each behind its own lock. The
 * constructor listens for NATIVE_INIT_FINISHED on the GameObject; when it arrives, the Manager
 * marks native init done and rebroadcasts the message on itself.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RenleRia.File;
using RenleRia.ApiActions;
using RenleRia.ApiActions.Internal;
using RenleRia.Errors;
using RenleRia.Net;

namespace RenleRia
{
	/**
	 * Singleton instance that is the heart of RenleRia.
	 **/ 
	public sealed class Manager
	{
		#region Protected/Private Members

		/// <summary>
		/// PlayerPrefs key for the id derived via Crypto.gc_md5 from the vendor id; created once
		/// and reused, so EKey stays the same across launches.
		/// </summary>
		private const string INTERNAL_SETTING_ID = "gc_internal_id";
		private const string INT_SETTING_ADD = "g4c1";

		private const string MANAGER_UNITY_OBJECT = "RenleRia Coroutine Starter";

		private const string QUERY_KEY = "query";
		private const string BODY_KEY = "body";
		private const string KEY_KEY = "key";
		private const string AUTH_KEY = "Auth";
		private const string ACCEPTS_HEADER = "Accepts";
		private const string CONTENT_TYPE_HEADER = "Content-type";
		private const string ACCEPTS_TYPE = "application/json";
		private const string CONTENT_TYPE = "application/json";

		/// <summary>
		/// Results of GCBaseAction.rerun_action that run_fixed_update acts on; any other value
		/// leaves the action waiting for the next pass.
		/// </summary>
		private const int ACTION_FINISHED = -1;
		private const int ACTION_RERUNNING = 1;

		private const string WINDOWS_PATH_SEP = "\\";
		private const string UNIX_PATH_SEP = "/";

		private const string RENLERIA_PATH = "renleria";
		private const string RENLERIA_MANAGED_PATH = "managed";
		private const string RENLERIA_PROMO_PATH = "promotion";

		public const string NATIVE_INIT_FINISHED = "Manager.NativeInitFinished";
		public const string FINISH_STARTUP = "Manager.FinishStartup";

		private static int s_app_id = 0;

		private static string s_default_server_url = "http://api.gameservice.example";

		private string m_device_id = string.Empty;

	 	/// <summary>
	 	/// Set inside the constructor and read through Instance with double-checked locking.
	 	/// </summary>
	 	private static volatile Manager s_instance = null;
	 	private static object s_lock_object = new object();

		private ManagerCoroutines m_coroutine_obj;

		private GCJsonFile m_settings;
		private ServerSettings m_server_settings = new ServerSettings();

		private int m_next_call_id = 0;

		private static string s_encrypt_key = string.Empty;

		private bool m_initialized = false;
		private static bool s_native_initialized = false;

		//actions in flight, and running
		private List<GCBaseAction> m_waiting_queue = new List<GCBaseAction>();
		private List<GCBaseAction> m_running_queue = new List<GCBaseAction>();
		/// <summary>
		/// HTTP calls keyed by the id that enqueue_http_call assigns; dequeue_http_request hands
		/// them back.
		/// </summary>
		private Dictionary<int, GCHttpCall> m_requests_running = new Dictionary<int, GCHttpCall>();

		//Callbacks
		private Queue<Action> m_callbacks = new Queue<Action>();

		#endregion

		#region RenleRia Paths

		private static string s_renleria_managed_path = null;
		private static string s_renleria_promotion_path = null;
		private static string s_renleria_path = null;

		#endregion

		#region Locks

		private readonly object m_callback_lock = new object();
		private readonly object m_waiting_lock = new object();
		private readonly object m_running_lock = new object();

		#endregion

		#region Constructor

		private Manager(ManagerCoroutines go)
		{
			// Assigning s_instance first means code reached from this constructor that reads
			// Manager.Instance gets this object rather than building a second one.
			s_instance = this;
			m_coroutine_obj = go;

			m_device_id = RenleRia.Utility.SystemInfoUtils.get_vendor_id();

			string int_id = string.Empty;

			//create device specific internal id
			if(PlayerPrefs.HasKey(INTERNAL_SETTING_ID))
			{
				int_id = PlayerPrefs.GetString(INTERNAL_SETTING_ID);
			}
			else
			{
				// First launch only: the id is derived from the vendor id and saved, so later
				// launches reuse the stored value.
				int_id = Crypto.gc_md5(RenleRia.Utility.SystemInfoUtils.get_vendor_id());
				PlayerPrefs.SetString(INTERNAL_SETTING_ID, int_id);
				PlayerPrefs.Save();
			}

			//Derive paths from renleria_path
			s_renleria_path = RenleRiaBindings.get_renleria_path() + system_dir_seperator() + RENLERIA_PATH + system_dir_seperator();

			// With base path B, these become B/renleria/managed/ and B/renleria/promotion/, each
			// ending in the separator.
			s_renleria_managed_path = s_renleria_path + RENLERIA_MANAGED_PATH + system_dir_seperator();
			s_renleria_promotion_path = s_renleria_path + RENLERIA_PROMO_PATH + system_dir_seperator();

			// The listener is in place before RenleRiaBindings.init is given this GameObject's
			// name below.
			KVOCentral.add_observer(go, NATIVE_INIT_FINISHED, KVOCentral.NotificationTypes.MessageBroadcast, native_finished);

			// EKey is the stored internal id with a fixed suffix; it encrypts the settings file
			// and the IAP challenge codes.
			s_encrypt_key = int_id + INT_SETTING_ADD;
			RenleRia.RenleRiaBindings.init(go.name, Manager.s_default_server_url);
			m_initialized = true;
		}

		#endregion

		#region Message Handlers

		private void native_finished(string message, object obj)
		{
			if(message != NATIVE_INIT_FINISHED)
			{
				return;
			}

			// Removes itself so it runs once, then rebroadcasts on the Manager so observers
			// registered on Manager.Instance learn that native init has finished.
			KVOCentral.remove_observer(this.AttachedGameObject, NATIVE_INIT_FINISHED, native_finished);

			s_native_initialized = true;
			KVOCentral.broadcast_message(this, NATIVE_INIT_FINISHED);
		}

		#endregion

		#region Properties

		public bool IsInitialized
		{
			get{return this.m_initialized;}
		}

		public bool IsNativeInitialized
		{
			get{return s_native_initialized;}
		}

		public static Manager Instance
		{
			get
			{
				if(s_instance == null)
				{
					lock(s_lock_object)
					{
						if(s_instance == null)
						{
							// Creating the instance also creates the ManagerCoroutines object,
							// whose Start begins the update coroutine.
							ManagerCoroutines go = new GameObject().AddComponent<ManagerCoroutines>();
							go.name = MANAGER_UNITY_OBJECT;
							s_instance = new Manager(go);
						}
					}
				}

				return s_instance;
			}
		}

		public static string ServerBaseUrl
		{
			get{ return s_default_server_url;}
			// Null or empty values are ignored. The value is passed to RenleRiaBindings.init when
			// the Manager is built, so it must be set before Instance is first used.
			set{ if(!string.IsNullOrEmpty(value)){s_default_server_url = value;}}
		}

		public ServerSettings ServerSettings
		{
			get{return m_server_settings;}
		}

		public string DeviceId
		{
			get{return m_device_id;}
		}

		public static int AppId
		{
			get{return Manager.s_app_id;}
			set{Manager.s_app_id = value;}
		}

		public string EKey
		{
			get{return s_encrypt_key;}
		}

		public ManagerCoroutines AttachedGameObject
		{
			get{return m_coroutine_obj;}
		}

		public GCJsonFile Settings
		{
			get{return m_settings;}
		}

		public static string RenleRiaManagedPath
		{
			get{return s_renleria_managed_path;}
		}

		public static string RenleRiaPromotionPath
		{
			get{return s_renleria_promotion_path;}
		}

		public static string RenleRiaPath
		{
			get{return s_renleria_path;}
		}

		#endregion

		#region RenleRia Methods

		/**
		 * Add a callback to be called in next update.
		 **/
		public void add_callback(Action handler)
		{
			lock(m_callback_lock)
			{
				m_callbacks.Enqueue(handler);
			}
		}

		/**
		 * Add the action to the waiting queue to be run when allowable.
		 **/
		public void add_request_to_waiting(GCBaseAction request)
		{
			lock(m_waiting_lock)
			{
				m_waiting_queue.Add(request);
			}
		}

		/**
		 * Add the action to the running queue to finish execution.
		 **/
		public void add_request_to_running(GCBaseAction request)
		{
			lock(m_running_lock)
			{
				m_running_queue.Add(request);
			}
		}

		/**
		 * Removes the action from the running queue. Generally done by the request performing the function.
		 **/
		public void remove_request_from_running(GCBaseAction request)
		{
			lock(m_running_lock)
			{
				if(m_running_queue.Contains(request))
				{
					m_running_queue.Remove(request);
				}
			}
		}

		/**
		 * Coroutine for updating the variables we need to update.
		 * This method should only be called from the RenleRia.Manager.ManagerCoroutines object.
		 **/
		public IEnumerator run_fixed_update()
		{
			int act = 0;

			// Budget in seconds of Time.time. Once current_start plus this is behind Time.time,
			// the loop yields a fixed update before continuing.
			float max_run_time = 0.5f;
			float current_start = 0;

			while(this.IsInitialized)
			{
				yield return new WaitForFixedUpdate();
				current_start = Time.time;

				List<GCBaseAction> waiting;
				lock(m_waiting_lock)
				{
					// Works on a snapshot, so actions added to the waiting queue during this pass
					// are picked up on the next one.
					waiting = new List<GCBaseAction>(m_waiting_queue);
				}

				for(int x = 0; x < waiting.Count;x++)
				{
					if(current_start + max_run_time < Time.time)
					{
						yield return new WaitForFixedUpdate();
						current_start = Time.time;
					}

					GCBaseAction baction = waiting[x];
					
					// ACTION_RERUNNING moves the action to the running queue, ACTION_FINISHED
					// drops it, and any other result leaves it waiting to be retried.
					act = baction.rerun_action();
					
					if(act == ACTION_RERUNNING)
					{
						lock(m_waiting_lock)
						{
							m_waiting_queue.Remove(baction);
						}
						add_request_to_running(baction);
					}
					else if(act == ACTION_FINISHED)
					{
						lock(m_waiting_lock)
						{
							m_waiting_queue.Remove(baction);
						}
					}
				}

				while(true)
				{
					Action handler = null;
					bool has_handler = false;
					// Takes one callback at a time under the lock and runs it outside the lock. A
					// handler may therefore call add_callback, and callbacks added while draining
					// run in this same pass.
					lock(m_callback_lock)
					{
						if(m_callbacks.Count != 0)
						{
							handler = m_callbacks.Dequeue();
							has_handler = true;
						}
					}

					if(!has_handler)
					{
						break;
					}

					if(current_start + max_run_time < Time.time)
					{
						yield return new WaitForFixedUpdate();
						current_start = Time.time;
					}

					try
					{
						handler();
					}
					catch(Exception e)
					{
						// A failing callback is logged and does not stop the remaining callbacks
						// or the coroutine.
						Debug.LogException(e);
					}
				}

				this.m_server_settings.run_update();

				if(current_start + max_run_time < Time.time)
				{
					yield return new WaitForFixedUpdate();
					current_start = Time.time;
				}

				if(RenleRia.Leaderboards.Leaderboards.Instance != null)
				{
					RenleRia.Leaderboards.Leaderboards.Instance.run_update();
				}
			} 
		}

		/**
		 * Attempt to load settings file at the file path passed in.
		 * If the file does not exist, will attempt to create it.
		 * returns false on failure
		 **/
		public bool load_settings(string file_path, bool encrypted = false, string key = null)
		{
			// Saves the previously loaded file before replacing it, so switching paths keeps its
			// contents on disk.
			if(this.m_settings != null)
			{
				this.m_settings.save_file();
			}

			this.m_settings = new GCJsonFile();

			// If loading fails, the file is created instead, and the result of that creation
			// becomes the return value.
			if(!this.m_settings.load_file(file_path, encrypted, key))
			{
				return this.m_settings.create_file(file_path, encrypted, key);
			}

			return true;
		}

		/**
		 * Saves the current manager settings
		 **/
		public bool save_settings()
		{
			if(this.m_settings == null)
			{
				return false;
			}

			return this.m_settings.save_file();
		}

		public static string system_dir_seperator()
		{
			// Always the forward slash, whatever the platform.
			return UNIX_PATH_SEP;
		}

		/**
		 * Add an http request
		 **/
		public void enqueue_http_call(GCHttpCall call)
		{
			// Pre-increment makes the first call's id 1.
			call.CallId = ++m_next_call_id;
			this.m_requests_running.Add(call.CallId, call);
		}

		/**
		 * Removes the http request from the running calls.
		 * Returns the http request it was previously running.
		 **/
		public GCHttpCall dequeue_http_request(int call_id)
		{
			GCHttpCall ret_value = null;

			// Returns null for an unknown id, including one already dequeued.
			if(this.m_requests_running.ContainsKey(call_id))
			{
				ret_value = this.m_requests_running[call_id];
				this.m_requests_running.Remove(call_id);
			}

			return ret_value;
		}

		#endregion
	}


}//RenleRia
