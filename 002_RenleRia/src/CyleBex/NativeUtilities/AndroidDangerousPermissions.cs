namespace CyleBex.NativeUtilities
{
	/// <summary>
	/// The Android permissions of the "dangerous" level that the game asks the player for at run time (Android 6+);
	/// each name is the permission's name in android.Manifest.permission.
	/// </summary>
	public enum AndroidDangerousPermissions
	{
		/// <summary>android.permission.READ_EXTERNAL_STORAGE</summary>
		READ_EXTERNAL_STORAGE = 0,
		/// <summary>android.permission.ACCESS_COARSE_LOCATION</summary>
		ACCESS_COARSE_LOCATION = 1,
	}
}
