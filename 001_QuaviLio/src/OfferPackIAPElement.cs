using UnityEngine;
using System;

/// <summary>
/// Container class that contains content for one of our four IAP slots.
/// </summary>
[Serializable]
public class OfferPackIAPElement
{
	/// <summary>
	/// Saving Keys.
	/// </summary>
	private const string TIMES_PURCHASED_SAVE_KEY = "OfferPackIAPElement.{0}.TimesPurchased";

	/// <summary>
	/// Values that we can fall back to if the A/B instructions can't be found in Leanplum.
	/// </summary>
	[SerializeField] private int m_default_primary_currency_reward = -1;
	[SerializeField] private int m_default_premium_currency_reward = -1;
	[SerializeField] private int m_default_secondary_currency_reward = -1;

	[SerializeField] private string m_iap_offer_name;   ///  The name of the IAP to produce.

	[SerializeField] private bool m_can_repeat_purchase; ///  Whether or not someone can purchase this IAP more than once.

	[SerializeField] private string m_iap_decoy_offer_name; ///  The name of the DECOY offer to produce. Usually the correct discount of the IAP. 

	[SerializeField] private bool m_can_use_decoy_offer = true; ///  Whether or not the decoy offer is applicable.

	[SerializeField] private bool m_is_default_offer; ///  The default offer for this bundle pack. This is the offer that highlights when the panel is opened up.

	[SerializeField] private int m_position; ///  Where this element should be positioned.

	[SerializeField] private string m_iap_offer_name_leanplum_id;

	[SerializeField] private string m_iap_offer_enabled_leanplum_id;

	[SerializeField] private string m_iap_primary_currency_leanplum_id;
	[SerializeField] private string m_iap_premium_currency_leanplum_id;
	[SerializeField] private string m_iap_secondary_currency_leanplum_id;

	[SerializeField] private string m_iap_decoy_offer_name_leanplum_id;

	[SerializeField] private bool m_iap_offer_enabled = true;
	
	/// <summary>
	/// -1 means not resolved yet; a resolved -1, meaning no value was found, is looked up again on
	/// every read.
	/// </summary>
	private int m_cached_primary_currency = -1;
	private int m_cached_premium_currency = -1;
	private int m_cached_secondary_currency = -1;

	private IAPOffer m_iap_offer;
	private IAPOffer m_decoy_iap_offer;

	/// <summary>
	/// An event that triggers off when an offer is awarded to someone.
	/// </summary>
	public static event Action on_offer_awarded_event;

	/// <summary>
	/// The number of times this particular item has been purchased.
	/// </summary>
	public int TimesPurchased { get; private set; }

	/// <summary>
	/// The position this purchase element occupies. This should be unique per Bundle.
	/// </summary>
	public int Position
	{
		get
		{
			return m_position;
		}
	}

	/// <summary>
	/// Whether this element is a default offer.
	/// </summary>
	public bool IsDefaultOffer
	{
		get
		{
			return m_is_default_offer;
		}
	}

	/// <summary>
	/// Whether this IAP can repeat or not.
	/// </summary>
	public bool CanRepeatPurchase
	{
		get
		{
			return m_can_repeat_purchase;
		}
	}

	/// <summary>
	/// Whether or not the decoy offer is used.
	/// </summary>
	public bool CanUseDecoyOffer
	{
		get 
		{
			return m_can_use_decoy_offer;
		}
	}

	/// <summary>
	/// The amount of primary currency this IAP gives.
	/// </summary>
	public int PrimaryCurrency
	{
		get
		{
			// Don't initialized this in the init as the default values might not have been initialized yet.
			// Get the value from Leanplum first.
			if(m_cached_primary_currency == -1)
			{
				if(!string.IsNullOrEmpty(m_iap_primary_currency_leanplum_id))
				{
					m_cached_primary_currency = ABVariables.get_int(m_iap_primary_currency_leanplum_id);
				}
				else if(m_iap_offer != null)
				{
					m_cached_primary_currency = get_offer_action_consumable<IAPOfferActionPrimaryCurrency>();
				}
			}

			// Cache what we grabbed.
			if(m_cached_primary_currency != -1)
			{
				// A remote value of 0 is cached and returned, so it overrides the serialized
				// default.
				return m_cached_primary_currency;
			}

			// Finally, fallback to the raw number if we don't have anything.
			return m_default_primary_currency_reward;
		}
	}

