using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Downloads the game's asset bundles from the maker's content server into a cache folder, and loads
/// and unloads the bundles found there. The server's manifest tells which bundles exist; the system is
/// ready once a manifest has been downloaded. The content server is reached through the maker's
/// native plug-in, which is not part of this build: no manifest arrives, so initialization fails,
/// every download fails with DEFAULT_ERROR, and only bundles already in the cache folder can be loaded.
/// The manager makes its own object on first use, like the maker's other plug-in components.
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
	/// Finds the bundles in the cache folder (emptied first when purge_cache is true) and asks the
	/// server for the manifest. Without a server connection no manifest arrives, and
	/// on_system_init_failed_event is raised.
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

		DebugManager.log(LogLevel.LogDebug, "DownloadManager: no content server connection in this build, no manifest");
		IsSystemReady = false;
		if (on_system_init_failed_event != null)
		{
			on_system_init_failed_event();
		}
	}

	/// <summary>
	/// Downloads a bundle (only over wifi when wifi_only is set, trying up to retry_count times), then
	/// loads it when load_when_downloaded is set; replace_existing downloads it even when it is already
	/// in the cache. Without a server connection the download fails at once with DEFAULT_ERROR.
	/// </summary>
	public void download_bundle(string bundle_id, bool wifi_only, bool load_when_downloaded, bool replace_existing, int retry_count)
	{
		DebugManager.log(LogLevel.LogDebug, "DownloadManager: no content server connection in this build, " + bundle_id + " not downloaded");
		if (on_bundle_download_failed_event != null)
		{
			on_bundle_download_failed_event(bundle_id, ErrorStatus.DEFAULT_ERROR);
		}
	}

	/// <summary>
	/// Whether a download of the bundle is running or waiting; downloads fail at once here, so never.
	/// </summary>
	public bool is_bundle_download_active_or_queued(string bundle_id)
	{
		return false;
	}

	/// <summary>
	/// How far the bundle's download is, from 0 to 1: 1 for a bundle in the cache, 0 otherwise.
	/// </summary>
	public float get_download_progress(string bundle_id)
	{
		return is_bundle_downloaded(bundle_id) ? 1f : 0f;
	}

	/// <summary>
	/// Whether the manifest lists a newer version of the bundle than the one in the cache. The versions
	/// come with the manifest, and none is downloaded in this build, so no newer version is ever known.
	/// </summary>
	public bool has_new_version(string bundle_id)
	{
		return false;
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
	/// Where a bundle is kept in the cache folder.
	/// </summary>
	private string bundle_path(string bundle_id)
	{
		return Path.Combine(CacheDirectory, bundle_id + BUNDLE_EXTENSION);
	}
}
