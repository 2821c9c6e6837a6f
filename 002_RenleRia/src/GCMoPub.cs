/// <summary>
/// The MoPub plug-in's state. The plug-in is not part of this build; it counts as initialized once
/// GCMoPubBanner.init was given an ad unit.
/// </summary>
public static class GCMoPub
{
	/// <summary>
	/// True once the plug-in was started with an ad unit.
	/// </summary>
	public static bool IsInitialized { get; internal set; }
}
