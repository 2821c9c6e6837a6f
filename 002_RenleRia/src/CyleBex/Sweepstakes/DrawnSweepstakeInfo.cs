using System;
using System.Collections.Generic;

namespace CyleBex.Sweepstakes
{
	/// <summary>
	/// One past drawing in the player's history: the prizes the player won in it, where their claim stands, and the
	/// name and email the claim was made with. The default value is no drawing (IsValidObject false, no awards).
	/// </summary>
	public struct DrawnSweepstakeInfo
	{
		/// <summary>
		/// The drawing's sweepstake.
		/// </summary>
		public string SweepstakeGUID { get; private set; }

		/// <summary>
		/// When the drawing took place, UTC.
		/// </summary>
		public DateTime DrawingDate { get; private set; }

		/// <summary>
		/// When the prize can no longer be claimed, UTC.
		/// </summary>
		public DateTime ExpireDate { get; private set; }

		/// <summary>
		/// Where the claim of the prize stands.
		/// </summary>
		public ClaimState CurrentState { get; private set; }

		/// <summary>
		/// The email the prize was claimed with; empty before a claim.
		/// </summary>
		public string ClaimedEmail { get; private set; }

		/// <summary>
		/// The full name the prize was claimed with; empty before a claim.
		/// </summary>
		public string ClaimedFullName { get; private set; }

		/// <summary>
		/// The prizes the player won in this drawing (one at this time).
		/// </summary>
		public List<RewardInfo> Awards { get; private set; }

		/// <summary>
		/// True for a drawing read from the server.
		/// </summary>
		public bool IsValidObject { get; private set; }

		/// <summary>
		/// Reads a drawing ("sweepstakes_guid", "drawing_date", "expire_date", "claim_state" by name, "claimed_email",
		/// "claimed_full_name", "awards"); valid when it names its sweepstake. An unknown claim state reads as Inactive.
		/// </summary>
		public DrawnSweepstakeInfo(IDictionary<string, object> data) : this()
		{
			SweepstakeGUID = SweepstakesJson.get_string(data, "sweepstakes_guid");
			DrawingDate = SweepstakesJson.get_date(data, "drawing_date");
			ExpireDate = SweepstakesJson.get_date(data, "expire_date");
			CurrentState = read_state(SweepstakesJson.get_string(data, "claim_state"));
			ClaimedEmail = SweepstakesJson.get_string(data, "claimed_email");
			ClaimedFullName = SweepstakesJson.get_string(data, "claimed_full_name");
			Awards = RewardInfo.read_list(data, "awards");
			IsValidObject = !string.IsNullOrEmpty(SweepstakeGUID);
		}

		/// <summary>
		/// The claim state of its name (any case); Inactive for an unknown or empty name or a number.
		/// </summary>
		private static ClaimState read_state(string name)
		{
			ClaimState state;
			int number;
			if (string.IsNullOrEmpty(name) || int.TryParse(name, out number) || !Enum.TryParse(name, true, out state))
			{
				return ClaimState.Inactive;
			}
			return state;
		}
	}
}
