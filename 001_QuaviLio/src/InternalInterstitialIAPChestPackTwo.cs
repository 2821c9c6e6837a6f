/*
 * Second chest-pack interstitial: like the first, it fills a loot table and two currency amounts
 * from its offer's actions, and it also publishes the offer's decoy data string.
 */
using UnityEngine;

public class InternalInterstitialIAPChestPackTwo : InternalInterstitialIAP
{
	const string SHOP_EXIT_IAP_INTERSTITIAL_IDENTIFIER = "ChestPackTwo";

	const string PRIMARY_CURRENCY_REWARD = "InternalInterstitial.ChestPackTwo.RewardPrimaryCurrency";

	const string PREMIUM_CURRENCY_REWARD = "InternalInterstitial.ChestPackTwo.RewardPremiumCurrency";

	/// <summary>
	/// Named-value key for the offer's decoy data, which stays empty until an offer is resolved.
	/// </summary>
	const string DECOY_VALUE = "InternalInterstitial.ChestPackTwo.DecoyValue";
	
	NamedValueInt m_primary_currency_reward_amt;
	
	NamedValueInt m_premium_currency_reward_amt;
	
	NamedValueString m_decoy_value;
	
	RewardedChestLootTableUI m_loot_table;
	
	public override string Identifier
	{
		get { return SHOP_EXIT_IAP_INTERSTITIAL_IDENTIFIER; }
	}

	public InternalInterstitialIAPChestPackTwo()
	{

	}

	public override void register_named_values()
	{
		base.register_named_values();

		m_primary_currency_reward_amt = NamedValueRegistry.Root.set_int(PRIMARY_CURRENCY_REWARD, 0);

		m_premium_currency_reward_amt = NamedValueRegistry.Root.set_int(PREMIUM_CURRENCY_REWARD, 0);

		m_decoy_value = NamedValueRegistry.Root.set_string(DECOY_VALUE, string.Empty);

		m_loot_table = new RewardedChestLootTableUI(SHOP_EXIT_IAP_INTERSTITIAL_IDENTIFIER);
	}

	/// <summary>
	/// Chest actions refresh the loot table from the IAP chest of their type. Currency actions set
	/// their amount, with the last matching action winning. The chest branch falls through to the
	/// currency checks. With no actions the amounts keep their earlier values.
	/// </summary>
	protected override void update_reward_visuals()
	{
		if(m_iap_offer.OfferActions.Count > 0)
		{
			foreach(IAPOfferAction action in m_iap_offer.OfferActions)
			{
				IAPOfferActionRewardedChest rewarded_chest = action as IAPOfferActionRewardedChest;

				if(rewarded_chest != null)
				{
					Chest chest = RewardedChestManager.Instance.get_chest(RewardedChestSource.IAP, rewarded_chest.ChestType);
					m_loot_table.update_loot_table_values(chest);
				}

				IAPOfferActionPrimaryCurrency primary_currency = action as IAPOfferActionPrimaryCurrency;

				if(primary_currency != null)
				{
					int reward = primary_currency.num_consumables;
					m_primary_currency_reward_amt.set_value(reward);
					continue;
				}

				IAPOfferActionPremiumCurrency premium_currency = action as IAPOfferActionPremiumCurrency;

				if(premium_currency != null)
				{
					int reward = premium_currency.num_consumables;
					m_premium_currency_reward_amt.set_value(reward);
					continue;
				}
			}
		}

		// Set outside the action-count check, so it updates even for an offer with no actions.
		m_decoy_value.set_value(m_iap_offer.DecoyData);
	}
}
