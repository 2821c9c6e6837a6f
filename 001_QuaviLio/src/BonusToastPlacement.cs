/// <summary>
/// Screen corner for a bonus toast; UpperRight is the zero default.
/// </summary>
public enum BonusToastPlacement {
		UpperRight = 0,
		UpperLeft = 1
	}
