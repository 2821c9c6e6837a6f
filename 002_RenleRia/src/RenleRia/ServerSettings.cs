/*
 * Holds server-driven configuration as string-keyed values layered over defaults. Defaults are
 * read once, by reflection, from a static get_settings method on a type named
 * RenleRia.ServerDefaults. Stored values are loaded from and saved to the server_settings entry of
 * the manager's settings. run_update, called repeatedly, asks the server for fresh values at most
 * once per interval with only one request at a time, overwrites changed keys and announces each
 * change through KVOCentral. Lookups prefer stored values and fall back to defaults.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

using RenleRia.Utility;
using RenleRia.ApiActions.Internal;

namespace RenleRia 
{
	public class ServerSettings
	{
		private const string SERVER_SETTINGS_KEY = "server_settings";
		
		//name of type (class) with the defaults to load 
		private const string DEFAULTS_TYPE_NAME = "RenleRia.ServerDefaults";
		
		//get static method with no params to return the Dictionary of defaults
		//gives precident to local setting file after loading once
		private const string DEFAULTS_METHOD_NAME = "get_settings";

		//Delay in seconds between check server calls
		//tying this to the manager calls so... we probably don't want to call this too often
		private const string SERVER_CHECK_INTERVAL = "ServerSettings.IntervalCheck";

		/// <summary>
		/// Stays null when the defaults type or method is missing, so every use checks for null.
		/// </summary>
		private Dictionary<string, object> m_defaults = null;

		//current gs server settings.
		//defaults to empty
		private Dictionary<string, object> m_settings = new Dictionary<string, object>(); 
		/// <summary>
		/// Epoch seconds of the last finished check, or of construction before the first check.
		/// </summary>
		private double m_last_check = 0f;
		private int m_check_server_interval_sec = 90;
		
		/// <summary>
		/// True while a server request is in flight; it stops run_update from starting another.
		/// </summary>
		private bool m_running_check = false;
		
		public ServerSettings()
		{
			DebugManager.log(LogLevel.LogVerbose, "Entered ServerSettings Constructor", null);
			
			// Because the clock starts at construction, the first server request waits a full
			// interval: built at t=1000, the first call goes out at t>=1090.
			m_last_check = DateTimeUtils.get_epoch_utc_timestamp_double();
			try {
				Type settings_type = Type.GetType(DEFAULTS_TYPE_NAME);
				if (null == settings_type) {
					DebugManager.log(LogLevel.LogError, "ServerDefaults not found", null);
					return;
				}
				
				MethodInfo get_method = settings_type.GetMethod(DEFAULTS_METHOD_NAME);
				if (null == get_method) {
					DebugManager.log(LogLevel.LogError, "Couldn't find get_settings", null);
					return;
				}
				
				// Invoked with a null target and no arguments, so get_settings must be static and
				// parameterless; its dictionary is copied, so later changes to the source do not
				// reach m_defaults.
				Dictionary<string, object> defaults = (Dictionary<string, object>)get_method.Invoke(null, null);
				m_defaults = new Dictionary<string, object>(defaults);
				
				LogLevel level = DebugManager.get_log_level();
				if (LogLevel.LogVerbose == level) {
					StringBuilder sb = new StringBuilder();
					foreach (KeyValuePair<string, object> item in m_defaults) {
						// A null default value throws here; the catch still keeps m_defaults,
						// since it was assigned before this loop.
						sb.Append("ServerSetting Default key:" + item.Key + " value:" + item.Value.ToString() + "\n");
					}
					
					DebugManager.log(LogLevel.LogVerbose, sb.ToString(), null);
				}
			}
			catch (Exception) {
				DebugManager.log(LogLevel.LogWarning, "Failed to find the ServerDefaults or the method get_settings. Not a problem if the game doesn't need them", null);
			}
		}
		
		
		
		//load settings from server
		//{"setting_name":"setting_value", ...}
		public void load_settings()
		{
			DebugManager.log(LogLevel.LogVerbose, "Entered ServerSettings.load_settings", null);
			
			// Reads the table that save_settings stored earlier; when nothing is stored yet the
			// method returns without changes.
			Hashtable hash = Manager.Instance.Settings.get_setting(SERVER_SETTINGS_KEY, null) as Hashtable;
			if (null == hash) {
				DebugManager.log(LogLevel.LogError, "No ServerSettings in Manager settings yet.", null);
				return;
			}
			
			//copy settings hashtable to dictionary
			foreach(DictionaryEntry kvp in hash) {
				// Dictionary.Add throws on a key already in m_settings, so this expects to run
				// before any value for that key arrives.
				m_settings.Add(kvp.Key.ToString(), kvp.Value);
			}
		}
		
		public void save_settings()
		{
			// Save RenleRia
			Hashtable server = new Hashtable();
			// Stored values win, and defaults are written only when nothing is stored; with
			// neither, the manager entry is left as it is.
			if (0 != m_settings.Count) {
				foreach (KeyValuePair<string, object> item in m_settings) {
					server.Add(item.Key.ToString(), item.Value);
				}
			} else if (null != m_defaults) {
				foreach (KeyValuePair<string, object> item in m_defaults) {
					server.Add(item.Key.ToString(), item.Value);
				}
			} else {
				return;
			}
			
			Manager.Instance.Settings.set_setting(SERVER_SETTINGS_KEY, server);
		}
		
		public object get_setting(string key)
		{
			if (m_settings.ContainsKey(key)) {
				return m_settings[key];
			} else if (null != m_defaults && m_defaults.ContainsKey(key)) {
				return m_defaults[key];
			}
			
			return null;
		}
		
		public string get_setting_str(string key)
		{
			if (m_settings.ContainsKey(key)) {
				// A stored non-string value yields null here instead of falling back to the
				// default.
				return m_settings[key] as string;
			} else if (null != m_defaults && m_defaults.ContainsKey(key)) {
				return m_defaults[key] as string;
			}
			
			return null;
		}
		
		public bool get_setting_int(string key, out int val)
		{
			val = 0;
			// Only string values parse: "42" gives 42 and true, while a boxed number or a missing
			// key gives 0 and false.
			string str = get_setting(key) as string;
			if (string.IsNullOrEmpty(str)) {
				return false;
			}
			
			return Int32.TryParse(str, out val);
		}
		
		public bool get_setting_double(string key, out double val)
		{
			val = 0;
			string str = get_setting(key) as string;
			if (string.IsNullOrEmpty(str)) {
				return false;
			}
			
			return Double.TryParse(str, out val);
		}
		
		public void run_update()
		{
			//keep this to minimum time so we always fire first frame

			double cur_time = DateTimeUtils.get_epoch_utc_timestamp_double();
			
			// With the 90-second interval, a check finished at t=500 blocks new checks until
			// t=590; m_running_check also blocks while a request is pending.
			if ((cur_time < m_last_check + m_check_server_interval_sec || m_running_check)) {
				return;
			}
			
			DebugManager.log(LogLevel.LogVerbose, "Getting server config from server", null);
			
			m_running_check = true;
			
			GCSSettingsAction action = new GCSSettingsAction();
			action.add_success_listener((GCBaseAction obj, object data) => {
				
				//parse array of key value pairs on success
				ArrayList list = data as ArrayList;
				if (null == list) {
					DebugManager.log(LogLevel.LogError, "settings was not a hashtable", null);
					m_last_check = DateTimeUtils.get_epoch_utc_timestamp_double();
					m_running_check = false;
					return;
				}
				
				foreach (Hashtable ht in list) {
					
					DebugManager.log(LogLevel.LogDebug, HashtableUtils.print_hashtable(ht, null), null);
					
					foreach (DictionaryEntry kvp in ht) {
						
						if (m_settings.ContainsKey(kvp.Key.ToString())) {
							
							//check if we don't care about change or if it is really a change
							if (m_settings[kvp.Key.ToString()].ToString() == kvp.Value.ToString()) {
								continue;
							}
						}

						m_settings[kvp.Key.ToString()] = kvp.Value;
						// Each changed or new key is stored and then reported to KVOCentral with
						// its new value.
						KVOCentral.did_change_key(this, kvp.Key.ToString(), kvp.Value);
					}
				}
				
				// The timer restarts when a request completes, so the interval counts from the end
				// of a request, not from its start.
				m_last_check = DateTimeUtils.get_epoch_utc_timestamp_double();
				m_running_check = false;
			});
			
			action.add_failure_listener((response, error) => {
				// Failure also restarts the timer, so a failed request is retried only after
				// another full interval.
				m_last_check = DateTimeUtils.get_epoch_utc_timestamp_double();
				m_running_check = false;
			}
			);
			
			action.run_action();
		}
		
	}
}
