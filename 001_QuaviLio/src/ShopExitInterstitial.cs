/// <summary>
/// Shows an interstitial when the shop dialog closes, armed only when the shop opened for a reason
/// other than too little currency. A successful purchase disarms it, and it disarms itself before
/// showing, so each arming yields at most one show.
/// </summary>
public class ShopExitInterstitial : Interstitial
{
	public override void init()
	{
		base.init();

		this.disable();
		IAPManager.on_purchase_successful_event += this.on_purchase_successful_listener;
		DialogShop.on_shop_opened_event += this.on_shop_opened_listener;
		DialogShop.on_shop_dialog_closed_event += this.on_shop_dialog_closed_listener;
	}

	void on_purchase_successful_listener(IAPOffer obj)
	{
		this.disable();
	}

	void on_shop_opened_listener(ShopDisplaySource display_source)
	{
		if (display_source == ShopDisplaySource.NotEnoughCurrency)
			return;
		this.enable();
	}

	void on_shop_dialog_closed_listener(ShopDisplaySource display_source)
	{
		if (this.Enabled && this.can_show_interstitial())
		{
			this.disable();
			MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.show_interstitial(this, true);
		}
	}
}
