/*
 * Defines the concrete offer actions an in-app purchase can carry, each tagged with an
 * IAPOfferActionName. initialize configures an action from a single string and returns false on
 * malformed or non-positive input. unlock_from_purchase then grants the reward, and
 * get_num_consumables reports how many units the action represents. Most actions credit
 * PlayerResourceManager with change type InAppPurchase. Others apply a premium item, show a
 * rewarded chest or trigger a timed boost. RemoveAds is an entitlement kept in save data and
 * cached in a static.
 */
using System.Globalization;
using UnityEngine;

/* ============================================================================================================================================ */
[IAPOfferActionName("Coins")]
public class IAPOfferActionCoins : IAPOfferActionConsumable
{
	/// <summary>
	/// Positive after a successful initialize; a failed call leaves the previous value in place.
	/// </summary>
	[SerializeField] private int m_amount;

	public override bool initialize(string val)
	{
		int amount = 0;
		// int.TryParse fails on null, empty, non-numeric or out-of-range text: "500" gives 500,
		// while "5.0" or "99999999999" returns false. Zero and negatives are rejected below.
		if (!int.TryParse(val, out amount))
		{
			return false;
		}
		
		if (amount <= 0)
		{
			return false;
		}
		
		m_amount = amount;
		return true;
	}

	public override void unlock_from_purchase()
	{
		PlayerResourceManager.Instance.add_amount(PlayerResourceType.PrimaryCurrency, m_amount, PlayerResourceChangeType.InAppPurchase);
	}

	public override int get_num_consumables()
	{
		return m_amount;
	}
}

/* ============================================================================================================================================ */
[IAPOfferActionName("Decoy")]
public class IAPOfferActionDecoy : IAPOfferActionConsumable
{
	public override bool initialize(string val)
	{
		return true;
	}
	
	public override void unlock_from_purchase()
	{

	}

	public override int get_num_consumables()
	{
		return 0;
	}
}

/* ============================================================================================================================================ */
[IAPOfferActionName("Dollars")]
public class IAPOfferActionDozerDollars : IAPOfferActionConsumable
{
	[SerializeField] private int m_amount;

	/// <summary>
	/// Same parsing as the Coins action; the only difference is that unlock credits
	/// PremiumCurrency.
	/// </summary>
	public override bool initialize(string val)
	{
		int amount = 0;
		if (!int.TryParse(val, out amount))
		{
			return false;
		}
		
		if (amount <= 0)
		{
			return false;
		}
		
		m_amount = amount;
		return true;
	}

	public override void unlock_from_purchase()
	{
		PlayerResourceManager.Instance.add_amount(PlayerResourceType.PremiumCurrency, m_amount, PlayerResourceChangeType.InAppPurchase);
	}

	public override int get_num_consumables()
	{
		return m_amount;
	}
}

/* ============================================================================================================================================ */
[IAPOfferActionName("OfferPack")]
public class IAPOfferActionOfferPack : IAPOfferActionConsumable //deliberately unimplemented
{
	public override bool initialize(string val)
	{
		return true;
	}

	public override void unlock_from_purchase()
	{
		
	}

	public override int get_num_consumables()
	{
		return 1;
	}
}

/* ============================================================================================================================================ */
[IAPOfferActionName("PlayerResources")]
public class IAPOfferActionPlayerResources : IAPOfferActionConsumable
{
	/// <summary>
	/// Both fields keep their defaults, 0 and Invalid, until initialize succeeds.
	/// </summary>
	[SerializeField] private int m_amount = 0;
	[SerializeField] private PlayerResourceType m_resource_type = PlayerResourceType.Invalid;
	
	public PlayerResourceType ResourceType { get { return m_resource_type; } }
	
	public override bool initialize(string val)
	{
		// Expects exactly two comma-separated fields: "PrimaryCurrency,250" yields type
		// PrimaryCurrency and amount 250. One field or three fields fail the length check, and a
		// null val throws from Split rather than returning false.
		int amount = 0;

		// comma separated, first param is the resource type, just use a string
		string[] strings = val.Split(new char[] { ',' });
		
		// wrong format for the string, must be comma separated
		if (strings.Length != 2)
		{
			return false;
		}
		
		try
		{
			// Enum.Parse is case-sensitive and throws on unknown names, which the catch turns into
			// false; it also accepts a numeric string. The type is written before the amount is
			// checked, so a later failure still leaves the new type in place.
			m_resource_type = (PlayerResourceType)System.Enum.Parse(typeof(PlayerResourceType), strings[0]);
		}
		catch
		{
			return false;
		}
		
		// Null is not an accepted resource type
		if (m_resource_type == PlayerResourceType.Invalid)
		{
			return false;
		}
		
		if (!int.TryParse(strings[1], out amount))
		{
			return false;
		}
		
		if (amount <= 0)
		{
			return false;
		}
		
		m_amount = amount;
		return true;
	}
	
