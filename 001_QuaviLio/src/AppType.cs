/// <summary>
/// The apps of the maker that the game knows: the four flavours of this code base (Platforms.AppType tells which one
/// this build is) and the other games it promotes.
/// </summary>
public enum AppType
{
	/// <summary>The vanilla edition of the game.</summary>
	CoinDozer = 0,
	/// <summary>The Pirates edition.</summary>
	CoinDozerPirates = 1,
	/// <summary>The Haunted edition.</summary>
	CoinDozerHaunted = 2,
	/// <summary>The Jackpot (casino) edition.</summary>
	CoinDozerJackpot = 3,
	/// <summary>Prize Claw 2, promoted from the game.</summary>
	PrizeClaw2 = 4,
}
