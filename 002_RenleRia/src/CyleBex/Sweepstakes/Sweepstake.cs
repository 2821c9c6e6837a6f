using System;
using System.Collections.Generic;
using System.Linq;

namespace CyleBex.Sweepstakes
{
	/// <summary>
	/// An active sweepstake (a daily or weekly drawing) as SweepstakesManager puts it together from the server's
	/// answers: the drawing itself, the player's entry count in it, the entries the player can claim and the bonus
	/// entries its claims earn in other drawings.
	/// </summary>
	public class Sweepstake
	{
		/// <summary>
		/// The sweepstake's id.
		/// </summary>
		public string SweepstakeGUID { get; private set; }

		/// <summary>
		/// The title shown to the player.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// A SweepstakesUIType name ("daily", "weekly").
		/// </summary>
		public string Type { get; private set; }

		/// <summary>
		/// When entering opens, UTC.
		/// </summary>
		public DateTime StartDate { get; private set; }

		/// <summary>
		/// When entering closes and the drawing takes place, UTC.
		/// </summary>
		public DateTime EndDate { get; private set; }

		/// <summary>
		/// The most entries a player can have in it.
		/// </summary>
		public int MaxEntries { get; private set; }

		/// <summary>
		/// The player's entries in it.
		/// </summary>
		public int CurrentEntryCount { get; internal set; }

		/// <summary>
		/// The prize tiers, grand prize first.
		/// </summary>
		public List<RewardTierInfo> RewardTiers { get; private set; }

		/// <summary>
		/// How many winners the drawing has over all tiers.
		/// </summary>
		public int TotalWinners
		{
			get { return RewardTiers.Sum(x => x.NumWinners); }
		}

		/// <summary>
		/// The entries the player can claim now or later, ordered by StartDate.
		/// </summary>
		public List<EntryInfo> AvailableEntries { get; internal set; }

		/// <summary>
		/// The bonus entries that claims in this sweepstake earn in other sweepstakes.
		/// </summary>
		public List<AutoEntryInfo> AutoEntries { get; internal set; }

		/// <summary>
		/// By how much watching a video multiplies a claim; 1 (or 0) when the sweepstake offers no video.
		/// </summary>
		private int m_entry_claim_video_multiplier;

		/// <summary>
		/// Reads a sweepstake of the active-sweepstakes answer ("sweepstakes_guid", "name", "type", "start_date",
		/// "end_date", "max_entries", "entry_claim_video_multiplier", "reward_tiers"). The player's entries come with
		/// later answers.
		/// </summary>
		public Sweepstake(IDictionary<string, object> data)
		{
			SweepstakeGUID = SweepstakesJson.get_string(data, "sweepstakes_guid");
			Name = SweepstakesJson.get_string(data, "name");
			Type = SweepstakesJson.get_string(data, "type");
			StartDate = SweepstakesJson.get_date(data, "start_date");
			EndDate = SweepstakesJson.get_date(data, "end_date");
			MaxEntries = SweepstakesJson.get_int(data, "max_entries");
			m_entry_claim_video_multiplier = SweepstakesJson.get_int(data, "entry_claim_video_multiplier");
			RewardTiers = RewardTierInfo.read_list(data, "reward_tiers");
			AvailableEntries = new List<EntryInfo>();
			AutoEntries = new List<AutoEntryInfo>();
		}

		/// <summary>
		/// Whether a claim in this sweepstake can be multiplied by watching a video.
		/// </summary>
		public bool is_entry_claim_video_multiplier_available()
		{
			return m_entry_claim_video_multiplier > 1;
		}

		/// <summary>
		/// The first entry of the type that can be claimed now (by network time); the default entry (IsValidObject
		/// false) if there is none.
		/// </summary>
		public EntryInfo get_first_available_entry_by_type(string entry_type)
		{
			DateTime now = NetworkTime.ProjectedDate;
			return AvailableEntries.FirstOrDefault(x => x.EntryType == entry_type && x.StartDate <= now && now < x.EndDate);
		}

		/// <summary>
		/// Drops the entries whose claim time has ended (by network time).
		/// </summary>
		public void delete_expired_entries()
		{
			DateTime now = NetworkTime.ProjectedDate;
			AvailableEntries.RemoveAll(x => x.EndDate <= now);
		}
	}
}
