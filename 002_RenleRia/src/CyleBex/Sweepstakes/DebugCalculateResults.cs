using System;

namespace CyleBex.Sweepstakes
{
	/// <summary>
	/// The debug server call that ends a sweepstake at once and has the server draw its results. The debug menu
	/// listens for its end to fetch the results again.
	/// </summary>
	public static class DebugCalculateResults
	{
		/// <summary>
		/// Raised with the server's answer when ending a sweepstake has finished. This build has no sweepstakes server,
		/// so no call raises it.
		/// </summary>
#pragma warning disable 67
		public static event Action<SweepstakesApiRelay.ErrorCode> on_end_sweepstakes_finished_event;
#pragma warning restore 67
	}
}
