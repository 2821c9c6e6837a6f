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
	}
}
