public enum ScreenType
	{
		/// <summary>
		/// Values 6 and 7 are not used and Quit is 8.
		/// </summary>
		Invalid = 0,
		None = Invalid, // Another name for no screen.
		Main = 1,
		Puzzle = 2,
		Prize = 3,
		Welcome = 4,
		NewPrizeScreen = 5,
		Quit = 8,
		// Screens that older callers name; they come after Quit so the numbers above stay the same.
		MachineSelect = 9, DozerDollarShop = 10, CoinShop = 11, Menu = 12, Info = 13, HUB = 14
	}
