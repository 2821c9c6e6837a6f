using System.Collections.Generic;
using CyleBex.Sweepstakes;

namespace CyleBex
{
	/// <summary>
	/// What one claim gave in one sweepstake: a claimed daily entry gives entries in the daily draw and, through auto
	/// entries, may give entries in the weekly draw, so one claim answers with a result per sweepstake.
	/// </summary>
	public struct ClaimResult
	{
		/// <summary>
		/// The sweepstake the entries went to.
		/// </summary>
		public string SweepstakeGUID { get; private set; }

		/// <summary>
		/// How many entries it received.
		/// </summary>
		public int EntriesAwarded { get; private set; }

		/// <summary>
		/// Reads "sweepstakes_guid" and "entries_awarded".
		/// </summary>
		public ClaimResult(IDictionary<string, object> data) : this()
		{
			SweepstakeGUID = SweepstakesJson.get_string(data, "sweepstakes_guid");
			EntriesAwarded = SweepstakesJson.get_int(data, "entries_awarded");
		}
	}
}
