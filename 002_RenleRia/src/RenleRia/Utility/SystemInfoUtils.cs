/*
 * Reads device identifiers and a network speed through static calls into the Android plugin class
 * from RenleRiaBindings.JavaObject. The identifier methods return empty strings when that class is
 * null. The version, OS and iOS device id accessors return fixed values. get_network_speed
 * registers a one-shot observer for speedTestDone before asking the plugin to run the test, so the
 * broadcast result reaches the caller's notifier.
 */
using System;
using UnityEngine;

namespace RenleRia.Utility{
	public class SystemInfoUtils
	{
		public const string SPEED_TEST_DONE = "speedTestDone";
		
		private const string JAVA_FUNC_GET_VENDOR_ID = "renleria_get_vendor_id";
		private const string JAVA_FUNC_GET_ADVERTISER_ID = "renleria_get_advertiser_id";
		private const string JAVA_FUNC_GET_NETWORK_SPEED = "renleria_check_network_speed";
		
		public SystemInfoUtils ()
		{
		}
		
		protected static string s_version = "0000";
		
		public static string GameVersion
		{	
			get {
				return s_version;
			}
		}
		
		public static string OSVersion
		{
			get{ return string.Empty;}
		}
	
		public static string get_vendor_id()
		{
			AndroidJavaClass plugin_class = RenleRiaBindings.JavaObject;
			if(plugin_class == null){
				return string.Empty;
			}
			
			return plugin_class.CallStatic<string>(JAVA_FUNC_GET_VENDOR_ID);
		}
		
		public static string get_advertiser_id()
		{
			AndroidJavaClass plugin_class = RenleRiaBindings.JavaObject;
			if(plugin_class == null){
				return string.Empty;
			}
			
			return plugin_class.CallStatic<string>(JAVA_FUNC_GET_ADVERTISER_ID);
		}
		
		public static string get_kontagent_id()
		{
			return get_advertiser_id();
		}
		
		public static string get_ios_device_id()
		{
			return string.Empty;
		}

		
		public static void get_network_speed(string speed_file,int max_time,Action<double> notifier)
		{
			Action<string,object> finish_speed_test = null;
			
			finish_speed_test = delegate(string message,object speed) {
				// The observer removes itself first, so it runs at most once per registration,
				// even when the message or value is rejected and the notifier never runs.
				KVOCentral.remove_observer(Manager.Instance.AttachedGameObject,SPEED_TEST_DONE,finish_speed_test);

				DebugManager.log(LogLevel.LogDebug,"Entered get_network_speed_delegate");	
				if (message != SPEED_TEST_DONE) {
					DebugManager.log(LogLevel.LogError,"get_network_speed delegate called with a different message than expecting.");	
					return;
				}
				if (speed.GetType() != typeof(double)){
					DebugManager.log(LogLevel.LogError,"Type of object passed in for get_network_speed delegate was not a double.");
					return;
				}
				notifier((double) speed);
				return;
			};
				
			KVOCentral.add_observer(Manager.Instance.AttachedGameObject,SPEED_TEST_DONE,KVOCentral.NotificationTypes.MessageBroadcast,finish_speed_test);
				
			AndroidJavaClass plugin_class = RenleRiaBindings.JavaObject;
			
			// With no plugin the observer stays registered, and the notifier waits for any other
			// speedTestDone broadcast on the same object.
			if(plugin_class == null){
				return;
			}
			
			plugin_class.CallStatic(JAVA_FUNC_GET_NETWORK_SPEED,speed_file,max_time);
			
		}
		
	}
	
	
}
