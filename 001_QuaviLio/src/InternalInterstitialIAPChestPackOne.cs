/*
 * Chest-pack interstitial that fills a loot table and two currency amounts from its offer's
 * actions for the dialog to show.
 */
using UnityEngine;

public class InternalInterstitialIAPChestPackOne : InternalInterstitialIAP
{
	const string IDLE_IAP_INTERSTITIAL_IDENTIFIER = "ChestPackOne";

	const string PRIMARY_CURRENCY_REWARD = "InternalInterstitial.ChestPackOne.RewardPrimaryCurrency";

	const string PREMIUM_CURRENCY_REWARD = "InternalInterstitial.ChestPackOne.RewardPremiumCurrency";

	NamedValueInt m_primary_currency_reward_amt;

	NamedValueInt m_premium_currency_reward_amt;

	RewardedChestLootTableUI m_loot_table;
	
	public override string Identifier
	{
		get { return IDLE_IAP_INTERSTITIAL_IDENTIFIER; }
	}
	
	public InternalInterstitialIAPChestPackOne()
	{

	}

	public override void register_named_values()
	{
		base.register_named_values();

		m_primary_currency_reward_amt = NamedValueRegistry.Root.set_int(PRIMARY_CURRENCY_REWARD, 0);

		m_premium_currency_reward_amt = NamedValueRegistry.Root.set_int(PREMIUM_CURRENCY_REWARD, 0);

		// The loot table is keyed by this interstitial's identifier.
		m_loot_table = new RewardedChestLootTableUI(IDLE_IAP_INTERSTITIAL_IDENTIFIER);
	}

	/// <summary>
	/// Chest actions refresh the loot table from the IAP chest of their type. Currency actions set
	/// the matching amount, so when several exist the last one wins. The chest branch has no
	/// continue and falls through to the currency checks. An offer with no actions changes nothing,
	/// so earlier values stay in place.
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
	}
}
