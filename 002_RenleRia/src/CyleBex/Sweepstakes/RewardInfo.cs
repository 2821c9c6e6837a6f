using System.Collections.Generic;

namespace CyleBex.Sweepstakes
{
	/// <summary>
	/// One prize of a reward tier or of a won drawing: its type ("PremiumCurrency" in Dozer Dollars, "AmazonGiftCard" in
	/// cents) and amount. The default value is no prize (IsValidObject false), which is what List.Find gives when no
	/// prize matches.
	/// </summary>
	public struct RewardInfo
	{
		/// <summary>
		/// The prize type, e.g. "PremiumCurrency" or "AmazonGiftCard".
		/// </summary>
		public string RewardType { get; private set; }

		/// <summary>
		/// The amount: Dozer Dollars, or cents of a gift card.
		/// </summary>
		public int RewardAmount { get; private set; }

		/// <summary>
		/// True for a prize read from the server; false for the default value.
		/// </summary>
		public bool IsValidObject { get; private set; }

		/// <summary>
		/// Reads a prize ("reward_type", "reward_amount"); valid when it names a type.
		/// </summary>
		public RewardInfo(IDictionary<string, object> data) : this()
		{
			RewardType = SweepstakesJson.get_string(data, "reward_type");
			RewardAmount = SweepstakesJson.get_int(data, "reward_amount");
			IsValidObject = !string.IsNullOrEmpty(RewardType);
		}

		/// <summary>
		/// The valid prizes of a list field.
		/// </summary>
		internal static List<RewardInfo> read_list(IDictionary<string, object> data, string key)
		{
			List<RewardInfo> rewards = new List<RewardInfo>();
			foreach (Dictionary<string, object> item in SweepstakesJson.get_maps(data, key))
			{
				RewardInfo reward = new RewardInfo(item);
				if (reward.IsValidObject)
				{
					rewards.Add(reward);
				}
			}
			return rewards;
		}
	}
}
