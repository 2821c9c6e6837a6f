namespace RenleRia.Leaderboards
{
	/// <summary>
	/// One user's scores on one board, as a score request asks for them and its answer fills them in.
	/// A value type: the leaderboards fill the entries of a UserScore array in place.
	/// </summary>
	public struct UserScore
	{
		/// <summary>The user's id on the service named by user_type.</summary>
		public string user_id;

		/// <summary>The kind of id, e.g. "fb".</summary>
		public string user_type;

		/// <summary>The board's aggregate score, or -1 when nothing is known of the user.</summary>
		public int score;

		/// <summary>The board's lifetime score, or -1 when nothing is known of the user.</summary>
		public long lifetime_score;

		/// <summary>The daily scores, oldest first, or null when nothing is known of the user.</summary>
		public int[] daily_scores;
	}
}
