using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using RenleRia;
using RenleRia.ApiActions;
using RenleRia.ApiActions.Internal;
using RenleRia.Utility;
using UnityEngine;

/// <summary>
/// Downloads the game's asset bundles from the maker's content server (CONTENT_PATH on the api server) into a cache
/// folder, and loads and unloads the bundles found there. The server's manifest (manifest.json: its version and each
/// bundle's version) tells which bundles exist; it is fetched again when the server's copy is newer than the cached
/// one (GCRemoteFileCheck, then GCDownloadFile), and the system is ready once a manifest is had. A bundle is fetched
/// with GCDownloadFile; only bundles that the manifest lists are asked for. The manager makes its own object on first
/// use, like the maker's other plug-in components.
/// </summary>
public class DownloadManager : MonoBehaviour
{
	/// <summary>
	/// Why a download failed.
	/// </summary>
	public enum ErrorStatus
	{
		/// <summary>The download did not complete, e.g. for want of a connection.</summary>
		DEFAULT_ERROR,
		/// <summary>The bundle could not be written to disk.</summary>
		DISK_ERROR,
		/// <summary>The device has too little free space for the bundle.</summary>
		LOW_SPACE,
		/// <summary>The bundle was built for another version of the app.</summary>
		ROLE_CHANGE,
		/// <summary>Bundle caching could not be turned on.</summary>
		CACHING_ENABLED_FAILED
	}

	private const string OBJECT_NAME = "DownloadManager";
	private const string CACHE_FOLDER_NAME = "bundles";
	private const string BUNDLE_EXTENSION = ".bundle";
	private const string CONTENT_PATH = "/content/";
	private const string MANIFEST_FILE_NAME = "manifest.json";
	private const string MANIFEST_VERSION_KEY = "version";
	private const string MANIFEST_BUNDLES_KEY = "bundles";

	private static DownloadManager s_instance = null;

	/// <summary>Raised with the bundle id and the reason when a download fails.</summary>
	public static event Action<string, ErrorStatus> on_bundle_download_failed_event;

	/// <summary>Raised with the bundle id when a download completes.</summary>
	public static event Action<string> on_bundle_download_succeeded_event;

	/// <summary>Raised with the bundle id when a bundle could not be loaded.</summary>
	public static event Action<string> on_bundle_load_failed_event;

	/// <summary>Raised with the bundle id and the bundle when a bundle was loaded.</summary>
	public static event Action<string, AssetBundle> on_bundle_load_succeeded_event;

	/// <summary>Raised when a newer manifest has been downloaded.</summary>
	public static event Action on_new_manifest_downloaded_event;

	/// <summary>Raised when initialization ends with a manifest: the system is ready.</summary>
	public static event Action on_system_ready_event;

	/// <summary>Raised when initialization ends without a manifest.</summary>
	public static event Action on_system_init_failed_event;

	/// <summary>
	/// The ids of the bundles the manifest lists; empty while no manifest has been downloaded.
	/// </summary>
	public List<string> available_bundle_ids = new List<string>();

	/// <summary>
	/// The ids of the bundles in the cache folder, as found by initialize.
	/// </summary>
	public List<string> cached_bundle_ids = new List<string>();

	private Dictionary<string, AssetBundle> m_loaded_bundles = new Dictionary<string, AssetBundle>();

	private Dictionary<string, long> m_bundle_versions = new Dictionary<string, long>();

	private List<string> m_active_downloads = new List<string>();

