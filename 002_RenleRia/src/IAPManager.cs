using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's in-app purchases: it loads the offers (IAPOfferCatalog), sells them through the device's store
/// (IAPPlatform), grants a paid offer's actions once, keeps the lifetime purchase counts, and runs the sales.
/// A purchase that the store does not report paid grants nothing.
/// </summary>
public class IAPManager : Singleton<IAPManager>
{
	private const string MADE_PURCHASE_EVER_KEY = "IAPManager.MadePurchaseEver";
	private const string LIFETIME_IAPS_COMPLETED_KEY = "IAPManager.LifetimeIAPsCompleted";
	private const string LIFETIME_IAP_USD_SPENT_KEY = "IAPManager.LifetimeIAPUSDSpent";

	/// <summary>
	/// The error of a purchase that cannot start: the manager is not initialized or another purchase waits.
	/// </summary>
	public const string NOT_READY_ERROR = "not ready for purchases";

	/// <summary>
	/// The error of a purchase of an offer that is disabled or whose entitlements are owned already.
	/// </summary>
	public const string NOT_SELLABLE_ERROR = "offer not available";

	/// <summary>
	/// Raised once when initialize has loaded the offers.
	/// </summary>
	public static event Action on_initialized_event;

	/// <summary>
	/// Raised with the offer after any paid purchase, after its actions were granted and the offer's own event.
	/// </summary>
	public static event Action<IAPOffer> on_purchase_successful_event;

	/// <summary>
	/// Raised with the reason after any failed purchase, after the offer's own event.
	/// </summary>
	public static event Action<string> on_purchase_failed_event;

	/// <summary>
	/// Raised with the old and the new active sale (either may be null) when process_sales changes it.
	/// </summary>
	public event Action<IIAPSale, IIAPSale> on_active_sale_changed_event;

	/// <summary>
	/// The keys of a purchase's parameters that go with its metric events.
	/// </summary>
	public MetricParameterKeys generic_metric_parameter_keys = new MetricParameterKeys();

	private readonly Dictionary<string, IAPOffer> m_offers = new Dictionary<string, IAPOffer>();
	private IAPPlatform m_platform = null;
	private List<IAPSale> m_sales = null;
	private IAPSale m_active_sale = null;

	/// <summary>
	/// True once initialize has run.
	/// </summary>
	public bool Initialized { get; private set; }

	/// <summary>
	/// True when a purchase can start now: initialized and no other purchase waiting for the store.
	/// </summary>
	public bool ReadyForPurchases
	{
		get { return Initialized && m_platform != null && !m_platform.HasActiveTransaction; }
	}

	/// <summary>
	/// True when the player has ever paid for a purchase (kept in the save).
	/// </summary>
	public bool MadePurchaseEver
	{
		get { return SaveSystem.get_bool(MADE_PURCHASE_EVER_KEY, false); }
	}

	/// <summary>
	/// True when the player paid for a purchase since the program started.
	/// </summary>
	public bool MadePurchaseThisSession { get; private set; }

	/// <summary>
	/// How many paid purchases the player made (kept in the save).
	/// </summary>
	public int LifetimeIAPsCompleted
	{
		get { return SaveSystem.get_int(LIFETIME_IAPS_COMPLETED_KEY, 0); }
	}

	/// <summary>
	/// The US dollars of all paid purchases (kept in the save).
	/// </summary>
	public float LifetimeIAPUSDSpent
	{
		get { return SaveSystem.get_float(LIFETIME_IAP_USD_SPENT_KEY, 0f); }
	}

	/// <summary>
	/// Loads the offers, connects the store and runs the sales; with restore_transactions, also asks the store for
	/// the entitlements bought before. Only the first call does this (later calls return at once).
	/// </summary>
	public void initialize(bool restore_transactions = true)
	{
		if (Initialized)
		{
			return;
		}

		load_offers();

		m_platform = create_platform();
		m_platform.init();

		Initialized = true;

		if (restore_transactions)
		{
			m_platform.restore_transactions();
		}

		process_sales();

		if (on_initialized_event != null)
		{
			on_initialized_event();
		}
	}

	/// <summary>
	/// The offer of the given name; null when there is none or the manager is not initialized.
	/// </summary>
	public IAPOffer get_offer_by_name(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}

