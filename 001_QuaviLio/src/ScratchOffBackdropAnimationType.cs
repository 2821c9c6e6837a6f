/// <summary>
/// Scratch-off backdrop animations, including double-points variants; zero is Invalid.
/// </summary>
public enum ScratchOffBackdropAnimationType {
		Invalid = 0,
		Intro = 1,
		Outro = 2,
		Shuffle = 3,
		Idle = 4,
		Collect = 5,
		DoublePointsIdle = 6,
		DoublePointsCollect = 7
	}
