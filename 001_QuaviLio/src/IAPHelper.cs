/*
 * Connects UI buttons and named values to the IAP manager. initialize registers a panel callback
 * and publishes four starter-pack dollar amounts as named values. It also subscribes to
 * sale-change, failure and remove-ads events, and initializes IAPManager before reading offers.
 * Every purchase entry point resolves an offer by name and hands it to attempt_purchase, which
 * attaches per-offer success and failure listeners, builds metrics properties, stops new sessions
 * from starting on resume and starts the purchase. Whichever listener fires raises a static event
 * with the offer name, detaches both listeners from that offer and allows new sessions on resume
 * again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class IAPHelper : MonoBehaviourSingleton<IAPHelper>
{
    /// <summary>
    /// These start at 0 in initialize and are overwritten only when the matching offer exists and
    /// lists a nonzero "Dollars" amount. The unlettered value is for pack one; A, B and C are for
    /// packs two, three and four.
    /// </summary>
    NamedValueInt s_starter_pack_dozer_dollar_amount;
    NamedValueInt s_starter_pack_a_dozer_dollar_amount;
    NamedValueInt s_starter_pack_b_dozer_dollar_amount;
    NamedValueInt s_starter_pack_c_dozer_dollar_amount;
    
    // external use events
    public static event Action<string> on_purchase_successful_event;
    public static event Action<string> on_purchase_failed_event;

    public void Awake()
    {
        Instance = this;
    }

    public void initialize()
    {
        DefaultCallbackRegistry.Instance.register_callback("IAPHelper.on_starter_pack_panel_button_click",                 new CallbackRegistryDelegate(on_starter_pack_panel_button_click));

        s_starter_pack_dozer_dollar_amount = NamedValueRegistry.Root.set_int("IAPHelper.StarterPackDozerDollarAmount",0);
        s_starter_pack_a_dozer_dollar_amount = NamedValueRegistry.Root.set_int("IAPHelper.StarterPackDozerADollarAmount",0);
        s_starter_pack_b_dozer_dollar_amount = NamedValueRegistry.Root.set_int("IAPHelper.StarterPackDozerBDollarAmount",0);
        s_starter_pack_c_dozer_dollar_amount = NamedValueRegistry.Root.set_int("IAPHelper.StarterPackDozerCDollarAmount",0);

        IAPManager.Instance.on_active_sale_changed_event += on_active_sale_changed_listener;
        IAPManager.on_purchase_failed_event += on_purchase_failed_listener;
        // If remove-ads is already owned, ads are disabled at once. Otherwise a one-shot listener
        // waits for that purchase.
        if(ShopManager.RemoveAdsPurchased)
        {
            MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.set_ads_disabled(true);
        }
        else
        {
            IAPOfferActionRemoveAds.on_purchased_event += on_purchase_remove_ads_listener;
        }

        // The offer lookups below run after this call, so they read the offers as IAPManager has
        // set them up.
        IAPManager.Instance.initialize();

        {
            IAPOffer offer = IAPManager.Instance.get_offer_by_name("offer.starter.pack.one");
            if(offer != null)
            {
                Dictionary<string,int> consumeable_info = offer.consumable_info;
                // The ContainsKey test comes first, so an offer without "Dollars" is skipped
                // rather than throwing. A zero amount keeps the default. Example: {"Dollars": 50}
                // sets the pack-one amount to 50.
                if(consumeable_info.ContainsKey("Dollars") && consumeable_info["Dollars"] != 0)
                {
                    s_starter_pack_dozer_dollar_amount.Value = consumeable_info["Dollars"];
                }
            }
        }
        {
            IAPOffer offer = IAPManager.Instance.get_offer_by_name("offer.starter.pack.two");
            if(offer != null)
            {
                Dictionary<string,int> consumeable_info = offer.consumable_info;
                if(consumeable_info.ContainsKey("Dollars") && consumeable_info["Dollars"] != 0)
                {
                    s_starter_pack_a_dozer_dollar_amount.Value = consumeable_info["Dollars"];
                }
            }
        }
        {
            IAPOffer offer = IAPManager.Instance.get_offer_by_name("offer.starter.pack.three");
            if(offer != null)
            {
                Dictionary<string,int> consumeable_info = offer.consumable_info;
                if(consumeable_info.ContainsKey("Dollars") && consumeable_info["Dollars"] != 0)
                {
                    s_starter_pack_b_dozer_dollar_amount.Value = consumeable_info["Dollars"];
                }
            }
        }
        {
            IAPOffer offer = IAPManager.Instance.get_offer_by_name("offer.starter.pack.four");
            if(offer != null)
            {
                Dictionary<string,int> consumeable_info = offer.consumable_info;
                if(consumeable_info.ContainsKey("Dollars") && consumeable_info["Dollars"] != 0)
                {
                    s_starter_pack_c_dozer_dollar_amount.Value = consumeable_info["Dollars"];
                }
            }
        }
    }

    private void on_purchase_remove_ads_listener()
    {
        // The listener removes itself on its first call, so later remove-ads purchase events do
        // nothing here.
        IAPOfferActionRemoveAds.on_purchased_event -= on_purchase_remove_ads_listener;
        // disable ads
        MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.set_ads_disabled(true);
    }

    private void on_active_sale_changed_listener(IIAPSale old_sale, IIAPSale new_sale)
    {
        ProductSaleManager.update_time_remaining_on_sale();
    }

    /// <summary>
    /// This one-argument overload is attached to IAPManager's global failure event; the
    /// two-argument overload further down handles per-offer failures. The message depends on
    /// connectivity: "Purchase Cancelled" when connected, otherwise "Internet Connection Required".
    /// </summary>
    private void on_purchase_failed_listener(string reason)
    {
        if(NetworkStateManager.isConnected)
        {
            StatusMessage.show_message("Purchase Cancelled", 3f);
        }
        else
        {
            StatusMessage.show_message("Internet Connection Required", 3f);
        }
    }

    public void attempt_coin_purchase(List<string> offer_names)
    {
        // An empty list returns without a message. Connectivity is checked before any offer
        // lookup.
        if(offer_names.Count == 0)
        {
            return;
        }

        if(!NetworkStateManager.isConnected)
        {
            StatusMessage.show_message("Internet Connection Required", 3f);
            return;
        }

        // Just check for the first thing we can buy
        IAPOffer thisOffer = null;
        // Names are tried in list order, and only the first one that resolves to an enabled offer
        // is bought. Example: for ["a", "b"], where "a" is missing and "b" is enabled, "b" is
        // bought. If no name qualifies, nothing happens and no message is shown.
        foreach(string offerName in offer_names)
        {
            thisOffer = IAPManager.Instance.get_offer_by_name(offerName);
            if(thisOffer != null)
            {
                if(thisOffer.OfferEnabled)
                {
                    attempt_purchase(thisOffer, DialogShop.Source.ToString());
                    return;
                }
            }
        }
    }

    public void attempt_dollar_purchase(string offer_name)
    {
        // Only the exact empty string is rejected here, and connectivity is not checked. A name
        // that does not resolve gives null, which attempt_purchase ignores.
        if(offer_name == string.Empty)
        {
            return;
        }

        IAPOffer offer = IAPManager.Instance.get_offer_by_name(offer_name);

        attempt_purchase(offer, DialogShop.Source.ToString());
    }
    
    public void on_remove_ads_interstitial_button_click(int index_in, GameObject object_in)
    {
        CoinDozerMetricsHandler.track_remove_ads_event("Pressed", "RemoveAdsInterstitial" + MultivariativeTestManager.RemoveAdsPrefix, null);

        IAPOffer offer = IAPManager.Instance.get_offer_by_name("offer.remove.ads.one");
        attempt_purchase(offer, "RemoveAdsInterstitial");
    }

    public void on_starter_pack_button_click()
    {
        // The offer name comes from ProductSaleManager. This method and the panel variant below
        // differ only in the source label they record.
        IAPOffer starter_pack_offer = IAPManager.Instance.get_offer_by_name(MonoBehaviourSingleton<ProductSaleManager>.Instance.StarterPackOffer);
        attempt_purchase(starter_pack_offer, DialogShop.Source.ToString());
    }

    public void on_starter_pack_panel_button_click(int index_in, GameObject object_in)
    {
        IAPOffer starter_pack_offer = IAPManager.Instance.get_offer_by_name(MonoBehaviourSingleton<ProductSaleManager>.Instance.StarterPackOffer);
        attempt_purchase(starter_pack_offer, "StarterPackPanel");
    }

    public void on_starter_pack_A_button_click()
    {
        IAPOffer starter_pack_offer_a = IAPManager.Instance.get_offer_by_name("offer.starter.pack.two");
        attempt_purchase(starter_pack_offer_a, "StarterPackPanelA");
    }

    public void on_starter_pack_B_button_click()
    {
        IAPOffer starter_pack_offer_b = IAPManager.Instance.get_offer_by_name("offer.starter.pack.three");
        attempt_purchase(starter_pack_offer_b, "StarterPackPanelB");
    }

    public void on_starter_pack_C_button_click()
    {
        IAPOffer starter_pack_offer_c = IAPManager.Instance.get_offer_by_name("offer.starter.pack.four"); 
        attempt_purchase(starter_pack_offer_c, "StarterPackPanelC");
    }    
    
    public void attempt_purchase_by_name(string offer_name, string source)
    {
        IAPOffer offer = IAPManager.Instance.get_offer_by_name(offer_name);
        attempt_purchase(offer, source);
    }

    public void attempt_purchase(IAPOffer offer, string source, string tag = null)
    {
        // A null offer does nothing: there is no message and no subscription.
        if(offer != null)
        {
            // Both listeners are attached for each purchase and detached together by whichever of
            // them fires, so each attempt adds exactly one pair to the offer.
            offer.on_purchase_successful_event += on_purchase_successful_listener;
            offer.on_purchase_failed_event += on_purchase_failed_listener;

            MonoBehaviourSingleton<CoinDozerMetricsHandler>.Instance.update_global_data();
            Dictionary<string,string> properties_to_track = CoinDozerMetricsHandler.build_progression_snapshot(null);
            properties_to_track.Add("Source", source);

            Dictionary<string,int> consumable_info = offer.consumable_info;
            // Value is recorded only for offers with a single consumable. Example: {"Coins": 500}
            // adds Value = "500"; offers with several consumables omit it.
            if(consumable_info.Count == 1)
            {
                properties_to_track.Add("Value", consumable_info.Values.First().ToString());
            }

            if(!string.IsNullOrEmpty(tag))
            {
                properties_to_track.Add("Tag", tag);
            }

            // The flag stays false while the purchase is pending. Both per-offer listeners set it
            // back to true.
            SessionManager.start_new_session_on_resume = false;

            offer.purchase(properties_to_track);
        }
    }

    private void on_purchase_successful_listener(IAPOffer offer)
    {
        // The null test skips raising the event when it has no subscribers.
        if (on_purchase_successful_event != null)
        {
            on_purchase_successful_event(offer.Name);
        }

        offer.on_purchase_successful_event -= on_purchase_successful_listener; 
        offer.on_purchase_failed_event -= on_purchase_failed_listener;

        SessionManager.start_new_session_on_resume = true;
    }

    private void on_purchase_failed_listener(IAPOffer offer, string error)
    {
        if (on_purchase_failed_event != null)
        {
            on_purchase_failed_event(offer.Name);
        }

        offer.on_purchase_successful_event -= on_purchase_successful_listener; 
        offer.on_purchase_failed_event -= on_purchase_failed_listener;

        SessionManager.start_new_session_on_resume = true;
    }
}
