/// <summary>
/// Layer a flyoff appears in, screens or popups; zero is Invalid.
/// </summary>
public enum FlyoffDepth {
		Invalid = 0,
		Screens = 1,
		Popups = 2
	}
