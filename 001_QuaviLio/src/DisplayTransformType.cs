/// <summary>
/// Display transform targets; no member has value 2, and after RotatingPuzzleDisplay at 3 the rest
/// count up to 8.
/// </summary>
public enum DisplayTransformType {
		Inactive,
		ChestRewardScreen,
		RotatingPuzzleDisplay = 3,
		CollectionInfoWidget,
		WelcomeBack,
		CollectionScreen,
		PrizlineInfoWidget,
		PrizelineScreen
	}
