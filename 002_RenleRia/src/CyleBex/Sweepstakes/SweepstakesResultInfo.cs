using System;
using System.Collections.Generic;

namespace CyleBex.Sweepstakes
{
	/// <summary>
	/// The outcome of one drawing as the server reports it to a player who had entries: the tiers with their winners,
	/// the player's entry count and the player's own prize tier. A drawing that has ended but is not drawn yet comes as
	/// an uncalculated result. The default value is no result (IsValidObject false).
	/// </summary>
	public struct SweepstakesResultInfo
	{
		/// <summary>
		/// The drawing's sweepstake.
		/// </summary>
		public string SweepstakeGUID { get; private set; }

		/// <summary>
		/// The sweepstake's type, a SweepstakesUIType name ("daily", "weekly").
		/// </summary>
		public string Type { get; private set; }

		/// <summary>
		/// When the sweepstake ended (the drawing date), UTC.
		/// </summary>
		public DateTime EndDate { get; private set; }

		/// <summary>
		/// When the result, and a prize in it, can no longer be claimed, UTC.
		/// </summary>
		public DateTime ExpireDate { get; private set; }

		/// <summary>
		/// How many entries the player had in the drawing.
		/// </summary>
		public int UserEntryCount { get; private set; }

		/// <summary>
		/// The prize tiers with their winners.
		/// </summary>
		public List<RewardTierInfo> RewardTiers { get; private set; }

		/// <summary>
		/// The tier the player won, with its prizes; a tier with no prizes (IsValidObject false) if the player won none.
		/// </summary>
		public RewardTierInfo UserReward { get; private set; }

		/// <summary>
		/// False while the server has not drawn the winners yet.
		/// </summary>
		public bool IsCalculated { get; private set; }

		/// <summary>
		/// True for a result read from the server.
		/// </summary>
		public bool IsValidObject { get; private set; }

		/// <summary>
		/// Reads a result ("sweepstakes_guid", "type", "end_date", "expire_date", "user_entry_count", "reward_tiers",
		/// "user_reward", "is_calculated"); valid when it names its sweepstake.
		/// </summary>
		public SweepstakesResultInfo(IDictionary<string, object> data) : this()
		{
			SweepstakeGUID = SweepstakesJson.get_string(data, "sweepstakes_guid");
			Type = SweepstakesJson.get_string(data, "type");
			EndDate = SweepstakesJson.get_date(data, "end_date");
			ExpireDate = SweepstakesJson.get_date(data, "expire_date");
			UserEntryCount = SweepstakesJson.get_int(data, "user_entry_count");
			RewardTiers = RewardTierInfo.read_list(data, "reward_tiers");
			UserReward = new RewardTierInfo(SweepstakesJson.get_map(data, "user_reward"));
			IsCalculated = SweepstakesJson.get_bool(data, "is_calculated");
			IsValidObject = !string.IsNullOrEmpty(SweepstakeGUID);
		}
	}
}
