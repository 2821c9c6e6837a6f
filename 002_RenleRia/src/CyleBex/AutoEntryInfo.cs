using System.Collections.Generic;
using CyleBex.Sweepstakes;

namespace CyleBex
{
	/// <summary>
	/// Bonus entries that one sweepstake's claims earn in another: every RequiredEntryCount entries claimed in the daily
	/// draw give NumEntriesAwarded entries in the weekly draw named by SweepstakeGUID. The default value is no auto
	/// entry (IsValidObject false).
	/// </summary>
	public struct AutoEntryInfo
	{
		/// <summary>
		/// The sweepstake that receives the bonus entries.
		/// </summary>
		public string SweepstakeGUID { get; private set; }

		/// <summary>
		/// How many entries must be claimed for one bonus award.
		/// </summary>
		public int RequiredEntryCount { get; private set; }

		/// <summary>
		/// How many entries count toward the next bonus award (0 up to RequiredEntryCount - 1).
		/// </summary>
		public int CurrentEntryProgress { get; private set; }

		/// <summary>
		/// How many bonus entries one award gives.
		/// </summary>
		public int NumEntriesAwarded { get; private set; }

		/// <summary>
		/// True for an auto entry read from the server.
		/// </summary>
		public bool IsValidObject { get; private set; }

		/// <summary>
		/// Reads an auto entry ("sweepstakes_guid", "required_entry_count", "current_entry_progress",
		/// "num_entries_awarded"); valid when it names its sweepstake and needs at least one entry.
		/// </summary>
		public AutoEntryInfo(IDictionary<string, object> data) : this()
		{
			SweepstakeGUID = SweepstakesJson.get_string(data, "sweepstakes_guid");
			RequiredEntryCount = SweepstakesJson.get_int(data, "required_entry_count");
			CurrentEntryProgress = SweepstakesJson.get_int(data, "current_entry_progress");
			NumEntriesAwarded = SweepstakesJson.get_int(data, "num_entries_awarded");
			IsValidObject = !string.IsNullOrEmpty(SweepstakeGUID) && RequiredEntryCount > 0;
		}

		/// <summary>
		/// The valid auto entries of a list field.
		/// </summary>
		internal static List<AutoEntryInfo> read_list(IDictionary<string, object> data, string key)
		{
			List<AutoEntryInfo> auto_entries = new List<AutoEntryInfo>();
			foreach (Dictionary<string, object> item in SweepstakesJson.get_maps(data, key))
			{
				AutoEntryInfo auto_entry = new AutoEntryInfo(item);
				if (auto_entry.IsValidObject)
				{
					auto_entries.Add(auto_entry);
				}
			}
			return auto_entries;
		}
	}
}
