/// <summary>
/// The apps of the maker that the game knows: the four flavours of this code base (Platforms.AppType tells which one
/// this build is) and the other games it promotes.
/// </summary>
public enum AppType
{
	/// <summary>The vanilla Coin Dozer.</summary>
	CoinDozer = 0,
	/// <summary>Coin Dozer: Pirates.</summary>
	CoinDozerPirates = 1,
	/// <summary>Coin Dozer: Haunted.</summary>
	CoinDozerHaunted = 2,
	/// <summary>Coin Dozer: Jackpot (casino).</summary>
	CoinDozerJackpot = 3,
	/// <summary>Prize Claw 2, promoted from the game.</summary>
	PrizeClaw2 = 4,
}
