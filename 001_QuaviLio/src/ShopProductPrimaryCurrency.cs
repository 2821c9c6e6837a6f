/*
 * Same purchase flow as the premium product, but it credits primary currency. The purchase is
 * refused while offline or while IAP is uninitialized. The offer sent to the shop manager is the
 * sale offer whenever ShopSaleManager reports any sale active.
 */
using UnityEngine;

using TapjoySDKHelper;

public class ShopProductPrimaryCurrency: ShopProductCurrencyBase
{
	#region Public Functions

	public override void award_product()
	{
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PrimaryCurrency, Value, PlayerResourceChangeType.InAppPurchase, OfferName);
	}

	public override void on_attempt_purchase(int index, GameObject button)
	{
		if (!NetworkStateManager.isConnected || !IAPManager.Instance.Initialized)
		{
			StatusMessage.show_message("Internet Connection Required", 3f, false, false);
		}
		else
		{
			string shopDisplaySrc;
			// Without a recorded shop source, the label comes from the caller's index read as an
			// IAPPurchaseSource, so index should match a defined member.
			if (DialogShop.Source == ShopDisplaySource.Invalid)
			{
				// some shop products do not artibutue their source to the shop interface
				// define a default one instead
				shopDisplaySrc = ((IAPPurchaseSource)index).ToString();
			}
			else
			{
				shopDisplaySrc = DialogShop.Source.ToString();
			}
			MonoBehaviourSingleton<ShopManager>.Instance.attempt_purchase (MonoBehaviourSingleton<ShopSaleManager>.Instance.IsAnySaleActive ? CurrentSaleOffer : Offer, shopDisplaySrc);
		}
	}

	public override void award_sale_product()
	{
		// Credits SaleValue rather than Value and logs it under the sale offer's name.
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PrimaryCurrency, SaleValue, PlayerResourceChangeType.InAppPurchase, SaleOfferName);
	}

	#endregion
}
