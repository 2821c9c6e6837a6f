using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Asset bundle manager assists in communication with the asset bundle
/// services. To add new assets that load from the downloaded asset bundles
/// follow this step:
/// 
///		1. Duplicate layout_splash_permanent_collectable_pet -> layout_splash_seasonal_new_year_pet
///		2. Set the bundle config (Menus -> Assets -> Edit Asset Bundle Config)
///			- set the asset type to DLC
///			- add the layout_splash_permanent_collectable_pet to the list of scenes
///			- leave the 'Manual Download Only' toggle as true
///		3. Note the path name of the asset bundle (i.e. 'pets') from the popup
///		4. Create a new package with this name (Menus -> Assets -> Create from config ...)
///		5. Create a new folder for the new asset bundle in 'scenes/startupscene_dlc/asset_bundle_[NAME]'
///		6. Move 'layout_splash_permanent_collectable_pet' that was created in step 1 into this new folder.
///		7. Update 'GEN_startup_scene_dynamic'
///		8. Update ASSET_BUNDLE_ID below accordingly
///		9. Update LanguageManager.get_popup_text to handle removing the asset bundle
/// </summary>
public static class AssetBundleManager
{
	/// <summary>
	/// Listeners are raised on every set of CanUseMobileData, even when the value did not change.
	/// </summary>
	public static event System.Action on_can_use_mobile_data_changed = null;
	private static float LOAD_CACHE_BUNDLES_TIMEOUT = 10.0f;
	/// <summary>
	/// Each type has to appear here to be loadable; types missing from this table make lookups
	/// return null, and the indexer calls below throw for them.
	/// </summary>
	private static readonly Dictionary<AssetBundleType, string> ASSET_BUNDLE_ID = new Dictionary<AssetBundleType, string> ()
	{
		{ AssetBundleType.Invalid,					"invalid" },
		{ AssetBundleType.SeasonalNewYear,			"seasonal_new_year" },
		{ AssetBundleType.SeasonalValentine,		"seasonal_valentine" },
		{ AssetBundleType.SeasonalStPatrick,		"seasonal_st_patrick" },
		{ AssetBundleType.SeasonalEaster,			"seasonal_easter" },
		{ AssetBundleType.SeasonalMothersDay,		"seasonal_mothers_day" },
		{ AssetBundleType.SeasonalFathersDay,		"seasonal_fathers_day" },
		{ AssetBundleType.SeasonalFourthOfJuly,		"seasonal_fourth_of_july" },
		{ AssetBundleType.SeasonalSummerSale,		"seasonal_summer_sale" },
		{ AssetBundleType.SeasonalLaborDay,			"seasonal_labor_day" },
		{ AssetBundleType.SeasonalHalloween,		"seasonal_halloween" },
		{ AssetBundleType.SeasonalThanksgiving,		"seasonal_thanksgiving" },
		{ AssetBundleType.SeasonalChristmas,		"seasonal_christmas" },
	};
	// we are using custom downloader to restricted asset bundles
	// to a particular folder. This is so we can iterate through
	// folders to find DLCs
	private static readonly Dictionary<AssetBundleType, string> ASSET_BUNDLE_PATH = new Dictionary<AssetBundleType, string> ()
	{
		{ AssetBundleType.SeasonalNewYear,			"Assets/DLC/Seasonal/NewYears" },
		{ AssetBundleType.SeasonalValentine,		"Assets/DLC/Seasonal/Valentines" },
		{ AssetBundleType.SeasonalStPatrick,		"Assets/DLC/Seasonal/StPatricksDay"	},
		{ AssetBundleType.SeasonalEaster,			"Assets/DLC/Seasonal/Easter" },
		{ AssetBundleType.SeasonalMothersDay,		"Assets/DLC/Seasonal/MothersDay" },
		{ AssetBundleType.SeasonalFathersDay,		"Assets/DLC/Seasonal/FathersDay" },
		{ AssetBundleType.SeasonalFourthOfJuly,		"Assets/DLC/Seasonal/July4th" },
		{ AssetBundleType.SeasonalSummerSale,		"Assets/DLC/Seasonal/SummerSale" },
		{ AssetBundleType.SeasonalLaborDay,			"Assets/DLC/Seasonal/LaborDay" },
		{ AssetBundleType.SeasonalHalloween,		"Assets/DLC/Seasonal/Halloween" },
		{ AssetBundleType.SeasonalThanksgiving,		"Assets/DLC/Seasonal/Thanksgiving" },
		{ AssetBundleType.SeasonalChristmas,		"Assets/DLC/Seasonal/Christmas" },
	};

