/// <summary>
/// The bridge to the Soomla plug-in (ad and purchase tracking). The plug-in is not part of this build, so
/// initialize only notes that it ran; nothing is sent anywhere.
/// </summary>
public class GCSoomla : Singleton<GCSoomla>
{
	private bool m_initialized = false;

	/// <summary>
	/// Starts the plug-in with the device's advertiser id and debug logging setting; only the first call counts,
	/// and without the plug-in it starts nothing.
	/// </summary>
	public void initialize(string advertiser_id, bool debug_logging)
	{
		if (m_initialized)
		{
			return;
		}

		m_initialized = true;
	}
}
