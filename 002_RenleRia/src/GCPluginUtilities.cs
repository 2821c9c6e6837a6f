/*
 * Forwards every log-level, event-target and log-message call to both the Android and iOS bridges
 * in turn; each bridge checks the running platform itself, so at most one reaches native code.
 */
using UnityEngine;

public class GCPluginUtilities
{
    
    /// <summary>
    /// The bridges pass these as ints, VERBOSE as 0 through NONE as 4.
    /// </summary>
    public enum LOG_LEVEL
    {
        VERBOSE,
        DEBUG,
        WARNING,
        ERROR,
        NONE,
    }
    
    public enum BANNER_POSITION
    {
        BOTTOM,
        TOP,
    }
    
    public static void set_log_level(LOG_LEVEL level)
    {
        GCPluginUtilitiesAndroid.set_log_level(level);
        GCPluginUtilitiesiOS.set_log_level(level);
    }
    
    public static void set_default_event_target(string target)
    {
        GCPluginUtilitiesAndroid.set_default_event_target(target);
        GCPluginUtilitiesiOS.set_default_event_target(target);
    }
    
    public static void log_message(LOG_LEVEL level, string message)
    {
        GCPluginUtilitiesAndroid.log_msg(level,message);
        GCPluginUtilitiesiOS.log_msg(level,message);
    }
}