	private static AssetBundleType s_pending_asset_bundle_type = AssetBundleType.Invalid;
	private static bool s_can_use_mobile_data = true;
	private static int RETRY_COUNT = 3;
	private static bool s_is_cache_loaded = false;
	/// <summary>
	/// Stays null until setup runs, so add_bundle_to_auto_download_list must not be called before
	/// setup.
	/// </summary>
	private static List<AssetBundleType> s_asset_bundle_auto_download_list = null;
	/// <summary>
	/// Set once after the first startup, so cached bundles are purged only on the first run outside
	/// the editor.
	/// </summary>
	private static string BUNDLES_PURGED_SAVE_KEY = "AssetBundleManager.BundlesPurged";

	// non-DLC resource group
	private static Dictionary<AssetBundleType, ResourceLoader> m_non_dlc_resources = new Dictionary<AssetBundleType, ResourceLoader> ();

	public static bool CanUseMobileData
	{
		get
		{
			return s_can_use_mobile_data;
		}
		set
		{
			s_can_use_mobile_data = value;
			if (on_can_use_mobile_data_changed != null)
			{
				on_can_use_mobile_data_changed ();
			}
		}
	}

	/// <summary>
	/// Add the bundle to a list of bundles we will attempt to download
	/// when the AssetBundleManager is done initializing
	/// </summary>
	/// <param name="bundle">Bundle.</param>
	public static void add_bundle_to_auto_download_list (AssetBundleType bundle)
	{
		s_asset_bundle_auto_download_list.Add (bundle);
	}

	/// <summary>
	/// Link a bundle type to non dlc resource.
	/// </summary>
	/// <param name="asset_bundle_type">Asset bundle type.</param>
	/// <param name="loader">Loader.</param>
	public static void link_bundle_type_to_non_dlc_resource (AssetBundleType asset_bundle_type, ResourceLoader loader)
	{
		// The first loader linked for a type wins; later ones are ignored.
		if (!m_non_dlc_resources.ContainsKey (asset_bundle_type))
			m_non_dlc_resources.Add (asset_bundle_type, loader);
	}

	public static void setup ()
	{
		StopwatchHelper.Start (string.Empty);

		// Listeners are added before the download manager starts so that its ready or failed event
		// is not missed.
		add_listeners ();
		s_asset_bundle_auto_download_list = new List<AssetBundleType> ();

		// Force refresh manifest on startup
		// We need to ensure our bundle data is fresh especially for time sensitive case
		// where bundle are downloaded without manifest being refreshed, this way we can
		// still load the bundle.
		StopwatchHelper.Start ("DownloadManager.initialize");
		DownloadManager.Instance.initialize (!SaveSystem.get_bool (BUNDLES_PURGED_SAVE_KEY, false) && !Application.isEditor);
		SaveSystem.set_bool (BUNDLES_PURGED_SAVE_KEY, true);
		StopwatchHelper.Stop ("DownloadManager.initialize");

		// Wait a while for manifest to be refreshed before loading our cached bundle
		GameHelper.wait_to_call (DownloadManager.Instance,
			load_cached_bundles, AssetBundleManager.LOAD_CACHE_BUNDLES_TIMEOUT);

		StopwatchHelper.Stop (string.Empty);
	}
	/// <summary>
	/// Determines whether this instance is valid bundle type the specified asset_bundle_type.
	/// </summary>
	/// <returns><c>true</c> if this instance is valid bundle type the specified asset_bundle_type; otherwise, <c>false</c>.</returns>
	/// <param name="asset_bundle_type">Asset bundle type.</param>
	public static bool is_valid_bundle_type (AssetBundleType asset_bundle_type)
	{
		// Rejects casts of integers outside the enum as well as Invalid.
		return Enum.IsDefined (typeof (AssetBundleType), asset_bundle_type) && asset_bundle_type != AssetBundleType.Invalid;
	}
	public static AssetBundleType get_asset_bundle_type (string path)
	{
		foreach (KeyValuePair<AssetBundleType, string> collection in ASSET_BUNDLE_PATH)
		{
			// The first path prefix that matches wins, so no path in the table may be a prefix of
			// another.
			if (path.StartsWith (collection.Value))
			{
				return collection.Key;
			}
		}
		return AssetBundleType.Invalid;
	}
	public static bool do_asset_bundle_type_and_id_match (string bundle_id, AssetBundleType type)
	{
		string asset_bundle_id = get_asset_bundle_id (type);

		return !string.IsNullOrEmpty (asset_bundle_id) && asset_bundle_id == bundle_id;
	}

