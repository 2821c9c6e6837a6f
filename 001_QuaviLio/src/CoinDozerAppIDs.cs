/// <summary>
/// The PlayHaven placements (content ids) the game shows content at; each is the name the placement has on the
/// PlayHaven dashboard.
/// </summary>
public static class CoinDozerAppIDs
{
	/// <summary>The everyday interstitial.</summary>
	public const string PlayHavenInterstitialContentID01 = "interstitial_01";
	/// <summary>The second interstitial (quota-adjusted moments, returns to the game).</summary>
	public const string PlayHavenInterstitialContentID02 = "interstitial_02";
	/// <summary>The first "more games" page.</summary>
	public const string PlayHavenMoreGamesContentID01 = "more_games_01";
	/// <summary>The second "more games" page.</summary>
	public const string PlayHavenMoreGamesContentID02 = "more_games_02";
	/// <summary>The third "more games" page.</summary>
	public const string PlayHavenMoreGamesContentID03 = "more_games_03";
	/// <summary>Shown when the player quits.</summary>
	public const string PlayHavenQuitInterstitialContentID = "quit_interstitial";
	/// <summary>Shown when the player enters the menu.</summary>
	public const string PlayHavenEntersMenu = "enters_menu";
	/// <summary>Shown when the player leaves the shop without buying.</summary>
	public const string PlayHavenExitsShopWithoutPurchase = "exits_shop_without_purchase";
	/// <summary>Shown at game launch, variant A.</summary>
	public const string PlayHavenGameLaunchA = "game_launch_a";
	/// <summary>Shown at game launch, variant B.</summary>
	public const string PlayHavenGameLaunchB = "game_launch_b";
}
