/*
 * Static gateway from Unity to an Android Java plugin class. The static constructor looks the
 * class up once, and init and network_type call static Java methods on it, each returning early
 * when no class is held. init passes the Unity receiver object name, the API URL, the current
 * Android activity and Unity's persistent data path. get_renleria_path answers from
 * Application.persistentDataPath without calling Java.
 */
using UnityEngine;

using RenleRia;
using RenleRia.Utility;
using RenleRia.ApiActions;
using RenleRia.ApiActions.Internal;
using RenleRia.Leaderboards;

namespace RenleRia
{	
	//wrapper for all native calls
	//will typically use non-gc managed strings.. the caller should do any translation before anything happens here
	//goal of this is to decouple from the native unit test by using a different mono script
	//and to provide quite code for all system calls which should have a uniform api on all platforms
	internal class RenleRiaBindings
	{
		private const string DEFAULT_NETWORK_NAME = "ethernet";
		private const string RENLERIA_FOLDER_NAME = "/renleria";
		private const string RAW_FOLDER_NAME = "/raw";
		
		private const string JAVA_MANAGER_BINDINGS_CLASS = "com.dalratec.renleria.RenleRiaManagerBindings";
		private const string JAVA_UNITY_PLAYER_CLASS = "com.unity3d.player.UnityPlayer";
		private const string JAVA_FUNC_CURRENT_ACTIVITY = "currentActivity";
		private const string JAVA_FUNC_INIT = "renleria_init";
		private const string JAVA_FUNC_NETWORK_TYPE = "renleria_network_type";
		private const string JAVA_FUNC_RENLERIA_PATH = "renleria_get_renleria_path";
		private static AndroidJavaClass s_plugin_class = null;


		//all platforms
		//put all native calls here and instantiate a new class with dll import in the 
		//platform dependent files :)
		
		static RenleRiaBindings() {
			DebugManager.log(LogLevel.LogVerbose, "Fetching plugin binding class", null);
			
			// Runs once, the first time any member of this class is used, so every later call
			// shares this one class handle.
			s_plugin_class = new AndroidJavaClass(JAVA_MANAGER_BINDINGS_CLASS);
			if (null == s_plugin_class) {
				DebugManager.log(LogLevel.LogDebug, "unable to get plugin binding class", null);
			}
			
		}
		
		public static AndroidJavaClass JavaObject {
			get {
				return s_plugin_class;
			}
		}
		
		public static void init(string unity_obj_name, string api_url)
		{
			DebugManager.log(LogLevel.LogVerbose, "Init Entered", null);

			// With no plugin class the call does nothing, so initialization is skipped without any
			// error.
			if (null == s_plugin_class) {
				return;
			}

			AndroidJavaClass unity_class = new AndroidJavaClass(JAVA_UNITY_PLAYER_CLASS);
			// The activity comes from the static currentActivity field of Unity's player class and
			// is passed as the third argument.
			AndroidJavaObject activity = unity_class.GetStatic<AndroidJavaObject>(JAVA_FUNC_CURRENT_ACTIVITY);

			// The argument order must match the Java renleria_init method: object name, API URL,
			// activity, data path.
			s_plugin_class.CallStatic(JAVA_FUNC_INIT, new object[] {unity_obj_name, api_url, activity, Application.persistentDataPath});
		}

		public static string network_type()
		{
			if (null == s_plugin_class) {
				// Returns an empty string rather than null when the plugin is unavailable.
				return string.Empty;
			}

			return s_plugin_class.CallStatic<string>(JAVA_FUNC_NETWORK_TYPE);
		}

		public static string get_renleria_path()
		{
			return Application.persistentDataPath;
		}
	}
}
