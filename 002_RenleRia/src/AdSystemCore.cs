using System;

namespace Com.DortaNix.Integration
{
	/// <summary>
	/// The core of the ad system as the game's menus see it.
	/// </summary>
	public static class AdSystemCore
	{
		/// <summary>
		/// Raised when the player backs out of the interstitial shown on quitting, so the game goes on.
		/// </summary>
		public static event Action on_interstitial_quit_cancelled_event;

		/// <summary>
		/// Tells the listeners that the player backed out of the interstitial shown on quitting.
		/// </summary>
		public static void interstitial_quit_cancelled()
		{
			if (on_interstitial_quit_cancelled_event != null)
			{
				on_interstitial_quit_cancelled_event();
			}
		}
	}
}
