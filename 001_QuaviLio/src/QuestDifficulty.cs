/// <summary>
/// Quest difficulty levels, from Easy at 0 to Hard at 2.
/// </summary>
public enum QuestDifficulty {
		Easy = 0,
		Medium = 1,
		Hard = 2
	}
