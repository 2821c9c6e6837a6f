/// <summary>
/// The header of one save state kept on the cloud save server: what kind of save it is, its id, when
/// it was posted and by which app version.
/// </summary>
public class CloudSaveInfo
{
	/// <summary>
	/// A header with the given values.
	/// </summary>
	public CloudSaveInfo(string save_type, string save_id, long timestamp, float app_version)
	{
		SaveType = save_type ?? string.Empty;
		SaveId = save_id ?? string.Empty;
		Timestamp = timestamp;
		AppVersion = app_version;
	}

	/// <summary>
	/// The kind of save, e.g. "CloudSaveCoinDozer".
	/// </summary>
	public string SaveType { get; private set; }

	/// <summary>
	/// The server's id of the save state.
	/// </summary>
	public string SaveId { get; private set; }

	/// <summary>
	/// When the state was posted, in seconds since the Unix epoch.
	/// </summary>
	public long Timestamp { get; private set; }

	/// <summary>
	/// The version of the app that posted it.
	/// </summary>
	public float AppVersion { get; private set; }
}
