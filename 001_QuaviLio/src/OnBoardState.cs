/// <summary>
/// Named onboarding states of the shop sale funnel (ShopSaleManager.OnBoardingState).
/// </summary>
public static class OnBoardState
{
	/// <summary>
	/// The player has left the onboarding funnel by buying something, so sale values apply as
	/// they do for everyone.
	/// </summary>
	public const ShopSaleManager.OnBoardingState NOT_ON_BOARDING = ShopSaleManager.OnBoardingState.Converted;
}
