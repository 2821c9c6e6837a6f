using System;
using System.Collections.Generic;
using System.Linq;

namespace CyleBex.Sweepstakes
{
	/// <summary>
	/// An entry the player can claim in a sweepstake: it can be claimed from StartDate until EndDate and gives
	/// NumEntriesAwarded entries. The daily draw offers one "general" entry a day. The default value is no entry
	/// (IsValidObject false).
	/// </summary>
	public struct EntryInfo
	{
		/// <summary>
		/// The entry's id, sent back to claim it.
		/// </summary>
		public string EntryGUID { get; private set; }

		/// <summary>
		/// The kind of entry; "general" for the daily entry.
		/// </summary>
		public string EntryType { get; private set; }

		/// <summary>
		/// From when the entry can be claimed, UTC.
		/// </summary>
		public DateTime StartDate { get; private set; }

		/// <summary>
		/// Until when the entry can be claimed, UTC.
		/// </summary>
		public DateTime EndDate { get; private set; }

		/// <summary>
		/// How many entries claiming it gives.
		/// </summary>
		public int NumEntriesAwarded { get; private set; }

		/// <summary>
		/// True for an entry read from the server.
		/// </summary>
		public bool IsValidObject { get; private set; }

		/// <summary>
		/// Reads an entry ("entry_guid", "entry_type", "start_date", "end_date", "num_entries_awarded"); valid when it
		/// has an id.
		/// </summary>
		public EntryInfo(IDictionary<string, object> data) : this()
		{
			EntryGUID = SweepstakesJson.get_string(data, "entry_guid");
			EntryType = SweepstakesJson.get_string(data, "entry_type");
			StartDate = SweepstakesJson.get_date(data, "start_date");
			EndDate = SweepstakesJson.get_date(data, "end_date");
			NumEntriesAwarded = SweepstakesJson.get_int(data, "num_entries_awarded");
			IsValidObject = !string.IsNullOrEmpty(EntryGUID);
		}

		/// <summary>
		/// The valid entries of a list field, ordered by StartDate (the order the client's entry search expects).
		/// </summary>
		internal static List<EntryInfo> read_list(IDictionary<string, object> data, string key)
		{
			List<EntryInfo> entries = new List<EntryInfo>();
			foreach (Dictionary<string, object> item in SweepstakesJson.get_maps(data, key))
			{
				EntryInfo entry = new EntryInfo(item);
				if (entry.IsValidObject)
				{
					entries.Add(entry);
				}
			}
			// OrderBy is a stable sort, so entries that start together keep the server's order.
			return entries.OrderBy(x => x.StartDate).ToList();
		}
	}
}