	public override void unlock_from_purchase()
	{
		PlayerResourceManager.Instance.add_amount(m_resource_type, m_amount, PlayerResourceChangeType.InAppPurchase);
	}
	
	public override int get_num_consumables()
	{
		return m_amount;
	}
}

/* ============================================================================================================================================ */
[IAPOfferActionName("PremiumCurrency")]
public class IAPOfferActionPremiumCurrency : IAPOfferActionConsumable
{
	[SerializeField] private int m_amount;

	public override bool initialize(string val)
	{
		int amount = 0;
		if (!int.TryParse(val, out amount))
		{
			return false;
		}
		
		if (amount <= 0)
		{
			return false;
		}
		
		m_amount = amount;
		return true;
	}

	public override void unlock_from_purchase()
	{

	}

	public override int get_num_consumables()
	{
		return m_amount;
	}
}

/* ============================================================================================================================================ */
[IAPOfferActionName("PremiumItem")]
public class IAPOfferActionPremiumItem : IAPOfferActionConsumable
{
	[SerializeField] private string m_identitifer;

	public override bool initialize(string val)
	{
		// The field is set to val even when val is empty, so a failed initialize clears the
		// previous identifier.
		m_identitifer = val;
		
		if (string.IsNullOrEmpty(m_identitifer))
		{
			return false;
		}
		
		return true;
	}

	public override void unlock_from_purchase()
	{
		PremiumItem item = BonusItemsManager.Instance.get_item(m_identitifer);
		
		// An identifier unknown to BonusItemsManager grants nothing and reports no error.
		if (item == null)
		{
			return;
		}

		item.apply_effects();
	}

	public override int get_num_consumables()
	{
		return 1;
	}
}

/* ============================================================================================================================================ */
[IAPOfferActionName("PrimaryCurrency")]
public class IAPOfferActionPrimaryCurrency : IAPOfferActionConsumable
{
	[SerializeField] private int m_amount;

	public override bool initialize(string val)
	{
		int amount = 0;
		if (!int.TryParse(val, out amount))
		{
			return false;
		}
		
		if (amount <= 0)
		{
			return false;
		}
		
		m_amount = amount;
		return true;
	}

	public override void unlock_from_purchase()
	{

	}

	public override int get_num_consumables()
	{
		return m_amount;
	}
}

/* ============================================================================================================================================ */
[IAPOfferActionName("RemoveAds")]
public class IAPOfferActionRemoveAds : IAPOfferActionEntitlement
{
	public const string REMOVE_ADS_PURCHASED_PLAYER_PREF_KEY = "remove_ads_purchased";
	
	public static event System.Action on_purchased_event;
	
	/// <summary>
	/// Null means not yet read from save data. The getter loads the value once and later reads hit
	/// the cache, so save data changed elsewhere is not seen unless unlock or debug_reset writes
	/// through the setter.
	/// </summary>
	private static bool? s_has_purchased = null;
	public static bool HasPurchased
	{
		get
		{
			if (!s_has_purchased.HasValue)
			{
				// Only a stored 1 counts as purchased; a missing key defaults to 0.
				s_has_purchased = SaveSystemHelper.get_int(REMOVE_ADS_PURCHASED_PLAYER_PREF_KEY, 0) == 1;
			}
			return s_has_purchased ?? false;
		}
		private set
		{
			s_has_purchased = value;
		}
	}
	
	public override bool initialize(string val)
	{
		return true;
	}

	/// <summary>
	/// Updates the cache before saving and then raises on_purchased_event, so listeners reading
	/// HasPurchased already see true. The purchase path and the update path both end here.
	/// </summary>
	public static void unlock()
	{
		HasPurchased = true;
		SaveSystemHelper.set_int(REMOVE_ADS_PURCHASED_PLAYER_PREF_KEY, 1);
		if (on_purchased_event != null)
		{
			on_purchased_event();
		}
	}

	/// <summary>
	/// Always returns true after unlocking.
	/// </summary>
	public override bool unlock_from_update()
	{
		unlock();
		return true;
	}

	public override string get_entitlement_description()
	{
		return "Remove advertisements";
	}

	public override void unlock_from_purchase()
	{
		unlock();
	}

	protected override bool is_entitlement_unlocked()
	{
		return HasPurchased;
	}
	
	/// <summary>
	/// Compiled out without DEBUG. Besides clearing the flag, it re-enables ads through
	/// AdSystemCoinDozer, which unlock itself does not touch.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	public static void debug_reset()
	{
		HasPurchased = false;
		SaveSystemHelper.set_int(REMOVE_ADS_PURCHASED_PLAYER_PREF_KEY, 0);
		AdSystemCoinDozer.Instance.set_ads_disabled(false);
	}
}

