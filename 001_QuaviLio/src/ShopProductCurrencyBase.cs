/*
 * Shared behaviour for currency products. Offer names and amounts come from ABVariables on every
 * read, and the matching IAP offers are looked up by name and cached until that name changes. init
 * subscribes to purchase success and, if IAPManager is not yet initialized, to its initialized
 * event, then runs the base order of registration and refresh. refresh_named_values always writes
 * the amounts but writes prices only once IAPManager is initialized. A successful purchase is
 * routed to award_product or award_sale_product by comparing offer names.
 */
using UnityEngine;

public abstract class ShopProductCurrencyBase : ShopProductBase
{
    // inspector vars
    [SerializeField] private string m_offer_name_leanplum_id;
    [SerializeField] private string m_value_leanplum_id;
    [SerializeField] private string m_sale_offer_name_leanplum_id;
    [SerializeField] private string m_discount_1_offer_name_leanplum_id;
    [SerializeField] private string m_discount_2_offer_name_leanplum_id;
    [SerializeField] private string m_sale_value_leanplum_id;
    [SerializeField] private string m_price_named_value_key;
    [SerializeField] private string m_discount_price_named_value_key;
    [SerializeField] private string m_value_named_value_key;
    [SerializeField] private string m_sale_value_named_value_key;

    // properties.
    public string OfferName { get { return ABVariables.get_string(m_offer_name_leanplum_id); } }        // VIP Level changes offers, which means we always need to access it dynamically!
    /// <summary>
    /// Like OfferName, the amount is read on each access and not cached, so a changed A/B value
    /// shows on the next refresh.
    /// </summary>
    public int Value { get { return ABVariables.get_int(m_value_leanplum_id); } }
    public string SaleOfferName { get { return ABVariables.get_string(m_sale_offer_name_leanplum_id); } }
    public string Discount1OfferName { get { return ABVariables.get_string(m_discount_1_offer_name_leanplum_id); } }
    public string Discount2OfferName { get { return ABVariables.get_string(m_discount_2_offer_name_leanplum_id); } }
    public int SaleValue
    {
        get
        {
            // During onboarding, unless a seasonal sale is running, the sale value falls back to
            // the regular value; otherwise the sale value variable is used. For example, with a
            // regular value of 100 and a sale value of 150, an onboarding player outside a
            // seasonal sale sees 100.
            if (MonoBehaviourSingleton<ShopSaleManager>.Instance.CurrentOnBoardState != OnBoardState.NOT_ON_BOARDING && MonoBehaviourSingleton<ShopSaleManager>.Instance.CurrentSaleType != ShopSaleManager.ShopSaleType.Seasonal)
                return ABVariables.get_int(m_value_leanplum_id);
            else
                return ABVariables.get_int(m_sale_value_leanplum_id);
        }
    }
    protected IAPOffer Offer
    {
        get
        {
            // The offer is cached, and looked up again whenever OfferName no longer matches it.
            if (m_iap_offer == null || m_iap_offer.Name != OfferName)
                m_iap_offer = IAPManager.Instance.get_offer_by_name(OfferName);

            // Outside the editor, a missing offer is logged on every access, and null is returned.
            if (!Application.isEditor && m_iap_offer == null)
                Debug.LogError("invalid offer name: " + OfferName + " - check Leanplum?");

            return m_iap_offer;
        }
    }
    protected IAPOffer SaleOffer
    {
        get
        {
            // Same caching as Offer: the cached offer is reused while its name still equals
            // SaleOfferName and is looked up again otherwise. A null result is retried on every
            // access.
            if (m_sale_iap_offer == null || m_sale_iap_offer.Name != SaleOfferName)
                m_sale_iap_offer = IAPManager.Instance.get_offer_by_name(SaleOfferName);

            if (!Application.isEditor && m_sale_iap_offer == null)
                Debug.LogError("invalid offer name: " + SaleOfferName + " - check Leanplum?");

            return m_sale_iap_offer;
        }
    }
    protected IAPOffer Discount1Offer
    {
        get
        {
            if (m_discount1_iap_offer == null || m_discount1_iap_offer.Name != Discount1OfferName)
                m_discount1_iap_offer = IAPManager.Instance.get_offer_by_name(Discount1OfferName);

            if (!Application.isEditor && m_discount1_iap_offer == null)
                Debug.LogError("invalid offer name: " + Discount1OfferName + " - check Leanplum?");

            return m_discount1_iap_offer;
        }
    }
    protected IAPOffer Discount2Offer
    {
        get
        {
            if (m_discount2_iap_offer == null || m_discount2_iap_offer.Name != Discount2OfferName)
                m_discount2_iap_offer = IAPManager.Instance.get_offer_by_name(Discount2OfferName);

            if (!Application.isEditor && m_discount2_iap_offer == null)
                Debug.LogError("invalid offer name: " + Discount2OfferName + " - check Leanplum?");

            return m_discount2_iap_offer;
        }
    }
    protected IAPOffer CurrentSaleOffer
    {
        get
        {
            // Discount1 and Discount2 sale types pick their discount offer; any other sale type
            // falls back to SaleOffer.
            if (MonoBehaviourSingleton<ShopSaleManager>.Instance.CurrentSaleType == ShopSaleManager.ShopSaleType.Discount1)
                return Discount1Offer;
            else if (MonoBehaviourSingleton<ShopSaleManager>.Instance.CurrentSaleType == ShopSaleManager.ShopSaleType.Discount2)
                return Discount2Offer;
            return SaleOffer;
        }
    }
    /// <summary>
    /// Caches for the four offer getters; each is replaced when its offer name changes.
    /// </summary>
    private IAPOffer m_iap_offer;                   // cached
    private IAPOffer m_sale_iap_offer;              // cached
    private IAPOffer m_discount1_iap_offer;              // cached
    private IAPOffer m_discount2_iap_offer;              // cached

