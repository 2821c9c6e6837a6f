using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CyleBex.NativeUtilities;

/// <summary>
/// What the game asks of the device: the advertiser id, run-time permissions, storage, and the device's ids. On a
/// device these come from the native plug-ins; this build carries none, so it answers as the editor does: no
/// advertiser id to track with, every permission granted, storage of the machine.
/// </summary>
public static class DeviceUtilities
{
	private static bool s_advertiser_id_requested = false;
	private static Action<string> s_on_advertiser_id_obtained = null;

	/// <summary>
	/// The advertising id of the device (IDFA / Google advertising id); empty until obtained or when the device has
	/// none.
	/// </summary>
	public static string AdvertiserID { get; private set; } = string.Empty;

	/// <summary>
	/// True when the player allows ad tracking with the advertiser id (false with "limit ad tracking").
	/// </summary>
	public static bool IsAdTrackingEnabled { get; private set; } = false;

	/// <summary>
	/// True once the request for the advertiser id has been answered.
	/// </summary>
	public static bool IsAdvertiserIDObtained { get; private set; } = false;

	/// <summary>
	/// Raised with the advertiser id when the request for it is answered. The first listener starts the request; a
	/// listener added after the answer is called at once with the known id, so login and metrics, which wait for it,
	/// start whenever they subscribe.
	/// </summary>
	public static event Action<string> OnAdvertiserIDObtained
	{
		add
		{
			s_on_advertiser_id_obtained += value;
			if (!s_advertiser_id_requested)
			{
				request_advertiser_id();
			}
			else if (IsAdvertiserIDObtained && value != null)
			{
				value(AdvertiserID);
			}
		}
		remove
		{
			s_on_advertiser_id_obtained -= value;
		}
	}

	/// <summary>
	/// PlayerPrefs keys the device holds, with their kinds ("int", "float", "string"), so old prefs can be moved to
	/// the save system. The device's prefs store is read by the native plug-in; in the editor there is none to list,
	/// so the map is empty.
	/// </summary>
	public static Dictionary<string, string> player_prefs_keys_to_types_map
	{
		get { return new Dictionary<string, string>(); }
	}

	/// <summary>
	/// Asks the device for its advertiser id and raises OnAdvertiserIDObtained with the answer. Without a native
	/// plug-in (the editor) the answer is "no advertiser id, tracking off", at once.
	/// </summary>
	private static void request_advertiser_id()
	{
		s_advertiser_id_requested = true;
		on_advertiser_id_answered(string.Empty, false);
	}

	private static void on_advertiser_id_answered(string advertiser_id, bool tracking_enabled)
	{
		AdvertiserID = advertiser_id ?? string.Empty;
		IsAdTrackingEnabled = tracking_enabled && !string.IsNullOrEmpty(AdvertiserID);
		IsAdvertiserIDObtained = true;
		if (s_on_advertiser_id_obtained != null)
		{
			s_on_advertiser_id_obtained(AdvertiserID);
		}
	}

	/// <summary>
	/// True when the game holds the permission. Only Android asks at run time; without the native plug-in there is
	/// nothing to ask, so every permission counts as granted.
	/// </summary>
	public static bool is_permission_granted(AndroidDangerousPermissions permission)
	{
		return true;
	}

	/// <summary>
	/// Asks the player for the permission if the game does not hold it yet (the answer comes through
	/// NativeUtilitiesCallbackManager). A granted permission needs no asking, so nothing happens.
	/// </summary>
	public static void check_and_request_permission(AndroidDangerousPermissions permission)
	{
		if (is_permission_granted(permission))
		{
			return;
		}
		Debug.LogWarning("DeviceUtilities: cannot ask for " + permission + " without the native plug-in");
	}

	/// <summary>
	/// Where the app keeps its own files.
	/// </summary>
	public static string get_internal_storage_path()
	{
		return Application.persistentDataPath;
	}

	/// <summary>
	/// The shared (SD card) storage of the device; empty when the device has none, as here.
	/// </summary>
	public static string get_external_storage_path()
	{
		return string.Empty;
	}

	/// <summary>
	/// Free bytes on the storage that holds the path; 0 for an empty path or one that is not there.
	/// </summary>
	public static long get_available_space(string path)
	{
		DriveInfo drive = get_drive(path);
		return drive == null ? 0 : drive.AvailableFreeSpace;
	}

	/// <summary>
	/// Total bytes of the storage that holds the path; 0 for an empty path or one that is not there.
	/// </summary>
	public static long get_total_space(string path)
	{
		DriveInfo drive = get_drive(path);
		return drive == null ? 0 : drive.TotalSize;
	}

	/// <summary>
	/// The drive (mount) whose root is the longest prefix of the path, null if there is none or it cannot be read.
	/// </summary>
	private static DriveInfo get_drive(string path)
	{
		if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
		{
			return null;
		}
		try
		{
			string full_path = Path.GetFullPath(path);
			DriveInfo best = null;
			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				if (full_path.StartsWith(drive.RootDirectory.FullName, StringComparison.Ordinal) &&
				    (best == null || drive.RootDirectory.FullName.Length > best.RootDirectory.FullName.Length) &&
				    drive.IsReady)
				{
					best = drive;
				}
			}
			return best;
		}
		catch (Exception e)
		{
			Debug.LogWarning("DeviceUtilities: cannot read the storage of " + path + ": " + e.Message);
			return null;
		}
	}

	/// <summary>
	/// The id the device gives to all apps of this vendor: on Android the maker's plug-in's, elsewhere the engine's
	/// device id (on iOS that is identifierForVendor). The feedback report lists it, so it is never left empty
	/// where the engine has an id.
	/// </summary>
	public static string get_vendor_id()
	{
		return Application.platform == RuntimePlatform.Android ? RenleRia.Utility.SystemInfoUtils.get_vendor_id() : SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// The engine's unique id of this device.
	/// </summary>
	public static string get_system_info_device_unique_identifier()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}
}