/* ============================================================================================================================================ */
[IAPOfferActionName("RewardedChest")]
public class IAPOfferActionRewardedChest : IAPOfferActionConsumable
{
	[SerializeField] private string m_chest_type = "Tier4";
	public string ChestType
	{
		get { return m_chest_type; }
	}

	public override bool initialize(string val)
	{
		// The Tier4 default is overwritten even by an empty val, which then fails the check below
		// and leaves the field empty.
		m_chest_type = val;
		if (string.IsNullOrEmpty(m_chest_type))
		{
			return false;
		}
		
		return true;
	}

	public override void unlock_from_purchase()
	{
		// Grants the reward by showing a chest with source IAP rather than by crediting resources
		// directly.
		RewardedChestManager.Instance.show_rewarded_chest(RewardedChestSource.IAP, m_chest_type);
	}

	public override int get_num_consumables()
	{
		return 1;
	}
}

/* ============================================================================================================================================ */
[IAPOfferActionName("WheelTokens")]
public class IAPOfferActionSpinWheelSpins : IAPOfferActionConsumable
{
	[SerializeField] private int m_amount;

	/// <summary>
	/// Same parsing rules as Coins; unlock credits SpinWheelSpins.
	/// </summary>
	public override bool initialize(string val)
	{
		int amount = 0;
		if (!int.TryParse(val, out amount))
		{
			return false;
		}
		
		if (amount <= 0)
		{
			return false;
		}
		
		m_amount = amount;
		return true;
	}

	public override void unlock_from_purchase()
	{
		PlayerResourceManager.Instance.add_amount(PlayerResourceType.SpinWheelSpins, m_amount, PlayerResourceChangeType.InAppPurchase);
	}

	public override int get_num_consumables()
	{
		return m_amount;
	}
}

/* ============================================================================================================================================ */
[IAPOfferActionName("TimedBoost")]
public class IAPOfferActionTimedBoost : IAPOfferActionConsumable
{
	/// <summary>
	/// The defaults 0, 1.0 and Invalid hold until initialize sets them; the multiplier stays 1.0
	/// unless a positive third field is supplied.
	/// </summary>
	[SerializeField] private int m_amount = 0;
	[SerializeField] private float m_multiplier = 1.0f;
	[SerializeField] private BoostType m_boost_type = BoostType.Invalid;

	public int RewardAmount { get { return m_amount; } }
	public float RewardMultiplier { get { return m_multiplier; } }
	public BoostType RewardType { get { return m_boost_type; } }

	public override bool initialize(string val)
	{
		int amount = 0;
		// Format is type,amount[,multiplier]: at least two fields are required and any past the
		// third are ignored. For example, "<type>,3,2.5" sets amount 3 and multiplier 2.5, while
		// "<type>,3" keeps multiplier 1.0.
		string[] strings = val.Split(new char[] { ',' });
		
		// wrong format for the string, must be comma separated
		if (strings.Length < 2)
		{
			return false;
		}
		
		string boost_string = strings[0];
		if (string.IsNullOrEmpty(boost_string))
		{
			return false;
		}
		
		try
		{
			// As with resource types, the boost type is assigned before the amount is validated,
			// so a later failure leaves it changed.
			m_boost_type = (BoostType)System.Enum.Parse(typeof(BoostType), boost_string);
		}
		catch
		{
			return false;
		}
		
		if (!int.TryParse(strings[1], out amount))
		{
			return false;
		}
		
		if (amount <= 0)
		{
			return false;
		}

		if(strings.Length >= 3){
			float multiplier;
			// Parsed with the invariant culture, so "2.5" reads the same under every device
			// locale. An unparsable third field fails the whole initialize, while zero or a
			// negative value is accepted but ignored.
			if (!float.TryParse(strings[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out multiplier))
			{
				return false;
			}
			
			if (multiplier > 0)
			{
				m_multiplier = multiplier;
			}
		}
		
		m_amount = amount;
		return true;
	}

	public override void unlock_from_purchase()
	{
		TimedBoostBase timed_boost = BoostManager.get_timed_boost(m_boost_type);
		
		// An unknown boost type yields no boost, and the purchase grants nothing.
		if (timed_boost == null)
		{
			return;
		}
		
		// Triggers the boost once per unit: amount 3 calls trigger three times with the same
		// multiplier.
		for (int i = 0; i < m_amount; ++i)
		{
			timed_boost.trigger(m_multiplier);
		}
	}

	public override int get_num_consumables()
	{
		return m_amount;
	}
}
