namespace CyleBex
{
	/// <summary>
	/// What an achievement is made of: its id, texts, progress towards a target and whether it is shown
	/// and claimed. Achievement adds the rules for changing the progress.
	/// </summary>
	public abstract class AchievementBase
	{
		/// <summary>
		/// The achievement's id, the same on every platform that reports it.
		/// </summary>
		public string Identifier { get; set; }

		/// <summary>
		/// The name shown to the player.
		/// </summary>
		public string DisplayName { get; set; }

		/// <summary>
		/// The text that tells the player how to earn it.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// True while the achievement is kept from the player's list.
		/// </summary>
		public bool IsHidden { get; set; }

		/// <summary>
		/// The progress made so far.
		/// </summary>
		public float CurrentAmount { get; set; }

		/// <summary>
		/// The progress at which the achievement is earned.
		/// </summary>
		public float TargetAmount { get; set; }

		/// <summary>
		/// True once the player has claimed what the achievement gives.
		/// </summary>
		public bool HasClaimed { get; set; }

		/// <summary>
		/// Free text a game keeps with the achievement.
		/// </summary>
		public string AdditionalData { get; set; }
	}
}
