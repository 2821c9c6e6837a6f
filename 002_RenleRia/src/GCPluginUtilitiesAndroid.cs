/*
 * Relays settings and log messages to a Java plugin object through Unity's JNI wrappers. The
 * object is fetched once from a static instance method on the Java class and then cached. Every
 * public method checks for Android first, so on other platforms nothing is called.
 */
using UnityEngine;
public class GCPluginUtilitiesAndroid {

    static private AndroidJavaObject s_plugin = null;
	static private AndroidJavaObject plugin_instance()
	{
		// Null until the first Android call; the class wrapper is disposed after the lookup, but
		// the returned object is kept.
		if (s_plugin == null)
		{
			using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.dalratec.GCPluginUtilities"))
			{
				s_plugin = cls_UnityPlayer.CallStatic<AndroidJavaObject>("instance");
			}
		}
		return s_plugin;
	}

    public static void set_log_level(GCPluginUtilities.LOG_LEVEL level)
    {
		if (Application.platform == RuntimePlatform.Android)
        {
		    plugin_instance().Call("set_log_level",(int)level);
        }
    }

    public static void set_default_event_target(string target)
    {
		if (Application.platform == RuntimePlatform.Android)
        {
		    plugin_instance().Call("set_default_message_target",target);
        }
    }
	
	public static void log_msg(GCPluginUtilities.LOG_LEVEL level,string message)
    {
		if (Application.platform == RuntimePlatform.Android)
        {
		    plugin_instance().Call("log_msg",(int)level,message);
        }
    }
}