	public static AssetBundle get_asset_bundle (AssetBundleType asset_bundle_type)
	{
		if (!is_valid_bundle_type (asset_bundle_type))
			return null;

		string bundle_id = null;
		if (!ASSET_BUNDLE_ID.TryGetValue (asset_bundle_type, out bundle_id))
			return null;

		// Loads synchronously on first use, so this call can stall the frame.
		if (!DownloadManager.Instance.is_bundle_loaded (bundle_id))
		{
			DownloadManager.Instance.load_bundle (bundle_id);
		}
		AssetBundle bundle = DownloadManager.Instance.get_loaded_bundle (bundle_id);

		return bundle;
	}
	public static GameObject get_bundle_definition (AssetBundleType asset_bundle_type, string bundle_definition_path)
	{
		AssetBundle bundle = get_asset_bundle (asset_bundle_type);

		GameObject scene_definition = null;

		if (bundle != null)
		{
			// bundle_definition_path is a format string whose {0} is replaced with the enum name
			// of the bundle type.
			scene_definition = GameObject.Instantiate (bundle.LoadAsset<GameObject> (string.Format (bundle_definition_path, asset_bundle_type)));
		}
		else
		{
			ResourceLoader loader = null;
			if (m_non_dlc_resources.TryGetValue (asset_bundle_type, out loader))
			{
				scene_definition = loader.load ();
			}
		}

		return scene_definition;
	}
	public static string get_asset_bundle_id (AssetBundleType asset_bundle_type)
	{
		string id = null;
		return ASSET_BUNDLE_ID.TryGetValue (asset_bundle_type, out id) ? id : null;
	}

	public static bool is_valid (AssetBundleType asset_bundle_type, string asset_path)
	{
		return asset_bundle_type != AssetBundleType.Invalid && !string.IsNullOrEmpty (asset_path);
	}

	public static bool is_available_on_disk (AssetBundleType asset_bundle_type, string asset_path)
	{
		if (!is_valid (asset_bundle_type, asset_path))
			return false;

		// Throws for a type missing from ASSET_BUNDLE_ID, such as a non-DLC type.
		return DownloadManager.Instance.is_bundle_downloaded (ASSET_BUNDLE_ID [asset_bundle_type]);
	}

	public static bool is_available_on_disk (AssetBundleType asset_bundle_type)
	{
		if (!is_valid_bundle_type (asset_bundle_type))
			return false;

		string bundle_id = null;
		if (ASSET_BUNDLE_ID.TryGetValue (asset_bundle_type, out bundle_id))
			return DownloadManager.Instance.is_bundle_downloaded (bundle_id);
		// check if non-dlc content are available
		return m_non_dlc_resources.ContainsKey (asset_bundle_type);
	}

	public static bool is_download_in_progress (AssetBundleType asset_bundle_type)
	{
		if (!is_valid_bundle_type (asset_bundle_type))
			return false;

		string bundle_id = null;
		if (ASSET_BUNDLE_ID.TryGetValue (asset_bundle_type, out bundle_id))
			return DownloadManager.Instance.is_bundle_download_active_or_queued (bundle_id);

		return false;
	}

	public static bool has_new_version (AssetBundleType asset_bundle_type)
	{
		// look up if this bundle has a new version available
		// on IO server or not
		string bundle_id = null;

		if (!is_valid_bundle_type (asset_bundle_type) ||
			!ASSET_BUNDLE_ID.TryGetValue (asset_bundle_type, out bundle_id))
		{
			return false;
		}

		return DownloadManager.Instance.has_new_version (bundle_id);
	}

	public static void delete_asset_bundle (AssetBundleType asset_bundle_type)
	{
		string bundle_id = null;

		if (!is_valid_bundle_type (asset_bundle_type) ||
			!ASSET_BUNDLE_ID.TryGetValue (asset_bundle_type, out bundle_id))
		{
			return;
		}

		// A loaded bundle is unloaded together with its loaded objects before its files are
		// deleted.
		if (DownloadManager.Instance.is_bundle_loaded (bundle_id))
		{
			DownloadManager.Instance.unload_bundle (bundle_id, true);
		}
		DownloadManager.Instance.delete_bundle (bundle_id);
	}

	/// <summary>
	/// Forces download asset bundle, ignoring the bundle state. This call triggers a refresh on the manifest
	/// before we can determine the existence of the bundle on the IO server to avoid stale manifest. If
	/// the bundle is not found on IO server, we will set the pending bundle type which will be downloaded 
	/// as soon as the new manifest is downloaded
	/// </summary>
	/// <param name="asset_bundle_type">Asset bundle type.</param>
	public static void force_download_asset_bundle (AssetBundleType asset_bundle_type)
	{
		// Only one pending bundle is kept; a newer request replaces an earlier one.
		s_pending_asset_bundle_type = AssetBundleType.Invalid;

		// On startup, add pending DLC and download it
		string bundle_id = ASSET_BUNDLE_ID [asset_bundle_type];
		List<string> available_asset_bundles = DownloadManager.Instance.available_bundle_ids;
		// If the manifest does not list the bundle yet, the request waits and is retried when the
		// next manifest arrives.
		if (!available_asset_bundles.Contains (bundle_id))
		{
			// This kind of error can happen if the game is not configured
			// to know what io library we are looking up and this DLC might
			// not exist on this particular library, while it might exist
			// on another
			s_pending_asset_bundle_type = asset_bundle_type;
		}
		else
		{
			// force bundle deletion because we don't know if
			// the bundle is corrupted or up to date
			delete_asset_bundle (asset_bundle_type);
			DownloadManager.Instance.download_bundle (bundle_id, false, true, true, RETRY_COUNT);
		}
	}

