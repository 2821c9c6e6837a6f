/// <summary>
/// Where a coin gain came from, for the older coin path (CoinManager.add_coin_to_player). The
/// coin HUD picks its message by it: bought, gift and mystery box coins say "Coins!", free
/// sources say "Free Coins!", debug adds "(DEBUG)", and the rest show nothing.
/// </summary>
public enum PlayerResourceChangeSource
{
	Debug = 0,
	Tutorial = 1,
	IAP = 2,
	DailyGift = 3,
	MysteryBox = 4,
	GameCenter = 5,
	OfferWall = 6,
	IncentiveAd = 7,
	AddCoinsIncentive = 8
}
