using System.Collections.Generic;

namespace CyleBex.Sweepstakes
{
	/// <summary>
	/// One prize tier of a drawing ("Grand Prize", "2nd Place", "3rd Place", "Honorable Mention", "Consolation"): how
	/// many win it, its prizes and, once drawn, the winners as "name#id". The default value is no tier (IsValidObject
	/// false, no lists), which is what List.Find gives when no tier matches.
	/// </summary>
	public struct RewardTierInfo
	{
		/// <summary>
		/// The tier's rank, 1 for the grand prize.
		/// </summary>
		public int Tier { get; private set; }

		/// <summary>
		/// The tier's name, e.g. "Grand Prize".
		/// </summary>
		public string TierIdentifier { get; private set; }

		/// <summary>
		/// How many entries win this tier.
		/// </summary>
		public int NumWinners { get; private set; }

		/// <summary>
		/// The winners drawn for this tier, each "display name#id"; empty before the drawing.
		/// </summary>
		public List<string> Winners { get; private set; }

		/// <summary>
		/// The prizes each winner of this tier gets.
		/// </summary>
		public List<RewardInfo> Rewards { get; private set; }

		/// <summary>
		/// True for a tier read from the server.
		/// </summary>
		public bool IsValidObject { get; private set; }

		/// <summary>
		/// Reads a tier ("tier", "tier_identifier", "num_winners", "winners", "rewards"); valid when it names itself.
		/// </summary>
		public RewardTierInfo(IDictionary<string, object> data) : this()
		{
			Tier = SweepstakesJson.get_int(data, "tier");
			TierIdentifier = SweepstakesJson.get_string(data, "tier_identifier");
			NumWinners = SweepstakesJson.get_int(data, "num_winners");
			Winners = SweepstakesJson.get_strings(data, "winners");
			Rewards = RewardInfo.read_list(data, "rewards");
			IsValidObject = data != null && !string.IsNullOrEmpty(TierIdentifier);
		}

		/// <summary>
		/// The valid tiers of a list field, in the server's order.
		/// </summary>
		internal static List<RewardTierInfo> read_list(IDictionary<string, object> data, string key)
		{
			List<RewardTierInfo> tiers = new List<RewardTierInfo>();
			foreach (Dictionary<string, object> item in SweepstakesJson.get_maps(data, key))
			{
				RewardTierInfo tier = new RewardTierInfo(item);
				if (tier.IsValidObject)
				{
					tiers.Add(tier);
				}
			}
			return tiers;
		}
	}
}
