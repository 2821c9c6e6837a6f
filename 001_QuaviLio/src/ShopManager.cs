/*
 * Coordinates the shop: it owns the product components found under it, publishes shop state as
 * named values for other code to read, and routes in-app purchases. init must run after Awake has
 * gathered Products; it initializes IAP, each product, then the named values, and only then
 * subscribes to purchase, offer-pack and sale events. Purchases start in attempt_purchase, which
 * attaches per-offer listeners and a metrics snapshot. Completed purchases are awarded by the
 * currency products when they manage the offer name, and here from the offer's actions otherwise.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.Globalization;

public class ShopManager : MonoBehaviourSingleton<ShopManager>, INamedValueProvider
{
    // static events
    public static event System.Action<string> on_offer_purchase_successful_event;
    public static event System.Action<string> on_offer_purchase_failed_event;
    public static event System.Action on_shop_status_updated_event;

    // inspector.
    [SerializeField] private ResourceID m_primary_currency_resource_id;
    [SerializeField] private ResourceID m_premium_currency_resource_id;

    // properties.
    public List<ShopProductBase> Products { get; private set; }
    /// <summary>
    /// Read straight from IAPOfferActionRemoveAds on each access, so it follows that flag with no
    /// named value in between.
    /// </summary>
    public static bool RemoveAdsPurchased { get { return IAPOfferActionRemoveAds.HasPurchased; } }
    /// <summary>
    /// These wrappers read the named values created in register_named_values, so using them before
    /// init reaches that call dereferences a null field.
    /// </summary>
    public bool IsSaleEnabled { get { return m_sale_enabled.get_value(); } }
    public bool IsOfferPackAvailable { get { return m_is_offer_pack_available.get_value(); } }
    public bool HideRemoveAdsIcons { get { return m_hide_remove_ads_icons.get_value(); } set { m_hide_remove_ads_icons.set_value(value); } }

    // runtime.
    private NamedValueBool m_is_offer_pack_available = null;
    private NamedValueBool m_sale_enabled = null;
    private NamedValueBool m_remove_ads_product_availability = null;
    private NamedValueBool m_remove_ads_purchased = null;
    private NamedValueBool m_hide_remove_ads_icons = null;
    private NamedValueObject m_primary_currency_object = null;
    private NamedValueObject m_premium_currency_object = null;
    /// <summary>
    /// Built once in init and used to parse USD price strings, so separators and the currency
    /// symbol do not depend on the device culture.
    /// </summary>
    private CultureInfo m_culture_en_us = null;

    // debug.
    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    public static void debug_reset_remove_ads()
    {
        // Marked Conditional, so calls to this method are removed from builds where neither DEBUG
        // nor UNITY_EDITOR is defined. It offers the remove-ads product again and turns the banner
        // back on.
        MonoBehaviourSingleton<ShopManager>.Instance.m_remove_ads_product_availability.set_value(true);

        MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner(true);
    }

    // API.
    public List<object> get_shop_data()
    {
        // The list is positional and is read by index: [0] offer active flag, [1] offer data list
        // or null, [2] sale enabled flag, [3] sale time remaining in whole milliseconds or 0, [4]
        // current sale type as an int.
        List<object> list = new List<object>();

        // Offer Pack.
        list.Add(OfferPackManager.Instance.IsOfferActive);
        if(OfferPackManager.Instance.IsOfferActive)
        {
            // Get first element.
            OfferPackIAPElement default_iap_element = OfferPackManager.Instance.CurrentPack.get_default_iap_element();
            // Offer data is positional too: name, price as float, enabled, sold out, then primary,
            // premium and secondary currency.
            List<object> offer_pack_data = new List<object>();
            offer_pack_data.Add(default_iap_element.OfferName);
            float price = 0f;
            // The en-US culture with NumberStyles.Currency turns a string such as "$4.99" into
            // 4.99. If parsing fails, TryParse leaves price at 0, and that 0 is still added after
            // the error is logged.
            if(!float.TryParse(default_iap_element.USDPrice, NumberStyles.Currency, m_culture_en_us, out price))
                Debug.LogError("ShopManager:get_shop_data [Failed to parse input as float] This should never fail given IAP's should all pass real verifiable dollar amounts in the database. Input: " + default_iap_element.USDPrice);
            offer_pack_data.Add(price);
            offer_pack_data.Add(default_iap_element.IsEnabled);
            offer_pack_data.Add(default_iap_element.IsSoldOut);
            offer_pack_data.Add(default_iap_element.PrimaryCurrency);
            offer_pack_data.Add(default_iap_element.PremiumCurrency);
            offer_pack_data.Add(default_iap_element.SecondaryCurrency);

            list.Add(offer_pack_data);
        }
        else
        {
            // The null keeps the slot, so the sale entries sit at the same indices whether or not
            // an offer is active.
            list.Add(null);
        }

        // Sales.
        list.Add(IsSaleEnabled);
        // When the sale is off, the time slot holds 0 rather than being left out, which keeps the
        // positions fixed.
        if (IsSaleEnabled)
            list.Add((int)MonoBehaviourSingleton<ShopSaleManager>.Instance.SaleTimeRemaining.TotalMilliseconds);
        else
            list.Add(0);
        list.Add((int)MonoBehaviourSingleton<ShopSaleManager>.Instance.CurrentSaleType);

        return list;
    }

    // init.
    public void init()
    {
        // Paired with the Stop call at the end of init; both calls use an empty label.
        StopwatchHelper.Start(string.Empty);

        // Cache.
        m_culture_en_us = CultureInfo.CreateSpecificCulture("en-US");

        // Register callback(s).
        IAPManager.on_purchase_failed_event += on_purchase_failed_listener;

        // Remove Ads.     -If already purchased, don't even register for response callback.
        if (RemoveAdsPurchased)
            MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.set_ads_disabled(true);
        else
            IAPOfferActionRemoveAds.on_purchased_event += on_purchase_remove_ads_listener;

        // Init IAP.
        IAPManager.Instance.initialize(false);
        // These keys match entries that attempt_purchase adds to the purchase snapshot
        // ("UserGroup", "Value", "Tag").
        IAPManager.Instance.generic_metric_parameter_keys += new string[]
        {
            "ProgressionSnapshot",
            "UserGroup",
            "Value",
            "Tag",
        };

        // init Products
        foreach(ShopProductBase product in Products)
        {
            // Products initialise before register_named_values below. Each currency product
            // registers its own named values here and may subscribe to IAPManager events.
            product.init();
        }

        // Register Named Values.     -AFTER products have init'd so that the Products named values are sent before this is going to be updated.
        register_named_values();

        // Refreshers.
        m_remove_ads_product_availability.set_value(Platforms.platform == Platform.android && !Platforms.IsAmazonUnlocked && !IAPOfferActionRemoveAds.HasPurchased);
        // The availability flag above is true only on Android, with Platforms.IsAmazonUnlocked
        // false and no remove-ads purchase. For example, an unpurchased Android install gets true
        // and any other platform gets false.
        m_remove_ads_purchased.set_value(IAPOfferActionRemoveAds.HasPurchased);
        // Copied from ABVariables here; the HideRemoveAdsIcons setter can overwrite it later.
        m_hide_remove_ads_icons.set_value(ABVariables.HIDE_REMOVE_ADS.Value);

        // Resources.
        m_primary_currency_object.set_value(MonoBehaviourSingleton<ResourceManager>.Instance.load_prefab(m_primary_currency_resource_id));
        // Both currency prefabs are loaded through ResourceManager and exposed as named objects.
        m_premium_currency_object.set_value(MonoBehaviourSingleton<ResourceManager>.Instance.load_prefab(m_premium_currency_resource_id));

        // Final Callback Registrations.
        IAPManager.on_purchase_successful_event += on_purchase_successful_listener;
        // Activation and deactivation of an offer pack share one listener, which recomputes
        // availability and raises on_shop_status_updated_event.
        OfferPackManager.on_offer_activated_event += on_offer_status_changed_listener;
        OfferPackManager.on_offer_deactivated_event += on_offer_status_changed_listener;
        ShopSaleManager.on_sale_enabled_event += on_sale_enabled_listener;

        // Has the evnet already started for the first offer?     -ShopSaleManager inits before ShopManager, but it sends it's event when this initializes (and depends on the other) so we're missing it.
        if(MonoBehaviourSingleton<ShopSaleManager>.Instance.IsThemedSaleEnabled)
            on_sale_enabled_listener();

        StopwatchHelper.Stop(string.Empty);
    }
    public void register_named_values()
    {
        // Each entry is created with a default of false or null; init writes the real values right
        // after this method returns.
        m_is_offer_pack_available = NamedValueRegistry.Root.set_bool("Shop.IsOfferPackAvailable", false);
        m_sale_enabled = NamedValueRegistry.Root.set_bool("Shop.PrimaryCurrency.SaleEnabled", false);
        m_remove_ads_product_availability = NamedValueRegistry.Root.set_bool("Shop.RemoveAds.Enabled", false);
        m_remove_ads_purchased = NamedValueRegistry.Root.set_bool("Shop.RemoveAds.Purchased", false);
        m_hide_remove_ads_icons = NamedValueRegistry.Root.set_bool("Shop.HideRemoveAdsIcons", false);
        m_primary_currency_object = NamedValueRegistry.Root.set_object("Shop.PrimaryCurrencyObject", null);
        m_premium_currency_object = NamedValueRegistry.Root.set_object("Shop.PremiumCurrencyObject", null);
    }
    private void refresh_all_products()
    {
        // Asks each product to push its current amounts and prices into its named values, which is
        // needed after the sale state flips.
        foreach(ShopProductBase product in Products)
        {
            product.refresh_named_values();
        }
    }
    private void on_sale_enabled_listener()
    {
        // This listener always passes true; set_sale_enabled is public and also accepts false.
        set_sale_enabled(true);

        // Refresh products.
        refresh_all_products();
    }
    public void set_sale_enabled(bool enabled)
    {
        m_sale_enabled.set_value(enabled);
        // Availability is sale enabled OR offer active. With the sale off but an offer pack active
        // it stays true; with both off it becomes false.
        m_is_offer_pack_available.set_value(enabled || MonoBehaviourSingleton<OfferPackManager>.Instance.IsOfferActive);

        if (on_shop_status_updated_event != null)
            on_shop_status_updated_event();
    }
    private void on_purchase_remove_ads_listener()
    {
        // Unsubscribes itself first, so the flags below are written once for the single
        // subscription made in init.
        IAPOfferActionRemoveAds.on_purchased_event -= on_purchase_remove_ads_listener;

        // Set Values.
        m_remove_ads_product_availability.set_value(false);
        m_remove_ads_purchased.set_value(true);
    }
    private bool is_product_id_managed(string id)
    {
        // A null or empty id never counts as managed, so that purchase goes down the unmanaged
        // award path.
        if (string.IsNullOrEmpty(id))
            return false;

        // Core Shop Contents.
        foreach (ShopProductBase product in Products)
        {
            // NOTE: Right now the only managed product types are currencies which
            // return a type of ShopProductCurrencyBase. But these are also extended
            // in many manner of ways with new base types based on different currency
            // types. Leaving this in this ugly form for now until it's refactored.
            ShopProductCurrencyBase currency = product as ShopProductCurrencyBase;
            // Products that are not currency products are skipped; a match on either the regular
            // offer name or the sale offer name counts.
            if (currency == null)
                continue;

            // Regular.
            if (currency.OfferName == id)
                return true;

            // Sale.
            if (currency.SaleOfferName == id)
                return true;
        }

        // Offer Pack.
        if(OfferPackManager.Instance.CurrentPack != null )
        {
            OfferPackBase pack = OfferPackManager.Instance.CurrentPack;
            // Every IAP element of the current offer pack counts as managed as well. With no
            // current pack, this check is skipped.
            for(int i = 0; i < pack.OfferPackIAPElements.Length; ++i)
            {
                OfferPackIAPElement element = pack.OfferPackIAPElements[i];
                if(element.OfferName == id)
                    return true;
            }
        }

        return false;
    }
    private void on_purchase_successful_listener(IAPOffer offer)
    {
        // Add coins/cash.
        
        // If it's an unmanaged product.
        if (!is_product_id_managed(offer.Name))
        {
            // Only unmanaged offers are awarded here, from their actions. Managed currency offers
            // are awarded by their own product's purchase listener, so awarding them here too
            // would grant the currency twice. An action of neither currency type adds nothing.
            foreach (IAPOfferAction action in offer.OfferActions)
            {
                IAPOfferActionPremiumCurrency premium = action as IAPOfferActionPremiumCurrency;
                if (premium != null)
                {
                    int num_consumabes = premium.num_consumables;
                    MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, num_consumabes, PlayerResourceChangeType.InAppPurchase, offer.Name, null);
                }

                IAPOfferActionPrimaryCurrency primary = action as IAPOfferActionPrimaryCurrency;
                if (primary != null)
                {
                    int num_consumabes = primary.num_consumables;
                    MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PrimaryCurrency, num_consumabes, PlayerResourceChangeType.InAppPurchase, offer.Name, null);
                }
            }
        }

        // Unlock remove ads.
        IAPOfferActionRemoveAds.unlock();

        // The ad profile refresh and the offer-pack availability refresh run through
        // GameHelper.wait_to_call with this component, not inline.
        GameHelper.wait_to_call(
            this, delegate
            {
                MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.refresh_ad_profile();

                // For anyone who purchased the remove-ads package.
                refresh_offer_pack_availability();
            });
    }
    private void on_offer_status_changed_listener()
    {
        refresh_offer_pack_availability();

        // Show/hide.
        if (on_shop_status_updated_event != null)
            on_shop_status_updated_event();
    }
    /// <summary>
    /// Uses the same OR rule as set_sale_enabled, but reads the stored sale flag and raises no
    /// event itself.
    /// </summary>
    private void refresh_offer_pack_availability()
    {
        m_is_offer_pack_available.set_value(m_sale_enabled.get_value() || MonoBehaviourSingleton<OfferPackManager>.Instance.IsOfferActive);
    }

    #region Monobehaviour
    private void Awake()
    {
        // Instance is set in Awake, so other components can reach the shop before init runs.
        MonoBehaviourSingleton<ShopManager>.Instance = this;

        // GetComponentsInChildren includes this object and, by default, only active children; the
        // list is built once here.
        Products = new List<ShopProductBase>(GetComponentsInChildren<ShopProductBase>());
    }
    #endregion

    #region Core Logic
    /// <summary>
    /// Returns the first product of the given type cast to the currency base. It returns null when
    /// no product matches or when the match is not a currency product.
    /// </summary>
    private ShopProductCurrencyBase get_product_currency_by_type(ShopProductType type)
    {
        foreach (ShopProductBase product in Products)
        {
            if (product.ShopProductType == type)
                return product as ShopProductCurrencyBase;
        }

        return null;
    }
    public ShopProductType get_premium_currency_product_to_pay_for(int cost)
    {
        // Offer the smallest premium currency product that covers the cost so players
        // don't end up overspending on a big offer. Step up as needed.
        ShopProductType return_type;
        // Picks the smallest tier whose Value covers the cost, with equality counting. For tier
        // values 100 and 500, a cost of 100 gives One, 300 gives Two and 600 gives Three. Tier
        // Three's own Value is never checked.
        if (cost <= get_product_currency_by_type(ShopProductType.PremiumCurrencyOne).Value)
        {
            return_type = ShopProductType.PremiumCurrencyOne;
        }
        else if (cost <= get_product_currency_by_type(ShopProductType.PremiumCurrencyTwo).Value)
        {
            return_type = ShopProductType.PremiumCurrencyTwo;
        }
        else
        {
            return_type = ShopProductType.PremiumCurrencyThree;
        }

        return return_type;
    }
    #endregion

    #region Purchase Hooks
    /// <summary>
    /// Basic purchase failed callback.
    /// </summary>
    private void on_purchase_failed_listener(string reason)
    {
        // [AssetTypo - "Dozer";"Internet Connection Required";"Generic description of failure to complete in app purchase due to no internet availability."]
        if (NetworkStateManager.isConnected)
            StatusMessage.show_message("Purchase Cancelled", 3);
        else
            StatusMessage.show_message("Internet Connection Required", 3);
    }

    public void attempt_purchase_by_name(string offer_name, string source)
    {
        // The looked-up offer goes straight to attempt_purchase, which does nothing if it is null.
        IAPOffer offer = IAPManager.Instance.get_offer_by_name(offer_name);
        attempt_purchase(offer, source);
    }
    public void attempt_purchase(IAPOffer offer, string source, string tag = null)
    {
        // A null offer is ignored, with no event or message.
        if(offer != null)
        {
            // These per-offer listeners remove themselves when the offer reports either success or
            // failure.
            offer.on_purchase_successful_event += on_offer_purchase_successful_listener;
            offer.on_purchase_failed_event += on_offer_purchase_failed_listener;

            // Get data.
            MonoBehaviourSingleton<CoinDozerMetricsHandler>.Instance.update_global_data();
            Dictionary<string, string> progression_snapshot = CoinDozerMetricsHandler.build_progression_snapshot();
            // Dictionary.Add throws if a key already exists, so these keys must be absent from the
            // snapshot that build_progression_snapshot returns.
            progression_snapshot.Add("Source", source);
            progression_snapshot.Add("UserGroup", MonoBehaviourSingleton<ShopSaleManager>.Instance.CurrentOnBoardState.ToString());

            Dictionary<string, int> consumable_info = offer.consumable_info;
            // Value is added only when the offer has exactly one consumable entry. For example, a
            // single entry of 500 adds "500", while two entries add nothing.
            if (consumable_info.Count == 1)
                progression_snapshot.Add("Value", System.Linq.Enumerable.First(consumable_info.Values).ToString());

            if(!string.IsNullOrEmpty(tag))
                progression_snapshot.Add("Tag", tag);

            // Cleared for the duration of the purchase and set back to true in both per-offer
            // listeners below.
            SessionManager.start_new_session_on_resume = false;

            offer.purchase(progression_snapshot);
        }
    }
    private void on_offer_purchase_successful_listener(IAPOffer offer)
    {
        // The static event is raised before the listeners detach; the failure listener keeps the
        // same order.
        if (on_offer_purchase_successful_event != null)
            on_offer_purchase_successful_event(offer.Name);

        // Restore.
        offer.on_purchase_successful_event -= on_offer_purchase_successful_listener;
        offer.on_purchase_failed_event -= on_offer_purchase_failed_listener;
        SessionManager.start_new_session_on_resume = true;
    }
    private void on_offer_purchase_failed_listener(IAPOffer offer, string error)
    {
        if (on_offer_purchase_failed_event != null)
            on_offer_purchase_failed_event(offer.Name);

        // Restore.
        offer.on_purchase_successful_event -= on_offer_purchase_successful_listener;
        offer.on_purchase_failed_event -= on_offer_purchase_failed_listener;
        SessionManager.start_new_session_on_resume = true;
    }
    #endregion
}