		IAPOffer offer;
		return m_offers.TryGetValue(name, out offer) ? offer : null;
	}

	/// <summary>
	/// Makes the first sale whose should_activate is true the active one (none when no sale answers true), and
	/// raises on_active_sale_changed_event when that changes the active sale.
	/// </summary>
	public void process_sales()
	{
		if (m_sales == null)
		{
			m_sales = create_sales();
		}

		IAPSale next_sale = null;
		foreach (IAPSale sale in m_sales)
		{
			if (sale.should_activate())
			{
				next_sale = sale;
				break;
			}
		}

		if (next_sale == m_active_sale)
		{
			return;
		}

		IAPSale old_sale = m_active_sale;
		if (old_sale != null)
		{
			old_sale.deactivate();
		}

		m_active_sale = next_sale;
		if (next_sale != null)
		{
			next_sale.activate();
		}

		if (on_active_sale_changed_event != null)
		{
			on_active_sale_changed_event(old_sale, next_sale);
		}
	}

	/// <summary>
	/// Starts the purchase of an offer (IAPOffer.purchase). An offer that cannot be sold now (not initialized,
	/// another purchase waiting, disabled, entitlements owned) fails at once.
	/// </summary>
	public void make_purchase(IAPOffer offer, Dictionary<string, string> metric_parameters, string developer_payload)
	{
		if (offer == null)
		{
			return;
		}

		if (!offer.OfferEnabled || offer.is_fully_owned())
		{
			report_failure(offer, NOT_SELLABLE_ERROR);
			return;
		}

		if (!ReadyForPurchases)
		{
			report_failure(offer, NOT_READY_ERROR);
			return;
		}

		m_platform.make_purchase(offer, generic_metric_parameter_keys.filter(metric_parameters), developer_payload);
	}

	/// <summary>
	/// The store's answer to a purchase (IAPPlatformImpl calls it once per purchase): a paid one grants the offer's
	/// actions once, counts the purchase and raises the success events; any other raises the failure events.
	/// </summary>
	public void on_transaction_finished(TransactionInfo info)
	{
		if (info == null || info.Offer == null)
		{
			return;
		}

		IAPOffer offer = info.Offer;
		if (!info.Succeeded)
		{
			report_failure(offer, info.Error);
			return;
		}

		offer.grant_actions();
		count_purchase(offer);

		offer.notify_purchase_successful();
		if (on_purchase_successful_event != null)
		{
			on_purchase_successful_event(offer);
		}
	}

	/// <summary>
	/// The store's list of owned products (after restore_transactions): the entitlements of those offers are
	/// unlocked through unlock_from_update.
	/// </summary>
	public void on_transactions_restored(IEnumerable<string> owned_product_ids)
	{
		if (owned_product_ids == null)
		{
			return;
		}

		HashSet<string> owned = new HashSet<string>(owned_product_ids);
		foreach (IAPOffer offer in m_offers.Values)
		{
			if (!owned.Contains(offer.ProductId))
			{
				continue;
			}

			foreach (IAPOfferAction action in offer.OfferActions)
			{
				IAPOfferActionEntitlement entitlement = action as IAPOfferActionEntitlement;
				if (entitlement != null && !entitlement.IsUnlocked)
				{
					entitlement.unlock_from_update();
				}
			}
		}
	}

	private void report_failure(IAPOffer offer, string error)
	{
		offer.notify_purchase_failed(error);
		if (on_purchase_failed_event != null)
		{
			on_purchase_failed_event(error);
		}
	}

	/// <summary>
	/// Keeps the lifetime counts of a paid purchase; a US price that does not read as en-US currency adds no
	/// dollars.
	/// </summary>
	private void count_purchase(IAPOffer offer)
	{
		MadePurchaseThisSession = true;
		SaveSystem.set_bool(MADE_PURCHASE_EVER_KEY, true);
		SaveSystem.set_int(LIFETIME_IAPS_COMPLETED_KEY, LifetimeIAPsCompleted + 1);

		float usd;
		if (float.TryParse(offer.USDPrice, NumberStyles.Currency, CultureInfo.CreateSpecificCulture("en-US"), out usd) && usd > 0f)
		{
			SaveSystem.set_float(LIFETIME_IAP_USD_SPENT_KEY, LifetimeIAPUSDSpent + usd);
		}
	}

	/// <summary>
	/// Reads the catalogue; an offer without a name, or with a name already read, is logged and left out.
	/// </summary>
	private void load_offers()
	{
		m_offers.Clear();
		IAPOfferCatalog catalog = Resources.Load<IAPOfferCatalog>(IAPOfferCatalog.RESOURCE_PATH);
		if (catalog == null)
		{
			DebugManager.log(LogLevel.LogWarning, "IAPManager: no offer catalogue (Resources/" + IAPOfferCatalog.RESOURCE_PATH + "), nothing to sell");
			return;
		}

		foreach (IAPOffer offer in catalog.Offers)
		{
			if (offer == null || string.IsNullOrEmpty(offer.Name) || m_offers.ContainsKey(offer.Name))
			{
				DebugManager.log(LogLevel.LogError, "IAPManager: offer without a name or named twice: " + (offer == null ? "null" : offer.Name));
				continue;
			}

			m_offers.Add(offer.Name, offer);
		}
	}

	/// <summary>
	/// The store of the device: the iOS store on an iOS device, none elsewhere (the editor and builds without a
	/// store plug-in).
	/// </summary>
	private static IAPPlatform create_platform()
	{
		if (!Application.isEditor && Platforms.IsiOS)
		{
			return new IAPPlatformIOS();
		}

		return new IAPPlatformEditor();
	}

	/// <summary>
	/// One instance of each sale that the offer catalogue names, in its order.
	/// </summary>
	private static List<IAPSale> create_sales()
	{
		List<IAPSale> sales = new List<IAPSale>();
		IAPOfferCatalog catalog = Resources.Load<IAPOfferCatalog>(IAPOfferCatalog.RESOURCE_PATH);
		if (catalog == null)
		{
			return sales;
		}

		// The catalogue names the sales that may run; each is the IAPSale class of that IAPSaleName.
		foreach (string sale_name in catalog.Sales)
		{
			Type type = typeof(IAPSale).Assembly.GetTypes().FirstOrDefault(t => !t.IsAbstract && t.IsSubclassOf(typeof(IAPSale)) &&
				Attribute.GetCustomAttribute(t, typeof(IAPSaleNameAttribute)) is IAPSaleNameAttribute attribute && attribute.Name == sale_name);
			if (type == null)
			{
				DebugManager.log(LogLevel.LogWarning, "IAPManager: no sale named " + sale_name);
				continue;
			}

			sales.Add((IAPSale)System.Activator.CreateInstance(type, true));
		}

		return sales;
	}
}
