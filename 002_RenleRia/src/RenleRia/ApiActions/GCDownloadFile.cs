/*
 * Downloads one remote file with a plain GET and writes the bytes to a local path. Missing or
 * unusable arguments are reported at once to the missing-argument or failure listeners, using the
 * numeric codes below. The result of the download itself is reported later, through the manager's
 * callback queue, as a success or failure with a null payload.
 */
using System;
using System.IO;
using RenleRia.ApiActions.Internal;
using RenleRia.Net;
using RenleRia.Utility;

namespace RenleRia.ApiActions {
  public class GCDownloadFile : GCBaseAction {
    
    #region Local Convenience Constants
    public const int MISSING_REMOTE = 1;
    public const int MISSING_LOCAL = 2;

    public const int INVALID_LOCAL_PATH = 3;

    #endregion

		#region Convenience Constants
		protected const string TEMP_PREFIX = "_temp";
		#endregion

    #region Member Variables
    protected string m_remote_url = null;
    protected string m_local_path = null;
		protected bool m_downloaded = false; 
    #endregion

    public GCDownloadFile() {
    }

    #region Public Interface
    #region Public Properties
    /// <summary>
    /// Null or empty values are ignored, so once set the URL cannot be cleared.
    /// </summary>
    public string RemoteUrl {
      get { return m_remote_url; }
      set {
        if(!String.IsNullOrEmpty(value)) {
          m_remote_url = value;
        }
      }
    }

    public string LocalPath {
      get { return m_local_path; }
      set {
        if(!String.IsNullOrEmpty(value)) {
          m_local_path = value;
        }
      }
    }

    #endregion

    #endregion
    protected override GCHttpCall sub_run_action() {
      if(String.IsNullOrEmpty(m_remote_url)) {
        notify_missing_argument_listeners(MISSING_REMOTE);
        // A null call tells run_action not to connect, so the listener notified here is the only
        // report for this attempt.
        return null;
      }
      if(String.IsNullOrEmpty(m_local_path)) {
        notify_missing_argument_listeners(MISSING_LOCAL);
        return null;
      }
      try {
				// Used only as a validity check: GetFullPath throws for malformed paths, and its
				// result is discarded.
				Path.GetFullPath(m_local_path);
			} catch (Exception) {
				notify_failure_listeners(INVALID_LOCAL_PATH);
				return null;
			}
      
      return new GCHttpCall(m_remote_url, HttpMethods.GET, null);
    }

    protected override void sub_handle_callback(GCHttpCall response, int status_error) {
			DebugManager.log(LogLevel.LogDebug, "Enter sub_handle_callback for GCDownloadFile with repsonse:"+(response != null ? response.ToString() : "null")+" Status:"+status_error.ToString());
			if(response != null) {
				if(status_error == 0) {
					byte[] to_save = response.ResponseData;
					if(to_save != null) {	
							DebugManager.log(LogLevel.LogDebug, "Saving data");
							// m_downloaded becomes true only when there was no error status, the
							// response carried data and safe_save succeeded; when retries run out,
							// the call arrives here with a null response and leaves it false.
							if(FileUtils.safe_save(m_local_path, to_save)) {
							m_downloaded = true;	
						}
					}
				}
			}
			
			Manager.Instance.add_callback(this.do_queue_notification);
    }
    
    protected override void do_queue_notification() {
      if(m_downloaded) {
        notify_success_listeners(null);
      } else {
        notify_failure_listeners(null);
      }
    }
  }
}
