using System;

namespace CyleBex.NativeUtilities
{
	/// <summary>
	/// Where the native utilities plug-in's answers arrive: the player's answer to a run-time permission request.
	/// The plug-in is not part of this build, so no answer arrives unless something reports one.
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

		/// <summary>
		/// The plug-in's report of the player's answer to a permission request.
		/// </summary>
		public static void on_request_permissions_result(AndroidDangerousPermissions permission, bool granted)
		{
			Action<AndroidDangerousPermissions> handler = granted ? OnRequestPermissionsResultGranted : OnRequestPermissionsResultDenied;
			if (handler != null)
			{
				handler(permission);
			}
		}
	}
}