	/// <summary>
	/// The amount of premium currency this IAP gives.
	/// </summary>
	public int PremiumCurrency
	{
		get
		{	
			// Get the value from Leanplum first.
			if(m_cached_premium_currency == -1)
			{
				if(!string.IsNullOrEmpty(m_iap_premium_currency_leanplum_id))
				{
					m_cached_premium_currency = ABVariables.get_int(m_iap_premium_currency_leanplum_id);
				}
				else if(m_iap_offer != null)
				{
					m_cached_premium_currency = get_offer_action_consumable<IAPOfferActionPremiumCurrency>();
				}
			}
			
			// Cache what we grabbed.
			if(m_cached_premium_currency != -1)
			{
				return m_cached_premium_currency;
			}
			
			// Finally, fallback to the raw number if we don't have anything.
			return m_default_premium_currency_reward;
		}
	}

	/// <summary>
	/// The amount of secondary currency this IAP gives.
	/// </summary>
	public int SecondaryCurrency
	{
		get
		{
			// Get the value from Leanplum first.
			if(m_cached_secondary_currency == -1)
			{
				if(!string.IsNullOrEmpty(m_iap_secondary_currency_leanplum_id))
				{
					m_cached_secondary_currency = ABVariables.get_int(m_iap_secondary_currency_leanplum_id);
				}
				else if(m_iap_offer != null)
				{
					m_cached_secondary_currency = get_offer_action_consumable<IAPOfferActionPlayerResources>();
				}
			}
			
			// Cache what we grabbed.
			if(m_cached_secondary_currency != -1)
			{
				return m_cached_secondary_currency;
			}
			
			// Finally, fallback to the raw number if we don't have anything.
			return m_default_secondary_currency_reward;
		}
	}

	/// <summary>
	/// The price of this IAP with the discount applied based off the decoy offer and the actual IAP.
	/// </summary>
	public string StrikeThroughPriceText
	{
		get 
		{ 
			return m_decoy_iap_offer != null ? m_decoy_iap_offer.Price : string.Empty; 
		}
	}

	/// <summary>
	/// The price of this IAP based off the actual IAP.
	/// </summary>
	public string PriceText
	{
		get
		{
			return m_iap_offer != null ? m_iap_offer.Price : string.Empty;
		}
	}

	/// <summary>
	/// Returns price in USD.
	/// </summary>
	public string USDPrice
	{
		get
		{
			return m_iap_offer != null ? m_iap_offer.USDPrice : string.Empty;
		}
	}

	/// <summary>
	/// Returns the correct offer name depending on if we're using a Leanplum value or our defined name.
	/// </summary>
	public string OfferName
	{
		get
		{
			if (!string.IsNullOrEmpty(m_iap_offer_name_leanplum_id))
			{
				return ABVariables.get_string(m_iap_offer_name_leanplum_id);
			}
			else
			{
				return m_iap_offer_name;
			}
		}
	}

	/// <summary>
	/// Returns the correct decoy offer name depending on if we're using a Leanplum value or our defined name.
	/// </summary>
	public string DecoyOfferName
	{
		get
		{
			if (!string.IsNullOrEmpty(m_iap_decoy_offer_name_leanplum_id))
			{
				return ABVariables.get_string(m_iap_decoy_offer_name_leanplum_id);
			}
			else
			{
				return m_iap_decoy_offer_name;
			}
		}
	}

	/// <summary>
	/// Whether this offer's content is used or not.
	/// </summary>
	public bool IsEnabled
	{
		get
		{
			if(!string.IsNullOrEmpty(m_iap_offer_enabled_leanplum_id))
			{
				return ABVariables.get_bool(m_iap_offer_enabled_leanplum_id);
			}

			return m_iap_offer_enabled;
		}
	}

