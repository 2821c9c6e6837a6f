/*
 * Offers the same three calls as the platform bridges, each doing nothing.
 */
using UnityEngine;
public class GCPluginUtilitiesDefault {

    public static void set_log_level(GCPluginUtilities.LOG_LEVEL level)
    {
    }

    public static void set_default_event_target(string target)
    {
    }
	
	public static void log_msg(GCPluginUtilities.LOG_LEVEL level,string message)
    {
    }
}
