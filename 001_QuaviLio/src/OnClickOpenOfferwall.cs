/*
 * Opens the offerwall for the serialized placement. Before that, it sets the incentive currency
 * the placement belongs to.
 */
using UnityEngine;

public class OnClickOpenOfferwall : OnClickBase
{
    [SerializeField] private OfferWallPlacement m_placement = OfferWallPlacement.Invalid;
	#region Public Methods
	public void OnClick()
	{
        // Nothing opens while an interstitial ad is up or more-games content is still loading.
        if (AdSystemCoinDozer.IsInterstitialActive || AdSystemCoinDozer.IsWaitingForMoreGamesContent) {
            return;
        }
        // Placements whose numeric value falls within 0 to 100, as MathHelper.within judges it,
        // count as primary currency. All others count as premium.
        if (MathHelper.within((int)m_placement, 0, 100)) {
            MonoBehaviourSingleton<IncentiveManager>.Instance.set_current_incentive(IncentiveRewardType.PrimaryCurrency);
        } else {
            MonoBehaviourSingleton<IncentiveManager>.Instance.set_current_incentive(IncentiveRewardType.PremiumCurrency);
        }
		MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance.show_offerwall(m_placement);
	}
	#endregion
}
