/*
 * Filters log messages by severity and by zone before sending them to matching native functions in
 * the renleria library. A message passes when its level is at or below LogLevel. Then, if it has a
 * zone, that zone must be in the allow list when the list is non-empty, and it must not be in the
 * disallow list. Setting LogLevel also pushes the level to the native side. The zone lists are
 * shared static state, and adding a zone never creates a duplicate.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace RenleRia.Utility
{
	public class GCLogging
	{
		/// <summary>
		/// Ordered so that a higher value lets more through; Off, being 0, drops every message,
		/// since each logging method asks for at least General_Critical.
		/// </summary>
		public enum Levels
        {
            Off = 0,
            General_Critical,
            Error_Warning,
            Debug,
            Trace
        }
        #region Native Binding
        [DllImport ("renleria", EntryPoint="_renleria_set_log_level")]
        static private extern void _renleria_set_log_level( short level);

        [DllImport ("renleria", EntryPoint="_renleria_get_log_level")]
        static private extern short _renleria_get_log_level();

        [DllImport ("renleria", EntryPoint="_renleria_log_general")]
        static private extern void _renleria_log_general( string message);

        [DllImport ("renleria", EntryPoint="_renleria_log_critical")]
        static private extern void _renleria_log_critical( string message);

        [DllImport ("renleria", EntryPoint="_renleria_log_error")]
        static private extern void _renleria_log_error( string message);

        [DllImport ("renleria", EntryPoint="_renleria_log_warning")]
        static private extern void _renleria_log_warning( string message);

        [DllImport ("renleria", EntryPoint="_renleria_log_debug")]
        static private extern void _renleria_log_debug( string message);

        [DllImport ("renleria", EntryPoint="_renleria_log_trace")]
        static private extern void _renleria_log_trace( string message);
        #endregion

        protected static List<string> s_allow_zones = new List<string>();
        protected static List<string> s_disallow_zones = new List<string>();
        /// <summary>
        /// The initial threshold admits only general and critical messages until LogLevel is set.
        /// </summary>
        protected static Levels s_log_level = Levels.General_Critical;
		public static Levels LogLevel
        {
            get { return s_log_level;}
            // Stores the value for C# filtering and sends it, cast to short, to the native logger.
            set {  s_log_level = value; 
                _renleria_set_log_level( (short)value);
                }
        }

        public static void add_allowed_zone( string zone_name)
        {
            // The Contains check keeps each zone name at most once, so a single remove clears it
            // fully.
            if (s_allow_zones.Contains(zone_name))
            {
                return;
            }
            s_allow_zones.Add(zone_name);
        }

        public static void remove_allowed_zone( string zone_name)
        {
            if (!s_allow_zones.Contains(zone_name))
            {
                return;
            }
            s_allow_zones.Remove(zone_name);
        }

        public static void clear_all_allowed( string zone_name)
        {
            s_allow_zones.Clear();

        }

        public static void add_disallowed_zone(string zone_name)
        {
            if (s_disallow_zones.Contains(zone_name))
            {
                return;
            }
            s_disallow_zones.Add(zone_name);
        }

        public static void remove_disallowed_zone(string zone_name)
        {
            if (!s_disallow_zones.Contains(zone_name))
            {
                return;
            }
            s_disallow_zones.Remove(zone_name);
        }

        public static void clear_all_disallowed(string zone_name)
        {
            s_disallow_zones.Clear();

        }

        protected static bool ignore_log( Levels level, string zone)
        {
            // Example: with LogLevel at Error_Warning (2), a Debug (3) message gives 2 < 3 and is
            // dropped, while an Error_Warning message moves on to the zone checks.
            if (s_log_level < level)
            {
                return true;
            }

            // Messages without a zone skip both zone lists and depend only on the level.
            if (zone == null)
            {
                return false;
            }

            // An empty allow list means any zone is allowed; a non-empty one admits only listed
            // zones, and a listed zone can still be blocked by the disallow list below.
            if (s_allow_zones.Count > 0)
            {
                if (!s_allow_zones.Contains(zone))
                {
                    return true;
                }
            }

            if (s_disallow_zones.Count > 0)
            {
                if (s_disallow_zones.Contains(zone))
                {
                    return true;
                }
            }
            return false;
        }

		public static void log_general(string message, string zone=null)
		{
            if (!ignore_log(Levels.General_Critical,zone))
            {
                // A null zone concatenates as an empty string, giving a prefix of just ":C#:";
                // general and critical messages share one level but go to separate native
                // functions.
                _renleria_log_general(zone + ":C#:" + message);
            }
		}

		public static void log_critical(string message,string zone = null)
		{
			if (!ignore_log(Levels.General_Critical,zone))
            {
			    _renleria_log_critical(zone + ":C#:" + message);
            }
		}

		public static void log_error(string message,string zone = null)
		{
			// Errors and warnings both need LogLevel at Error_Warning or higher.
			if (!ignore_log(Levels.Error_Warning,zone))
            {
                _renleria_log_error(zone + ":C#:" + message);
            }
		}

		public static void log_warning(string message,string zone = null)
		{
			if (!ignore_log(Levels.Error_Warning,zone))
            {
                _renleria_log_warning(zone + ":C#:" + message);
            }
		}
		
		public static void log_debug(string message,string zone = null)
		{
			if (!ignore_log(Levels.Debug,zone))
            {
                _renleria_log_debug(zone + ":C#:" + message);
            
            }
		}
		
		public static void log_trace(string message,string zone = null)
		{
			if (!ignore_log(Levels.Trace,zone))
            {
                _renleria_log_trace(zone + ":C#:" + message);
            
            }
		}
		
	}
}