	public static void download_asset_bundle (AssetBundleType asset_bundle_type, bool wifi_only = false) // any network unless asked
	{
		if (!is_valid_bundle_type (asset_bundle_type))
			return;

		string bundle_id = ASSET_BUNDLE_ID [asset_bundle_type];
		DownloadManager.Instance.download_bundle (bundle_id, wifi_only, true, true, RETRY_COUNT);
	}

	public static float get_download_progress (AssetBundleType asset_bundle_type)
	{
		if (!is_valid_bundle_type (asset_bundle_type))
			return 0.0f;

		string bundle_id = null;
		if (ASSET_BUNDLE_ID.TryGetValue (asset_bundle_type, out bundle_id))
			return DownloadManager.Instance.get_download_progress (bundle_id);

		return 0.0f;
	}

	private static void auto_download_asset_bundles ()
	{
		if (ABVariables.DLC_DEBUG_SKIP_AUTO_DOWNLOAD.Value)
			return;

		// Check if we have any manually enqueued DLC to download
		List<string> available_asset_bundles = DownloadManager.Instance.available_bundle_ids;
		// Bundles already on disk with no new version are left alone; bundles missing from the
		// manifest are skipped silently.
		foreach (AssetBundleType asset_bundle_type in s_asset_bundle_auto_download_list)
		{
			if (!ASSET_BUNDLE_ID.ContainsKey (asset_bundle_type))
				continue;

			string bundle_id = ASSET_BUNDLE_ID [asset_bundle_type];
			if (!string.IsNullOrEmpty (bundle_id) &&
				asset_bundle_type != AssetBundleType.Invalid &&
				available_asset_bundles.Contains (bundle_id))
			{
				// On startup, add pending DLC and download it
				if (!DownloadManager.Instance.is_bundle_downloaded (bundle_id))
				{
					DownloadManager.Instance.download_bundle (bundle_id, false, true, true, RETRY_COUNT);
				}
				// if bundle has a new version, delete the current
				// bundle and download the update
				else if (DownloadManager.Instance.has_new_version (bundle_id))
				{
					delete_asset_bundle (asset_bundle_type);
					DownloadManager.Instance.download_bundle (bundle_id, false, true, true, RETRY_COUNT);
				}
			}
		}
	}

	private static void load_cached_bundles ()
	{
		if (s_is_cache_loaded)
			return;

		// Directly load cached bundles on startup
		List<string> cached_bundle_ids = DownloadManager.Instance.cached_bundle_ids;
		for (int i = 0; i < cached_bundle_ids.Count; i++)
		{
			DownloadManager.Instance.load_bundle_async (cached_bundle_ids [i]);
		}

		// Make sure cached bundles are loaded only once during
		// the entire lifecycle of startup
		s_is_cache_loaded = true;
	}

	private static void add_listeners ()
	{
		DownloadManager.on_new_manifest_downloaded_event += on_new_manifest_downloaded_listner;
		DownloadManager.on_system_ready_event += on_system_ready_listener;
		DownloadManager.on_system_init_failed_event += on_system_init_failed_listener;
	}

	private static void on_new_manifest_downloaded_listner ()
	{
		// If a bundle is pending, download it when a new manifest has been
		// downloaded
		if (s_pending_asset_bundle_type != AssetBundleType.Invalid)
			force_download_asset_bundle (s_pending_asset_bundle_type);
	}

	private static void on_system_ready_listener ()
	{
		// Both events are removed on the first one of them to fire, so readiness is handled only
		// once.
		DownloadManager.on_system_ready_event -= on_system_ready_listener;
		DownloadManager.on_system_init_failed_event -= on_system_init_failed_listener;

		load_cached_bundles ();
		auto_download_asset_bundles ();
	}

	private static void on_system_init_failed_listener ()
	{
		DownloadManager.on_system_ready_event -= on_system_ready_listener;
		DownloadManager.on_system_init_failed_event -= on_system_init_failed_listener;
	}
}
