using System.Collections.Generic;

namespace CyleBex.Sweepstakes
{
	/// <summary>
	/// The player's sweepstakes history: the drawings the player won, and what the player won this calendar year (the
	/// server keeps the yearly total for the tax limit). The default value is no history (IsValidObject false).
	/// </summary>
	public struct UserHistoryInfo
	{
		/// <summary>
		/// The total the player won in one calendar year.
		/// </summary>
		public struct YearWinnings
		{
			/// <summary>
			/// The calendar year.
			/// </summary>
			public int Year { get; private set; }

			/// <summary>
			/// The value won in that year, in dollars.
			/// </summary>
			public float CurrentWinnings { get; private set; }

			/// <summary>
			/// Reads "year" and "current_winnings".
			/// </summary>
			public YearWinnings(IDictionary<string, object> data) : this()
			{
				Year = SweepstakesJson.get_int(data, "year");
				CurrentWinnings = SweepstakesJson.get_float(data, "current_winnings");
			}
		}

		/// <summary>
		/// The drawings the player won, newest first as the server sends them.
		/// </summary>
		public List<DrawnSweepstakeInfo> Sweepstakes { get; private set; }

		/// <summary>
		/// What the player won this year.
		/// </summary>
		public YearWinnings CurrentYearWinnings { get; private set; }

		/// <summary>
		/// True for a history read from the server.
		/// </summary>
		public bool IsValidObject { get; private set; }

		/// <summary>
		/// Reads a history ("sweepstakes", "current_year_winnings"); drawings that name no sweepstake are left out.
		/// </summary>
		public UserHistoryInfo(IDictionary<string, object> data) : this()
		{
			Sweepstakes = new List<DrawnSweepstakeInfo>();
			foreach (Dictionary<string, object> item in SweepstakesJson.get_maps(data, "sweepstakes"))
			{
				DrawnSweepstakeInfo drawn = new DrawnSweepstakeInfo(item);
				if (drawn.IsValidObject)
				{
					Sweepstakes.Add(drawn);
				}
			}
			CurrentYearWinnings = new YearWinnings(SweepstakesJson.get_map(data, "current_year_winnings"));
			IsValidObject = data != null;
		}
	}
}
