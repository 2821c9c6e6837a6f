using System;
using System.IO;
using System.Globalization;
using UnityEngine;
using RenleRia.ApiActions.Internal;
using RenleRia.Net;
using RenleRia.Utility;

namespace RenleRia.ApiActions {
using File = System.IO.File; // RenleRia.File is the namespace of GCJsonFile, so File here means System.IO.File
/*
    Checks if a specified remote file is newer than a specified local file.  If so, the
    remote file should be downloaded to replace the local file.
*/
public class GCRemoteFileCheck : GCBaseAction {
    // possible error codes passed to the missing argument and failure events
    public const int MISSING_REMOTE = 1;    // remote file url hasn't been set
    public const int MISSING_LOCAL = 2;     // local file path hasn't been set
    public const int MISSING_LOCAL_FILE = 3;    // local file doesn't exist

    public const int PATH_IS_DIRECTORY = 4;     // Provided local path is actually a directory

    public const int INVALID_LOCAL_PATH = 5;    // Provided local path is invalid

    // values passed to the success event
    public const String MODIFIED = "true";
    public const String NOT_MODIFIED = "false";

    protected const String LAST_MOD_HEADER = "Last-Modified";

    private String m_remote_url = String.Empty;
    private String m_local_path = String.Empty;

    #region other vars
    private double m_local_mod_time;
    private double m_remote_mod_time;
    #endregion

    public GCRemoteFileCheck() {
    }
    #region setters and getters
    /// <summary>
    /// Null or empty values are ignored and the previous url is kept, so MISSING_REMOTE fires only
    /// if no url was ever set.
    /// </summary>
    public String RemoteUrl {
        get {return m_remote_url;}
        set {
            if(!String.IsNullOrEmpty(value)) {
                m_remote_url = value;
            }
        }
    }
    public String LocalPath {
        get { return m_local_path; }
        set {
            if(!String.IsNullOrEmpty(value)) {
                m_local_path = value;
            }
        }
    }
    #endregion
    /// <summary>
    /// Returning null sends no request. Every early exit here reports through the listeners
    /// instead, and a missing file skips the network call.
    /// </summary>
    protected override GCHttpCall sub_run_action() {
        //Check for values
        if ( String.IsNullOrEmpty(m_remote_url) )
        {
            DebugManager.log(LogLevel.LogDebug, "Missing remote url" );
            notify_missing_argument_listeners(MISSING_REMOTE);
            return null;
        }
        if ( String.IsNullOrEmpty(m_local_path) )
        {
            DebugManager.log(LogLevel.LogDebug, "Missing local path" );
            notify_missing_argument_listeners(MISSING_LOCAL);
            return null;
        }

        // Check if we can actually get a proper file path
        try {
            // The result is discarded; this only checks the path. Any exception it throws becomes
            // an INVALID_LOCAL_PATH failure.
            Path.GetFullPath(m_local_path);
        } catch (Exception) {
            notify_failure_listeners(INVALID_LOCAL_PATH);
            return null;
        }



        //Check if the file exist
        if( !File.Exists(m_local_path) ){
            //Absolutely need to download it!
            DebugManager.log(LogLevel.LogDebug, "No file so direct download for path:"+m_local_path);
            
            // Setting local 0 and remote 1 makes do_queue_notification report MODIFIED, so a
            // missing local file always calls for a download.
            m_local_mod_time = 0;
            m_remote_mod_time = 1;

            do_queue_notification();
            return null;
        }

        // Check if it is a directory
        FileAttributes fa = File.GetAttributes(m_local_path);
        if((fa & FileAttributes.Directory) == FileAttributes.Directory) {
            DebugManager.log(LogLevel.LogDebug, "Path is to directory");
            notify_failure_listeners(PATH_IS_DIRECTORY);
            return null;
        }


        //Get time of mod from local and remote paths
        DateTime local = File.GetLastWriteTimeUtc(m_local_path);
        // The remote time goes through the same conversion, so the two values can be compared
        // directly.
        m_local_mod_time = DateTimeUtils.get_timestamp_from_epoch_double(local);

        // Do an HTTP HEAD to the remote path
        GCHttpCall ghc = new GCHttpCall(m_remote_url, HttpMethods.HEAD, null);

        // A HEAD request returns headers only; sub_handle_callback reads Last-Modified from it.
        return ghc;
    }

    protected override void sub_handle_callback(GCHttpCall response, int status_error) {
        DebugManager.log(LogLevel.LogDebug, "Entered sub_handle_callback for GCRemoteFileCheck with response:"+(response == null ? "null" : response.ToString())+" Status:"+status_error);
        if(response == null || status_error != 0) {
            // No network connection, consider the two files to be the same
            m_local_mod_time = 0;
            // Equal times make do_queue_notification report NOT_MODIFIED, so a failed or empty
            // response never asks for a download.
            m_remote_mod_time = 0;
        } else {
            DebugManager.log(LogLevel.LogDebug, "Checking mod times");
            
            //Parse the response and get the last modified time
            String mod_str = null;
            mod_str = response.ResponseHeader(LAST_MOD_HEADER);
            DebugManager.log(LogLevel.LogDebug, "Modified Header:"+mod_str);

            //parse it into a DateTime object
            DateTime remote;
            if(DateTime.TryParse(mod_str, CultureInfo.InvariantCulture, DateTimeStyles.None, out remote)) {
                //Get m_remote_mod_time from Date
                m_remote_mod_time = DateTimeUtils.get_timestamp_from_epoch_double(remote);
            } else {
                // Unreadable header, consider the two files to be the same
                m_local_mod_time = 0;
                m_remote_mod_time = 0;
            }
        }

        DebugManager.log(LogLevel.LogDebug, "Queueing callback");
        // Listeners are notified through the Manager's callback queue, not directly from this
        // handler.
        Manager.Instance.add_callback(do_queue_notification);
    }

    protected override void do_queue_notification() {
        DebugManager.log(LogLevel.LogDebug, "Entered do_queue_notification");
        DebugManager.log(LogLevel.LogDebug, "Local:"+m_local_mod_time+" Remote:"+m_remote_mod_time);

        // Only a strictly newer remote time reports MODIFIED; equal times report NOT_MODIFIED.
        if(m_local_mod_time < m_remote_mod_time) {
            notify_success_listeners(MODIFIED);
        } else {
            notify_success_listeners(NOT_MODIFIED);
        }
    }
}
}