	/// <summary>
	/// The one DownloadManager, made with its own object (kept across scene loads) on first use.
	/// </summary>
	public static DownloadManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject host = new GameObject(OBJECT_NAME);
				DontDestroyOnLoad(host);
				s_instance = host.AddComponent<DownloadManager>();
			}
			return s_instance;
		}
	}

	/// <summary>
	/// The folder the downloaded bundles are kept in.
	/// </summary>
	public string CacheDirectory
	{
		get { return Path.Combine(Application.persistentDataPath, CACHE_FOLDER_NAME); }
	}

	/// <summary>
	/// The version of the downloaded manifest; 0 while none has been downloaded.
	/// </summary>
	public int CurrentManifestVersion { get; private set; }

	/// <summary>
	/// True once initialization has downloaded a manifest.
	/// </summary>
	public bool IsSystemReady { get; private set; }

	/// <summary>
	/// Finds the bundles in the cache folder (emptied first when purge_cache is true) and fetches the server's
	/// manifest when it is newer than the cached one. With a manifest, on_system_ready_event is raised (after
	/// on_new_manifest_downloaded_event when a newer one came); without one, on_system_init_failed_event.
	/// </summary>
	public void initialize(bool purge_cache)
	{
		if (purge_cache)
		{
			clear_cache(true);
		}
		Directory.CreateDirectory(CacheDirectory);

		cached_bundle_ids.Clear();
		foreach (string path in Directory.GetFiles(CacheDirectory, "*" + BUNDLE_EXTENSION))
		{
			cached_bundle_ids.Add(Path.GetFileNameWithoutExtension(path));
		}

		IsSystemReady = false;
		GCRemoteFileCheck check = new GCRemoteFileCheck();
		check.RemoteUrl = content_url(MANIFEST_FILE_NAME);
		check.LocalPath = ManifestPath;
		check.add_success_listener((GCBaseAction sender, object modified) =>
		{
			if ((modified as string) != GCRemoteFileCheck.MODIFIED)
			{
				finish_initialize(false);
				return;
			}
			GCDownloadFile download = new GCDownloadFile();
			download.RemoteUrl = check.RemoteUrl;
			download.LocalPath = ManifestPath;
			download.add_success_listener((GCBaseAction file, object data) => finish_initialize(true));
			download.add_failure_listener((GCBaseAction file, object error) => finish_initialize(false));
			download.run_action();
		});
		check.add_failure_listener((GCBaseAction sender, object error) => finish_initialize(false));
		check.run_action();
	}

	/// <summary>
	/// Downloads a bundle that the manifest lists (only over wifi when wifi_only is set, trying up to retry_count
	/// times), then loads it when load_when_downloaded is set; replace_existing downloads it even when it is already
	/// in the cache. A bundle the manifest does not list, or wifi_only off wifi, fails at once with DEFAULT_ERROR.
	/// </summary>
	public void download_bundle(string bundle_id, bool wifi_only, bool load_when_downloaded, bool replace_existing, int retry_count)
	{
		if (is_bundle_download_active_or_queued(bundle_id))
		{
			return;
		}
		if (!replace_existing && is_bundle_downloaded(bundle_id))
		{
			finish_download(bundle_id, true, load_when_downloaded);
			return;
		}
		if (string.IsNullOrEmpty(bundle_id) || !available_bundle_ids.Contains(bundle_id) ||
			(wifi_only && Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork))
		{
			DebugManager.log(LogLevel.LogDebug, "DownloadManager: " + bundle_id + " is not in the manifest or cannot be downloaded now");
			finish_download(bundle_id, false, false);
			return;
		}

		m_active_downloads.Add(bundle_id);
		GCDownloadFile download = new GCDownloadFile();
		download.RemoteUrl = content_url(bundle_id + BUNDLE_EXTENSION);
		download.LocalPath = bundle_path(bundle_id);
		download.add_success_listener((GCBaseAction sender, object data) =>
		{
			m_active_downloads.Remove(bundle_id);
			cached_bundle_ids.Remove(bundle_id);
			cached_bundle_ids.Add(bundle_id);
			finish_download(bundle_id, true, load_when_downloaded);
		});
		download.add_failure_listener((GCBaseAction sender, object error) =>
		{
			m_active_downloads.Remove(bundle_id);
			if (retry_count > 1)
			{
				download_bundle(bundle_id, wifi_only, load_when_downloaded, replace_existing, retry_count - 1);
				return;
			}
			finish_download(bundle_id, false, false);
		});
		download.run_action();
	}

	/// <summary>
	/// Whether a download of the bundle is running.
	/// </summary>
	public bool is_bundle_download_active_or_queued(string bundle_id)
	{
		return bundle_id != null && m_active_downloads.Contains(bundle_id);
	}

	/// <summary>
	/// How far the bundle's download is, from 0 to 1: 1 for a bundle in the cache, 0 otherwise.
	/// </summary>
	public float get_download_progress(string bundle_id)
	{
		return is_bundle_downloaded(bundle_id) ? 1f : 0f;
	}

	/// <summary>
	/// Whether the manifest lists a newer version of the bundle than the one in the cache (the cached file is older
	/// than the version's time).
	/// </summary>
	public bool has_new_version(string bundle_id)
	{
		long version;
		if (!is_bundle_downloaded(bundle_id) || !m_bundle_versions.TryGetValue(bundle_id, out version))
		{
			return false;
		}
		return DateTimeUtils.get_timestamp_from_epoch_double(File.GetLastWriteTimeUtc(bundle_path(bundle_id))) < version;
	}

	/// <summary>
	/// Whether the bundle is in the cache folder.
	/// </summary>
	public bool is_bundle_downloaded(string bundle_id)
	{
		return !string.IsNullOrEmpty(bundle_id) && File.Exists(bundle_path(bundle_id));
	}

	/// <summary>
	/// Whether the bundle is loaded.
	/// </summary>
	public bool is_bundle_loaded(string bundle_id)
	{
		return bundle_id != null && m_loaded_bundles.ContainsKey(bundle_id);
	}

	/// <summary>
	/// The loaded bundle, or null when it is not loaded.
	/// </summary>
	public AssetBundle get_loaded_bundle(string bundle_id)
	{
		AssetBundle bundle = null;
		if (bundle_id != null)
		{
			m_loaded_bundles.TryGetValue(bundle_id, out bundle);
		}
		return bundle;
	}

	/// <summary>
	/// Loads a bundle from the cache now, and raises on_bundle_load_succeeded_event or
	/// on_bundle_load_failed_event; a loaded bundle is not loaded again.
	/// </summary>
	public void load_bundle(string bundle_id)
	{
		AssetBundle bundle = get_loaded_bundle(bundle_id);
		if (bundle == null && is_bundle_downloaded(bundle_id))
		{
			bundle = AssetBundle.LoadFromFile(bundle_path(bundle_id));
		}

		if (bundle == null)
		{
			if (on_bundle_load_failed_event != null)
			{
				on_bundle_load_failed_event(bundle_id);
			}
			return;
		}

		m_loaded_bundles[bundle_id] = bundle;
		if (on_bundle_load_succeeded_event != null)
		{
			on_bundle_load_succeeded_event(bundle_id, bundle);
		}
	}

	/// <summary>
	/// Loads a bundle from the cache on the next frame, with the same events as load_bundle.
	/// </summary>
	public void load_bundle_async(string bundle_id)
	{
		GameHelper.wait_to_call(this, () => load_bundle(bundle_id));
	}

	/// <summary>
	/// Unloads a loaded bundle; unload_all_loaded_objects also destroys the objects loaded from it.
	/// </summary>
	public void unload_bundle(string bundle_id, bool unload_all_loaded_objects)
	{
		AssetBundle bundle = get_loaded_bundle(bundle_id);
		if (bundle == null)
		{
			return;
		}
		bundle.Unload(unload_all_loaded_objects);
		m_loaded_bundles.Remove(bundle_id);
	}

	/// <summary>
	/// Deletes a bundle from the cache folder, unloading it first.
	/// </summary>
	public void delete_bundle(string bundle_id)
	{
		if (string.IsNullOrEmpty(bundle_id))
		{
			return;
		}
		unload_bundle(bundle_id, true);
		File.Delete(bundle_path(bundle_id));
		cached_bundle_ids.Remove(bundle_id);
	}

	/// <summary>
	/// Deletes every bundle from the cache folder; unload_loaded_bundles unloads the loaded ones first.
	/// </summary>
	public void clear_cache(bool unload_loaded_bundles)
	{
		if (unload_loaded_bundles)
		{
			foreach (string bundle_id in new List<string>(m_loaded_bundles.Keys))
			{
				unload_bundle(bundle_id, true);
			}
		}
		if (Directory.Exists(CacheDirectory))
		{
			Directory.Delete(CacheDirectory, true);
		}
		cached_bundle_ids.Clear();
	}

	/// <summary>
	/// Where the manifest is kept in the cache folder.
	/// </summary>
	private string ManifestPath
	{
		get { return Path.Combine(CacheDirectory, MANIFEST_FILE_NAME); }
	}

	/// <summary>
	/// The address of a file on the content server.
	/// </summary>
	private static string content_url(string file_name)
	{
		return ApiRelayAction.api_url(CONTENT_PATH + file_name);
	}

	/// <summary>
	/// Ends initialize: reads the cached manifest (downloaded says it is new) and tells whether the system is ready.
	/// </summary>
	private void finish_initialize(bool downloaded)
	{
		Hashtable manifest = File.Exists(ManifestPath) ? JSONUtility.decode_json(File.ReadAllText(ManifestPath)) as Hashtable : null;
		Hashtable bundles = manifest == null ? null : manifest[MANIFEST_BUNDLES_KEY] as Hashtable;
		if (bundles == null)
		{
			IsSystemReady = false;
			if (on_system_init_failed_event != null)
			{
				on_system_init_failed_event();
			}
			return;
		}

		long number;
		available_bundle_ids.Clear();
		m_bundle_versions.Clear();
		foreach (DictionaryEntry bundle in bundles)
		{
			Hashtable info = bundle.Value as Hashtable;
			long.TryParse(Convert.ToString(info == null ? null : info[MANIFEST_VERSION_KEY], System.Globalization.CultureInfo.InvariantCulture), out number);
			available_bundle_ids.Add(bundle.Key.ToString());
			m_bundle_versions[bundle.Key.ToString()] = number;
		}
		long.TryParse(Convert.ToString(manifest[MANIFEST_VERSION_KEY], System.Globalization.CultureInfo.InvariantCulture), out number);
		CurrentManifestVersion = (int)number;
		IsSystemReady = true;

		if (downloaded && on_new_manifest_downloaded_event != null)
		{
			on_new_manifest_downloaded_event();
		}
		if (on_system_ready_event != null)
		{
			on_system_ready_event();
		}
	}

	/// <summary>
	/// Tells how a download ended, and loads the bundle when asked.
	/// </summary>
	private void finish_download(string bundle_id, bool succeeded, bool load)
	{
		if (!succeeded)
		{
			if (on_bundle_download_failed_event != null)
			{
				on_bundle_download_failed_event(bundle_id, ErrorStatus.DEFAULT_ERROR);
			}
			return;
		}
		if (on_bundle_download_succeeded_event != null)
		{
			on_bundle_download_succeeded_event(bundle_id);
		}
		if (load)
		{
			load_bundle(bundle_id);
		}
	}

	/// <summary>
	/// Where a bundle is kept in the cache folder.
	/// </summary>
	private string bundle_path(string bundle_id)
	{
		return Path.Combine(CacheDirectory, bundle_id + BUNDLE_EXTENSION);
	}
}
