/*
 * Fetches a settings list from the server. prep_action puts a "config" object holding the current
 * UTC epoch timestamp into the request body and points the request at the server URL plus "/game".
 * On success, the response data must be a table whose "config" entry is a table whose "settings"
 * entry is a list. Only that inner list goes on to the base success handler. Any break in that
 * shape is reported as MalformedJSON through the base failure handler.
 */
using System;
using System.Collections;
using UnityEngine;
using RenleRia.Net;
using RenleRia.Utility;
using RenleRia.Errors;

namespace RenleRia.ApiActions.Internal
{
	public class GCSSettingsAction : GCBaseApiRequestAction
	{
        private const String TIMESTAMP_KEY = "timestamp";
        private const String CONFIG_KEY = "config";
        private const String SETTINGS_KEY = "settings";

        // Path to append to the server url for the settings request
        private const String CONFIG_PATH = "/game";

        private bool m_config_path_appended = false;
		
		public GCSSettingsAction ()
		{

		}

		protected override void prep_action() {
            //Create json body
            Hashtable ht = new Hashtable();
            ht.Add(TIMESTAMP_KEY, DateTimeUtils.get_epoch_utc_timestamp());
            m_body[CONFIG_KEY] = ht;

            // "/game" is appended only once per instance, even when the action reruns.
            if (!m_config_path_appended) {
                m_server_url += CONFIG_PATH;
                m_config_path_appended = true;
            }
            DebugManager.log(LogLevel.LogDebug, "Settings URL:"+m_server_url);
		}

        /// <summary>
        /// Example: {"config": {"settings": [a, b]}} passes [a, b] on, while {"config": {}} stops
        /// at the settings-key check.
        /// </summary>
        protected override void sub_callback_success(object data, GCHttpCall response) {
            Hashtable table = data as Hashtable;
            if( table == null) {
                DebugManager.log(LogLevel.LogError, "data was not a hashtable for SSettingsAction");
                // These calls go straight to the base handler, skipping this class's override, so
                // malformed data never logs "Hit failure".
                base.sub_callback_failure(GCErrorCodes.MalformedJSON, response);
                return;
            }

            //Parse out unique data that we care about
            if( !table.ContainsKey(CONFIG_KEY) ) {
                DebugManager.log(LogLevel.LogError, "config key missing for SSettingsAction");
                base.sub_callback_failure(GCErrorCodes.MalformedJSON, response);
                return;
            }
            //Save object
            table = table[CONFIG_KEY] as Hashtable;
            if( table == null) {
                DebugManager.log(LogLevel.LogError, "cData was not a hashtable for SSettingsAction");
                base.sub_callback_failure(GCErrorCodes.MalformedJSON, response);
                return;
            }

            if( !table.ContainsKey(SETTINGS_KEY) ) {
                DebugManager.log(LogLevel.LogError, "settings key missing for SSettingsAction");
                base.sub_callback_failure(GCErrorCodes.MalformedJSON, response);
                return;
            }
            // The "as" cast gives null for any non-list value, including a JSON null, so those
            // cases fail here too.
            ArrayList list = table[SETTINGS_KEY] as ArrayList;
            if( list == null ) {
                DebugManager.log(LogLevel.LogError, "lsettings was not a ArrayList for SSettingsAction");
                base.sub_callback_failure(GCErrorCodes.MalformedJSON, response);
                return;
            }
            base.sub_callback_success(list, response);
        }

        /// <summary>
        /// Adds only a debug log before the base failure handling.
        /// </summary>
        protected override void sub_callback_failure(object error, GCHttpCall response) {
            DebugManager.log(LogLevel.LogDebug, "Hit failure for GCSettingsAction");
            base.sub_callback_failure(error, response);
        }
	}
}
