using System;

namespace CyleBex.NativeUtilities
{
	/// <summary>
	/// Where the native utilities plug-in's answers arrive: the player's answer to a run-time permission request.
	/// The plug-in is not part of this build, so no answer arrives.
	/// </summary>
	public static class NativeUtilitiesCallbackManager
	{
		/// <summary>
		/// Raised with the permission the player granted.
		/// </summary>
		public static event Action<AndroidDangerousPermissions> OnRequestPermissionsResultGranted;

		/// <summary>
		/// Raised with the permission the player refused.
		/// </summary>
		public static event Action<AndroidDangerousPermissions> OnRequestPermissionsResultDenied;
	}
}
