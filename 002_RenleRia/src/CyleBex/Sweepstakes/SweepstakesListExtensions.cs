using System.Collections.Generic;

namespace CyleBex.Sweepstakes
{
	/// <summary>
	/// List helpers of the sweepstakes code: reads of an entry list that give the default entry (IsValidObject false)
	/// instead of throwing, a check for no prizes, and adding a sweepstake type to a list once.
	/// </summary>
	public static class SweepstakesListExtensions
	{
		/// <summary>
		/// The first entry; the default entry if the list is empty or null.
		/// </summary>
		public static EntryInfo first(this List<EntryInfo> entries)
		{
			return entries.value_or_default(0);
		}

		/// <summary>
		/// The entry at the index; the default entry if the index is out of range or the list is null.
		/// </summary>
		public static EntryInfo value_or_default(this List<EntryInfo> entries, int index)
		{
			if (entries == null || index < 0 || index >= entries.Count)
			{
				return new EntryInfo();
			}
			return entries[index];
		}

		/// <summary>
		/// True if there is no prize list or it is empty.
		/// </summary>
		public static bool is_null_or_empty(this List<RewardInfo> rewards)
		{
			return rewards == null || rewards.Count == 0;
		}

		/// <summary>
		/// Adds the value unless the list already holds it; true if it was added.
		/// </summary>
		public static bool add_unique(this List<string> values, string value)
		{
			if (values.Contains(value))
			{
				return false;
			}
			values.Add(value);
			return true;
		}
	}
}