	/// <summary>
	/// Whether or not this purchasable item is sold out.
	/// </summary>
	public bool IsSoldOut
	{
		get
		{
			// Repeatable elements are never sold out, whatever the count.
			return !CanRepeatPurchase && TimesPurchased > 0;
		}
	}

	/// <summary>
	/// Retrives a numeric count associated with a particular IAP resource element.
	/// </summary>
	private int get_offer_action_consumable<T>()
	{
		// Returns the first action of type T; only call when m_iap_offer is set.
		foreach (IAPOfferAction offer_action in m_iap_offer.OfferActions)
		{
			if (offer_action is T)
			{
				return offer_action.num_consumables;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Loads data from the disk.
	/// </summary>
	public void load()
	{
		// Keyed by the serialized name, not OfferName, so changing the remote name keeps the
		// purchase count, while renaming the field in data loses it.
		TimesPurchased = SaveSystemHelper.get_int(string.Format(TIMES_PURCHASED_SAVE_KEY, m_iap_offer_name), 0);
	}

	/// <summary>
	/// Saves this class out.
	/// </summary>
	public void save()
	{
		SaveSystemHelper.set_int(string.Format(TIMES_PURCHASED_SAVE_KEY, m_iap_offer_name), TimesPurchased);
	}

	/// <summary>
	/// Loops through our defined elements and grabs the correct IAP object from our IAP Manager.
	/// </summary>
	public void update_iap_offers()
	{
		m_iap_offer = IAPManager.Instance.get_offer_by_name(OfferName);

		if(m_iap_offer == null)
		{
			Debug.LogError(string.Format("No iap for {0} found", OfferName));
		}

		// With decoys off, any earlier decoy offer is kept, so StrikeThroughPriceText may still
		// show a price.
		if(m_can_use_decoy_offer)
		{
			m_decoy_iap_offer = IAPManager.Instance.get_offer_by_name(DecoyOfferName);
			
			if(m_decoy_iap_offer == null)
			{
				Debug.LogError(string.Format("No decoy iap for {0} found", DecoyOfferName));
			}
		}
	}

	/// <summary>
	/// Passes on purchased resources to various player resource objects.
	/// </summary>
	public void award_product()
	{
		// Each amount is re-read here; a -1 or 0 result grants nothing for that currency.
		if (PrimaryCurrency > 0)
		{
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PrimaryCurrency, PrimaryCurrency, PlayerResourceChangeType.InAppPurchase, OfferName);
		}

		if (PremiumCurrency > 0)
		{
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, PremiumCurrency, PlayerResourceChangeType.InAppPurchase, OfferName);
		}

		// Secondary currency is only granted when the manager names a resource type for it.
		if (SecondaryCurrency > 0 && MonoBehaviourSingleton<OfferPackManager>.Instance.SecondaryCurrencyType != PlayerResourceType.None)
		{
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(MonoBehaviourSingleton<OfferPackManager>.Instance.SecondaryCurrencyType, SecondaryCurrency, PlayerResourceChangeType.InAppPurchase, OfferName);
		}

		// The count grows in memory only; it is persisted when save() runs, and the pack's own
		// TimesPurchased is not updated here.
		TimesPurchased++;

		// Notify anyone listening that an offer has been awarded.
		if (on_offer_awarded_event != null)
		{
			on_offer_awarded_event();
		}
	}

	public void purchase(IAPPurchaseSource purchase_source)
	{
		// Connection is checked before sold-out, so offline players get the message even on
		// sold-out items.
		if(!NetworkStateManager.isConnected || !IAPManager.Instance.Initialized)
		{
			// Show a message saying that we need to be connected and return right away.
			StatusMessage.show_message("Internet Connection Required", 3.0f, false, false);
			return;
		}

		if(IsSoldOut)
		{
			return;
		}
		
		if(m_iap_offer == null)
		{
			return;
		}

		// Purchase the product.
		string source = DialogShop.Source.ToString();
		// Shop-screen purchases report the shop dialog's own source; every other source reports
		// its own name.
		if (purchase_source != IAPPurchaseSource.ShopScreen)
		{
			source = purchase_source.ToString();
		}
		
		MonoBehaviourSingleton<ShopManager>.Instance.attempt_purchase(m_iap_offer, source);
	}
}
