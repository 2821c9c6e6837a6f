/*
 * Grants premium currency for a shop product and starts its in-app purchase. on_attempt_purchase
 * shows a status message when offline or when the IAP manager is not initialized. Otherwise it
 * builds a source label and hands either the sale offer or the regular offer to the shop manager.
 * The two award methods credit Value or SaleValue under the matching offer name.
 */
using UnityEngine;

using TapjoySDKHelper;

public class ShopProductPremiumCurrency : ShopProductCurrencyBase
{
	#region Public Functions

	public override void award_product()
	{
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, Value, PlayerResourceChangeType.InAppPurchase, OfferName);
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
			// Invalid means the shop dialog recorded no source, so the caller's index is cast to
			// IAPPurchaseSource and its enum name is used instead.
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

			// Any active sale (themed, discount or debug) sends CurrentSaleOffer in place of
			// Offer.
			MonoBehaviourSingleton<ShopManager>.Instance.attempt_purchase (MonoBehaviourSingleton<ShopSaleManager>.Instance.IsAnySaleActive ? CurrentSaleOffer : Offer, shopDisplaySrc);
		}
	}
	public override void award_sale_product()
	{
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, SaleValue, PlayerResourceChangeType.InAppPurchase, SaleOfferName);
	}

	#endregion
}
