/*
 * Runs the boot loading screen: it asks for Android permissions one at a time, then animates a
 * "Loading" label while it waits for an advertiser ID, a network connection, an account login and
 * a remote variable download, and finally loads the main scene. Control moves through event
 * callbacks and coroutines. Permission results re-enter the permission loop until its queue is
 * empty, the advertiser ID event starts login, and the login event starts two coroutines: one
 * waits for the downloads and one ends the wait after a timeout. Static flags shared by these keep
 * the metrics and the scene load from running twice and stop the polling loops. Before the scene
 * loads, a GDPR prompt may have to be accepted first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using Debug = UnityEngine.Debug;

using UnityEngine;
using UnityEngine.SceneManagement;

using CyleBex;
using CyleBex.NativeUtilities;


public class Loading : MonoBehaviour {
	#region Consts
	/// <summary>
	/// Save key for how many times the user has denied coarse location, read and written through
	/// SaveSystemHelper so the count carries across launches.
	/// </summary>
	private const string USER_DENIED_PERMISSION_ACCESS_COARSE_LOCATION_COUNT_KEY = "Loading::UserDeniedPermissionAccessCoarseLocationCount";

	// Text defaults.
	private const string LOADING_TEXT = "Loading";
	private const string LOADING_TEXT_APPENDIX = ".";
	private const int NUM_LOADING_APPENDIX = 3;
	private const float APPENDIX_WAIT_TIME = 0.3f;

	/// <summary>
	/// After two recorded denials the coarse location prompt is skipped. For example, a denial on
	/// each of two launches stores 2, which meets this limit.
	/// </summary>
	private const int USER_DENIED_PERMISSION_ACCESS_COARSE_LOCATION_LIMIT = 2;
	#endregion

	// Serialized Inspector Data
	[SerializeField] TextMesh m_loading_text;
	[SerializeField] GameObject[] m_seasonal_content_themes;

	// Editor data
	[SerializeField] private string m_scene_to_load = "Main";
	/// <summary>
	/// Seconds since s_started_at after which timeout_leanplum_call stops waiting for the variable
	/// download.
	/// </summary>
	[SerializeField] private int m_var_loaded_timeout = 15;
	/// <summary>
	/// Longest wait in seconds for a network connection before login is tried anyway.
	/// </summary>
	[SerializeField] private int m_network_connected_timeout = 3;

	private Queue<AndroidDangerousPermissions> m_pending_android_permissions = new Queue<AndroidDangerousPermissions>();

	private static bool s_timeout_called;
	private static bool s_metric_called;
	private static DateTime s_started_at;
	private static DateTime s_ended_at;
	public static TimeSpan VariableDownloadTime{ get; private set; }

	public static bool LoadingSceneShown{ get; private set; }

	private static bool s_main_scene_loaded;

	// Threading vars
	private static Thread s_main_thread;
	/// <summary>
	/// Set by the download listener and compared with s_main_thread to report a thread metric.
	/// </summary>
	private static Thread s_downloads_thread;

	/// <summary>
	/// Static copy of the inspector array so the static download listener can reach the theme
	/// objects.
	/// </summary>
	private static GameObject[] s_static_seasonal_content_themes;

	private static int s_user_denied_permission_access_coarse_location_count;

	#region Unity Functions
	/// <summary>
	/// Records the main thread here so it can later be compared with the thread the download
	/// callback runs on.
	/// </summary>
	void Awake() {
		StopwatchHelper.Start("Total time to first draw call");
		if (Debug.isDebugBuild) {
			DebugManager.LogLevel = LogLevel.Info;
		}
		ErrorDisplay.Instance.initialize();
		s_main_thread = Thread.CurrentThread;

		s_static_seasonal_content_themes = m_seasonal_content_themes;
	}

	[Conditional("UNITY_EDITOR")]
	void validity_checks (){
		if (m_loading_text == null){
			Debug.LogError("TextMesh not hooked up!", this);
		}

		if (m_seasonal_content_themes == null){
			Debug.LogError("No seasonal content graphics hooked up!", this);
		}
	}

	void Start() {
		LoadingSceneShown = true;
		m_loading_text.text = LOADING_TEXT;

		if (Debug.isDebugBuild) {
			m_pending_android_permissions.Enqueue(AndroidDangerousPermissions.READ_EXTERNAL_STORAGE);
		}
			
		m_pending_android_permissions.Enqueue(AndroidDangerousPermissions.ACCESS_COARSE_LOCATION);
		request_pending_android_permission();
	}


	#endregion


	/// <summary>
	/// Walks the queue from the front. Granted permissions are dropped, and coarse location is also
	/// dropped once its stored denial count reaches the limit. Any other entry stops the walk. If
	/// the queue is empty, loading starts; otherwise the front entry is requested and its result
	/// callback calls back in here.
	/// </summary>
	private void request_pending_android_permission() {
		// Handlers are removed on every entry so re-entering from a callback never leaves them
		// subscribed twice.
		NativeUtilitiesCallbackManager.OnRequestPermissionsResultGranted -= on_request_permissions_result_granted_listener;
		NativeUtilitiesCallbackManager.OnRequestPermissionsResultDenied -= on_request_permissions_result_denied_listener;

		while (m_pending_android_permissions.Count > 0) {
			AndroidDangerousPermissions permission = m_pending_android_permissions.Peek();
			if (DeviceUtilities.is_permission_granted(permission)) {
				m_pending_android_permissions.Dequeue();
			} else if (permission == AndroidDangerousPermissions.ACCESS_COARSE_LOCATION) {
				// Reread from storage each time so that denials from earlier launches count toward
				// the limit.
				s_user_denied_permission_access_coarse_location_count = SaveSystemHelper.get_int(USER_DENIED_PERMISSION_ACCESS_COARSE_LOCATION_COUNT_KEY, 0);
				if (s_user_denied_permission_access_coarse_location_count >= USER_DENIED_PERMISSION_ACCESS_COARSE_LOCATION_LIMIT) {
					m_pending_android_permissions.Dequeue();
				} else {
					break;
				}
			} else {
				break;
			}
		}

		if (m_pending_android_permissions.Count <= 0) {
			start_loading();
		} else {
			NativeUtilitiesCallbackManager.OnRequestPermissionsResultGranted += on_request_permissions_result_granted_listener;
			NativeUtilitiesCallbackManager.OnRequestPermissionsResultDenied += on_request_permissions_result_denied_listener;
			// Dequeued before the request, so the next pass starts at the following permission
			// whether this one is granted or denied.
			DeviceUtilities.check_and_request_permission(m_pending_android_permissions.Dequeue());
		}	
	}

	private void on_request_permissions_result_granted_listener(AndroidDangerousPermissions permission) {
		request_pending_android_permission();
	}

	/// <summary>
	/// Only coarse location denials are counted; the saved count decides whether later launches ask
	/// again.
	/// </summary>
	private void on_request_permissions_result_denied_listener(AndroidDangerousPermissions permission) {
		if (permission == AndroidDangerousPermissions.ACCESS_COARSE_LOCATION) {
			s_user_denied_permission_access_coarse_location_count++;
			SaveSystemHelper.set_int(USER_DENIED_PERMISSION_ACCESS_COARSE_LOCATION_COUNT_KEY, s_user_denied_permission_access_coarse_location_count);
		}
		request_pending_android_permission();
	}

	private void start_loading() {
		StopwatchHelper.Start();
		s_started_at = GCDateTime.UtcNow;
		CoroutineManager.Instance.start_coroutine(new object(), "loading_coroutine", loading_coroutine());
		// Login begins from the advertiser ID event rather than here, so it waits for that ID.
		DeviceUtilities.OnAdvertiserIDObtained += (string id) =>{
			CoroutineManager.Instance.start_coroutine(new object(), "login_coroutine", login_coroutine());
		};
		StopwatchHelper.Stop();
	}

	private IEnumerator login_coroutine() {
		StopwatchHelper.Start();

		// Counts down by frame time, so the loop ends after about m_network_connected_timeout
		// seconds even with no connection.
		float timeout = m_network_connected_timeout;
		while (timeout > 0f && !NetworkStateManager.isConnected){
			yield return null;
			timeout -= Time.deltaTime;
		}

		AccountsManagerCoinDozer.on_account_login_event += on_account_login_listener;
		AccountsManagerCoinDozer.login();

		StopwatchHelper.Stop();
	}

	private void on_account_login_listener(bool success){
		// Unsubscribes itself so it acts on one login result. Both coroutines start whatever the
		// success value is.
		AccountsManagerCoinDozer.on_account_login_event -= on_account_login_listener;
		AccountsManagerCoinDozer.on_variable_downloads_complete_event += on_variable_downloads_complete_listener;
		CoroutineManager.Instance.start_coroutine(new object(), "leanplum_waiter", leanplum_waiter());
		CoroutineManager.Instance.start_coroutine(new object(), "timeout_leanplum_call", timeout_leanplum_call());
	}

	/// <summary>
	/// Coroutine to add dots to the loading screen until we start loading up the main scene.
	/// </summary>
	/// <returns>An IEnumerator passed to Coroutiner.StartCoroutine.</returns>
	private IEnumerator loading_coroutine() {
		// Ends once load_scene sets the flag.
		while (!s_main_scene_loaded) {
			// Adds one dot every 0.3 seconds, three times, then resets, so each cycle takes about
			// 0.9 seconds.
			for (int i = 0; i < NUM_LOADING_APPENDIX; ++i) {  // start the dots at "Loading."
				yield return new WaitForSeconds(APPENDIX_WAIT_TIME);
				if (m_loading_text != null) {
					m_loading_text.text += LOADING_TEXT_APPENDIX;
				}
			}

			if (m_loading_text != null) {
				m_loading_text.text = LOADING_TEXT;  // reset to just "Loading"
			}
		}
	}

	/// <summary>
	/// Load the main scene up. Will skip if it is already loaded or loading.
	/// </summary>
	private void load_scene() {
		StopwatchHelper.Start();
		// The flag keeps this to one LoadScene call, because both the waiter and the timeout paths
		// can lead here through gdpr_verification.
		if (!s_main_scene_loaded) {
			s_main_scene_loaded = true;
			SceneManager.LoadScene(m_scene_to_load);
		}
		StopwatchHelper.Stop();
	}

	/// <summary>
	/// Changes scenes when LeanPlum variables are downloaded and not currently changing scenes.
	/// </summary>
	private IEnumerator leanplum_waiter() {
		// Polls once a second; the one pass that reports the metrics sets s_metric_called and ends
		// the loop.
		while (!s_metric_called) {
			if (s_downloads_finished && !s_metric_called) {
				s_metric_called = true;
				s_ended_at = GCDateTime.UtcNow;
				TimeSpan total_bootup_time = s_ended_at.Subtract(s_started_at);

				Dictionary<string, string> event_parameters = new Dictionary<string, string> {
					{"Source", "LeanPlum"},
				};
				event_parameters["Type"] = "VariableDownloadComplete";
				// Download time is measured up to the listener call, while total bootup is
				// measured up to this poll, which can be up to a second later.
				event_parameters["Count"] = VariableDownloadTime.TotalSeconds.ToString();
				Metrics.track_event(new MetricEventData("Plugins", "Performance", event_parameters));

				// The extra metric is sent only when the download callback ran on a different
				// thread from the one captured in Awake.
				if (s_main_thread != s_downloads_thread) {
					event_parameters["Type"] = "VariableDownloadThreadError";
					event_parameters["Count"] = total_bootup_time.TotalSeconds.ToString();
					Metrics.track_event(new MetricEventData("Plugins", "Performance", event_parameters));
				}

				event_parameters["Type"] = "FullBootupComplete";
				event_parameters["Count"] = total_bootup_time.TotalSeconds.ToString();
				Metrics.track_event(new MetricEventData("Plugins", "Performance", event_parameters));

				StopwatchHelper.Stop("Loading LeanPlum variables");

				gdpr_verification();
			}

			yield return new WaitForSeconds(1f);
		}
	}

	private void gdpr_verification() {
		// With the prompt enabled, loading waits for OnGDPRPermissionObtained; otherwise the scene
		// loads at once.
		if (ABVariables.GDPR_PROMPT_ENABLED.Value) {
			TermsOfServiceManager.OnGDPRPermissionObtained += on_gdpr_prompt_resolved;
		}
		
		else {
			load_scene();
		}
	}

	private void on_gdpr_prompt_resolved(bool is_prompt_accepted) {
		TermsOfServiceManager.OnGDPRPermissionObtained -= on_gdpr_prompt_resolved;

		if (is_prompt_accepted) {
			load_scene();
		}
		else {
			// A refusal schedules another gdpr_verification, which subscribes again, so the scene
			// loads only after the user accepts.
			GameHelper.wait_to_call(this, gdpr_verification);
		}
	}

	private static void on_variable_downloads_complete_listener() {
		VariableDownloadTime = GCDateTime.UtcNow.Subtract(s_started_at);
		Debug.Log("Load Time: Leanplum Download Complete: " + VariableDownloadTime);
		s_downloads_thread = Thread.CurrentThread;
		ABTestManager.OnDownloadsFinished -= on_variable_downloads_complete_listener;
		// Both waiting coroutines poll this flag.
		s_downloads_finished = true;
		turn_on_seasonal_graphics();
	}
		
	private static void turn_on_seasonal_graphics() {


		// Returns early when the feature is off or no themes were assigned in Awake.
		if (!ABVariables.SEASONAL_CONTENT_ENABLED.Value || s_static_seasonal_content_themes == null){
			return;
		}
		int seasonal_content_detail = ABVariables.SEASONAL_CONTENT_DETAILS_THEME.Value;
		DateTime seasonal_content_start;
		// If parsing fails, TryParse leaves DateTime.MinValue. A bad start date places no lower
		// limit on the window. A bad end date puts the end in the past, so nothing is shown.
		if(!DateTime.TryParse(ABVariables.SEASONAL_CONTENT_DETAILS_START_DATE.Value, out seasonal_content_start)){
		}

		DateTime seasonal_content_end;
		if(!DateTime.TryParse(ABVariables.SEASONAL_CONTENT_DETAILS_END_DATE.Value, out seasonal_content_end)){
		}

		// For example, theme 1 with three themes and now between the dates activates the second
		// object. A value of -1 means no theme.
		if (s_static_seasonal_content_themes.Length > seasonal_content_detail && seasonal_content_detail != -1 && GCDateTime.Now >= seasonal_content_start && GCDateTime.Now <= seasonal_content_end) {
			UnityEngine.GameObject seasonal_content_graphics = s_static_seasonal_content_themes[seasonal_content_detail];
			if (seasonal_content_graphics != null) {
				seasonal_content_graphics.SetActive(true);	
			}
		}
	}

	// If we have been trying to connect for a while, can't connect fast default to internal content.
	private IEnumerator timeout_leanplum_call() {
		// Stops once the downloads finish or after the single timeout metric. On either exit
		// gdpr_verification runs, so this coroutine can also lead to the scene load.
		while (!s_downloads_finished && !s_timeout_called) {
			DateTime now = GCDateTime.UtcNow;
			TimeSpan seconds = now.Subtract(s_started_at);
			// Checked once a second, so with the default of 15 the timeout fires on the first
			// check past 15 seconds.
			if (seconds.TotalSeconds > m_var_loaded_timeout) {
				s_ended_at = now;
				s_timeout_called = true;
				Metrics.track_event(new MetricEventData("VariableDownloadTimeout", "Performance", "LeanPlum", new Dictionary<string, string> {{"Count", seconds.TotalSeconds.ToString()}}));
			} else {
				yield return new WaitForSeconds(1);
			}
		}
		gdpr_verification();
	}

	/// <summary>
	/// Set only by the download listener. Being static, it keeps its value for as long as the class
	/// stays loaded.
	/// </summary>
	private static bool s_downloads_finished = false;
}
