/*
 * Routes log messages either to Unity's console, filtered by a level threshold in a static field,
 * or to a native logger on Android or iOS that receives the level as its integer value. All three
 * classes offer the same static pair, set_log_level and log_msg, so a caller can switch loggers
 * without changing call sites.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// Lower values are more severe; the numeric order matters because DefaultLogger drops any message
/// whose level is greater than the threshold.
/// </summary>
public enum LogLevel {
	
	LogNone = 0,
	LogFatal,
	LogError,
	LogWarning,
	LogMessage,
	LogDebug,
	LogVerbose,	
	// Other names that callers use for the same levels.
	wtf = LogFatal, Error = LogError, error = LogError, ERROR = LogError, Warning = LogWarning, WARNING = LogWarning,
	Info = LogMessage, Log = LogMessage, Debug = LogDebug, DEBUG = LogDebug,
};

public class DefaultLogger {
	/// <summary>
	/// Starting at LogNone means DefaultLogger prints nothing until set_log_level is called.
	/// </summary>
	static LogLevel s_log_level = LogLevel.LogNone;
	
	public static void set_log_level(LogLevel level) {
		Debug.Log("Replacing Native Logger level:"+s_log_level.ToString()+" with "+level.ToString());
		s_log_level = level;
	}
	
	public static void log_msg(LogLevel level, object message, UnityEngine.Object context = null) {		
		// Example: with the threshold at LogWarning (3), LogError (2) is printed through
		// Debug.LogError, while LogMessage (4) is dropped; LogNone on either side silences
		// everything.
		if((level > s_log_level) || (level == LogLevel.LogNone) || (s_log_level == LogLevel.LogNone)) {
			return;
		}
		
		switch(level) {
		
		case LogLevel.LogError:
			Debug.LogError(message, context);
			break;
		case LogLevel.LogWarning:
			Debug.LogWarning(message, context);
			break;
		// LogFatal and every level above LogWarning go to plain Debug.Log.
		default:
			Debug.Log(message, context);
			break;
		};
	}
	
}

public class NativeAndroidLogger {
	
	static UnityEngine.AndroidJavaObject s_plugin;

    static UnityEngine.AndroidJavaObject Instance 
	{
        get 
		{
            // The Java object is created on first use and then reused for every later call.
            if(NativeAndroidLogger.s_plugin == null) {    
                    NativeAndroidLogger.s_plugin = new UnityEngine.AndroidJavaObject("com.dalratec.NativeLogger");
            }
			return NativeAndroidLogger.s_plugin;
		}
	}
	
	public static void set_log_level(LogLevel level) {
		NativeAndroidLogger.Instance.CallStatic("set_log_level", (int)level);
	}
	
	public static void log_msg(LogLevel level, object message, UnityEngine.Object context = null) {
		// message must be non-null, since it is turned into text with ToString before the call.
		NativeAndroidLogger.Instance.CallStatic("log_msg", (int)level, message.ToString());
	}
}


public class NativeiOSLogger {
	
    /// <summary>
    /// "__Internal" binds to symbols linked into the app binary itself, as Unity requires on iOS.
    /// </summary>
    [DllImportAttribute("__Internal", EntryPoint="_set_log_level_")]
    static extern void _set_log_level_(int level);
	
    [DllImportAttribute("__Internal", EntryPoint="_log_msg_")]
    static extern void _log_msg_(int level, string message);
	    
	
	public static void set_log_level(LogLevel level) {
		_set_log_level_((int)level);
	}
	
	public static void log_msg(LogLevel level, object message, UnityEngine.Object context = null) {
		_log_msg_((int)level, message.ToString());
	}
}
