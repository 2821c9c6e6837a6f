using System.Collections.Generic;

namespace CyleBex.Sweepstakes
{
	/// <summary>
	/// List helpers of the sweepstakes code: reads of an entry list that give the default entry (IsValidObject false)
	/// instead of throwing (the general list helpers are in CollectionExtensions).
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
	}
}
