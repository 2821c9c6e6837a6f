public enum ScreenType
	{
		/// <summary>
		/// Values 6 and 7 are not used and Quit is 8.
		/// </summary>
		Invalid = 0,
		Main = 1,
		Puzzle = 2,
		Prize = 3,
		Welcome = 4,
		NewPrizeScreen = 5,
		Quit = 8
	}
