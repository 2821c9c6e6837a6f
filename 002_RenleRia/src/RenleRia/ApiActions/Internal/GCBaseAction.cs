/*
 * Base class for server actions, built as a template. run_action asks the subclass for an HTTP
 * call through sub_run_action, connects it, and sends both success and failure of the call into
 * handle_callback. A status of 599 puts the action back into the manager's waiting set, and
 * rerun_action retries it after a wait until a retry limit is reached. Every other response goes
 * to sub_handle_callback, and subclasses report results through the three listener groups, usually
 * deferred via queue_notification.
 */
using System;
using RenleRia.Utility;
using RenleRia.Net;

namespace RenleRia.ApiActions.Internal {
  public class GCBaseAction {
    
    #region Convenience Constants
    /// <summary>
    /// Return codes of rerun_action, telling its caller whether to drop the action, leave it
    /// waiting, or count it as run again.
    /// </summary>
    public const short REMOVE_ACTION = -1;
    public const short NO_ACTION = 0;
    public const short RUN_ACTION = 1;

    protected const double DEFAULT_RETRY_WAIT_TIME = 20;
    protected const int DEFAULT_MAX_RETRIES = 5;
    #endregion
    
    #region Private member variables
    private Action<GCBaseAction, object> m_success_listeners = null;
    private Action<GCBaseAction, object> m_failure_listeners = null;
    private Action<GCBaseAction, object> m_missing_argument_listeners = null;
    protected int m_retry_count;
    protected bool m_requeued = false;
    #endregion

    #region Protected member variables
    /// <summary>
    /// Copied straight from the manager without going through the ServerBaseUrl setter, so no
    /// trailing slash is added to this starting value.
    /// </summary>
    protected string m_server_url = Manager.ServerBaseUrl;
    protected int m_max_retries = DEFAULT_MAX_RETRIES;
    protected DateTime m_last_try = DateTime.Now;
    protected double m_retry_wait_time = DEFAULT_RETRY_WAIT_TIME;
    #endregion

    #region Public Properties
    public string ServerBaseUrl {
      get { return m_server_url; }
      set { 
        if(!String.IsNullOrEmpty(value)) {
          m_server_url = value; 
          // Example: "base" is stored as "base/", a value already ending in "/" is kept as is, and
          // null or empty input leaves the current value.
          if(!m_server_url.EndsWith("/")) {
            m_server_url += "/";
          }
        }
      }			
    }
    #endregion

    #region Public interface
    public void add_success_listener(Action<GCBaseAction, object> the_listener) {
      m_success_listeners += the_listener;
    }

    public void remove_success_listener(Action<GCBaseAction, object> the_listener) {
      m_success_listeners -= the_listener;
    }

    public void notify_success_listeners(object the_object) {
      // Multicast delegate: every added listener runs in the order it was added, and with none
      // added nothing happens.
      if(m_success_listeners != null) m_success_listeners(this, the_object);
    }

    public void add_failure_listener(Action<GCBaseAction, object> the_listener) {
      m_failure_listeners += the_listener;
    }

    public void remove_failure_listener(Action<GCBaseAction, object> the_listener) {
      m_failure_listeners -= the_listener;
    }

    public void notify_failure_listeners(object the_object) {
      if(m_failure_listeners != null) m_failure_listeners(this, the_object);
    }

    public void add_missing_argument_listener(Action<GCBaseAction, object> the_listener) {
      m_missing_argument_listeners += the_listener;
    }
    
    public void remove_missing_argument_listener(Action<GCBaseAction, object> the_listener) {
      m_missing_argument_listeners -= the_listener;
    }
    
    public void notify_missing_argument_listeners(object the_object) {
      if(m_missing_argument_listeners != null) m_missing_argument_listeners(this, the_object);      
    }
    #endregion

    #region Internal interface

    protected void handle_callback(GCHttpCall response) {      
      // The action is taken out of the manager's running set on every response, success or
      // failure, before the status is checked.
      Manager.Instance.remove_request_from_running(this);
      m_requeued = false;
      if(response.ResponseStatus == 599) {
        // Resetting m_last_try restarts the retry clock, so rerun_action waits m_retry_wait_time
        // seconds from this moment.
        m_last_try = DateTime.Now;
        Manager.Instance.add_request_to_waiting(this);
        m_requeued = true;
        return;
      }
      // Every other status, HTTP errors included, is passed on with status_error 0, leaving the
      // status check to the subclass.
      sub_handle_callback(response, 0);
    }

    public void run_action() {
      GCHttpCall call = sub_run_action();

      if(call == null) {
        // The call will notify the calling back if it fails to set up
        return;
      }
      call.add_failure_listener(handle_callback);
      call.add_success_listener(handle_callback);
      call.connect();
    }

    protected void queue_notification() {
      Manager.Instance.add_callback(do_queue_notification);
    }

    public virtual short rerun_action() {
      // Example with the defaults: after five reruns m_retry_count is 5, so the next call hands
      // the subclass a final null response with status 599 and returns REMOVE_ACTION.
      if(m_retry_count >= m_max_retries) {
        sub_handle_callback(null, 599);
        return REMOVE_ACTION;
      }
      DateTime now = DateTime.Now;
      double diff = now.Subtract(m_last_try).TotalSeconds;
      // A call within 20 seconds (by default) of the last 599 returns NO_ACTION and changes
      // nothing.
      if(diff < m_retry_wait_time) {
        return NO_ACTION;
      }
      run_action();
      m_retry_count++;
      return RUN_ACTION;
    }
		
		protected virtual void do_queue_notification() {
			DebugManager.log(LogLevel.LogError, "Action didn't override do_queue_notification. Action="+this.GetType().Name);
		}
		
		protected virtual void sub_handle_callback(GCHttpCall response, int status_error) {
			DebugManager.log(LogLevel.LogError, "Action didn't override sub_handle_callback. Action="+this.GetType().Name);
		}

		protected virtual GCHttpCall sub_run_action() {
			DebugManager.log(LogLevel.LogError, "Action didn't override sub_run_action. Action="+this.GetType().Name);
			return null;
		}
	

    #endregion
  }
}
