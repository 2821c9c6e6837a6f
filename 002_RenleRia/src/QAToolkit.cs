/// <summary>
/// The QA toolkit: the testers' companion app on the device, whose presence marks a device as a tester's (feedback
/// from it goes to the developers' address). It is not part of this build, so it is never available.
/// </summary>
public class QAToolkit : Singleton<QAToolkit>
{
	/// <summary>
	/// Whether the QA toolkit is present on this device.
	/// </summary>
	public bool IsAvailable
	{
		get { return false; }
	}
}