    // runtime.
    private NamedValueString m_price = null;
    /// <summary>
    /// These named value handles are null until register_named_values runs, which
    /// ShopProductBase.init does before the first refresh.
    /// </summary>
    private NamedValueString m_discount_price = null;
    private NamedValueInt m_value = null;
    private NamedValueInt m_sale_value = null;

    // init
    public override void init()
    {
        // callbacks
        IAPManager.on_purchase_successful_event += on_purchase_successful_listener;

        // Delay reading in any data, including defaulting texts until we've asked the IAPManager to init.
        // NOTE: This doesn't actually mean the eventual reception of the callback because it's an async event that may fail (like if their is no internet).
        if (!IAPManager.Instance.Initialized)
            IAPManager.on_initialized_event += on_initialized_listener;

        // Base init runs last, so both subscriptions are in place before registration and refresh
        // happen.
        base.init();
    }
    public override void register_named_values()
    {
        // Each key comes from the inspector; values stay empty or zero until the first refresh.
        m_price = NamedValueRegistry.Root.set_string(m_price_named_value_key, string.Empty);
        m_discount_price = NamedValueRegistry.Root.set_string(m_discount_price_named_value_key, string.Empty);
        m_value = NamedValueRegistry.Root.set_int(m_value_named_value_key, 0);
        m_sale_value = NamedValueRegistry.Root.set_int(m_sale_value_named_value_key, 0);
    }
    private void on_initialized_listener()
    {
        // Refresh in case the Leanplum value wasn't set yet when first asking for the named value update.
        refresh_named_values();
    }

    // callbacks
    private void on_purchase_successful_listener(IAPOffer offer)
    {
        // Only the regular and the sale offer names are matched; any other offer name leaves this
        // product untouched.
        if (offer.Name == OfferName)
            award_product();
        // On Board Sale Offers.
        else if (offer.Name == SaleOfferName)
            award_sale_product();
    }

    // awards.
    public abstract void award_sale_product();

    // API.
    public override void refresh_named_values()
    {
        // Amounts are written even before IAPManager has initialized, since they come from
        // ABVariables and not from the store.
        m_value.set_value(Value);
        m_sale_value.set_value(SaleValue);

        // Still waiting for the query to figure out what the currency pricing is?
        if (IAPManager.Instance.Initialized)
        {
            // m_price keeps its previous value when the regular offer does not resolve.
            if (Offer != null)
                m_price.set_value(Offer.Price);

            // The discount price is set only when both discount offers resolve. It uses
            // Discount1's price during a Discount1 sale and Discount2's price for any other sale
            // type.
            if (Discount1Offer != null && Discount2Offer != null)
            {
                if (MonoBehaviourSingleton<ShopSaleManager>.Instance.CurrentSaleType == ShopSaleManager.ShopSaleType.Discount1)
                    m_discount_price.set_value(Discount1Offer.Price);
                else
                    m_discount_price.set_value(Discount2Offer.Price);
            }

            // Offers should be valid once IAPManager has initialized.
            if (!Application.isEditor)
            {
                // Outside the editor, each missing offer is logged here in addition to the log
                // from its getter.
                if (Offer == null)
                    Debug.LogError("Invalid offer name: " + OfferName + " - check Leanplum?");
                if (Discount1Offer == null)
                    Debug.LogError("Invalid offer name: " + Discount1OfferName + " - check Leanplum?");
                if (Discount2Offer == null)
                    Debug.LogError("Invalid offer name: " + Discount2OfferName + " - check Leanplum?");
            }
        }
    }
}
