/*
 * Rare-prize interstitial that shows the most prizes its offer's chests could yield, plus the
 * offer's decoy data.
 */
using System.Collections.Generic;
using UnityEngine;

public class InternalInterstitialIAPRarePrizeChest : InternalInterstitialIAP
{
    const string IDLE_IAP_INTERSTITIAL_IDENTIFIER = "RarePrizeChest";

	const string PRIZE_COUNT_REWARD = "InternalInterstitial.RarePrizeChest.PrizeCount";

	const string DECOY_VALUE = "InternalInterstitial.RarePrizeChest.DecoyValue";

	NamedValueInt m_prize_count_reward_amt;

	NamedValueString m_decoy_value;
	
	public override string Identifier
	{
		get { return IDLE_IAP_INTERSTITIAL_IDENTIFIER; }
	}
	
	public InternalInterstitialIAPRarePrizeChest()
	{

	}

	public override void register_named_values()
	{
		base.register_named_values();

		m_prize_count_reward_amt = NamedValueRegistry.Root.set_int(PRIZE_COUNT_REWARD, 0);

		m_decoy_value = NamedValueRegistry.Root.set_string(DECOY_VALUE, string.Empty);
	}

	/// <summary>
	/// For each chest, sums every reward's MaxSpawnNumber, multiplies by NumRewards, then by the
	/// action's consumable count, and totals this over all RewardedChest actions. Rewards with
	/// maxima 2 and 3, 2 rewards per chest and 3 chests give (2 + 3) × 2 × 3 = 30.
	/// </summary>
	protected override void update_reward_visuals()
	{
		List<IAPOfferAction> rewarded_chests = m_iap_offer.get_offer_actions_of_type("RewardedChest");

		int prize_reward = 0;
		foreach(IAPOfferAction action in rewarded_chests)
		{
			int per_chest_prize_reward = 0;
			IAPOfferActionRewardedChest rewarded_chest = action as IAPOfferActionRewardedChest;
			
			if(rewarded_chest != null)
			{
				Chest chest = RewardedChestManager.Instance.get_chest(RewardedChestSource.IAP, rewarded_chest.ChestType);

				for(int chest_reward_index = 0; chest_reward_index < chest.Rewards.Length; chest_reward_index++)
				{
					// Every reward in the chest must be a ChestRewardPrize, or this cast throws.
					ChestRewardPrize prize = (ChestRewardPrize)chest.Rewards[chest_reward_index];

					per_chest_prize_reward = per_chest_prize_reward + prize.MaxSpawnNumber;
				}

				per_chest_prize_reward = per_chest_prize_reward * chest.NumRewards;
			}
			prize_reward = prize_reward + (per_chest_prize_reward * rewarded_chest.num_consumables);
		}

		m_prize_count_reward_amt.set_value(prize_reward);

		m_decoy_value.set_value(m_iap_offer.DecoyData);
	}
}
