/*
 * Passes the log level, default message target and log messages to native functions linked into
 * the app binary, which __Internal selects on iOS. Each wrapper calls its extern only when running
 * as the iPhone player, so other platforms never touch those entry points.
 */
using UnityEngine;
using System.Runtime.InteropServices; 
public class GCPluginUtilitiesiOS {

  	[DllImport ("__Internal")]
  	private static extern void _set_log_level(int level);
  	[DllImport ("__Internal")]
  	private static extern void _set_default_message_target(string target);
  	[DllImport ("__Internal")]
  	private static extern void _log_msg(int level,string message);
	
    public static void set_log_level(GCPluginUtilities.LOG_LEVEL level)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _set_log_level((int)level);
        }
    }
    public static void set_default_event_target(string target)
    {
        
		if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _set_default_message_target(target);
        }
    }
	
	public static void log_msg(GCPluginUtilities.LOG_LEVEL level, string message)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			_log_msg((int)level,message);
		}
	}
}
