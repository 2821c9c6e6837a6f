/*
 * Offline-regen interstitial that shows the coin-limit and offline-regen amounts its offer would
 * give, scaled from the current boost's factors.
 */
using System.Collections.Generic;
using UnityEngine;

public class InternalInterstitialIAPOfflineRegenBoost : InternalInterstitialIAP
{
	const string IDLE_IAP_INTERSTITIAL_IDENTIFIER = "OfflineRegenBoost";

	const string COIN_LIMIT_REWARD = "InternalInterstitial.OfflineRegenBoost.RewardCoinLimit";

	const string OFFLINE_REGEN_REWARD = "InternalInterstitial.OfflineRegenBoost.RewardOfflineRegen";

	NamedValueInt m_coin_limit_reward_amt;

	NamedValueInt m_offline_regen_reward_amt;

	public override string Identifier
	{
		get { return IDLE_IAP_INTERSTITIAL_IDENTIFIER; }
	}
	
	public InternalInterstitialIAPOfflineRegenBoost()
	{

	}

	public override void register_named_values()
	{
		base.register_named_values();

		m_coin_limit_reward_amt = NamedValueRegistry.Root.set_int(COIN_LIMIT_REWARD, 0);

		m_offline_regen_reward_amt = NamedValueRegistry.Root.set_int(OFFLINE_REGEN_REWARD, 0);
	}

	/// <summary>
	/// The multiplier is the first matching action's RewardMultiplier, or 1 if none matches. Coin
	/// limit is floor(base limit × multiplier) and offline regen is floor(base regen × (multiplier
	/// + 1)): bases of 3 and 3 with multiplier 1.5 give 4 and 7. Without the boost both bases are
	/// 0, so both values become 0.
	/// </summary>
	protected override void update_reward_visuals()
	{
		List<IAPOfferAction> timed_boost = m_iap_offer.get_offer_actions_of_type("TimedBoost");

		TimedBoostOfflineRegen boost = (TimedBoostOfflineRegen) BoostManager.get_timed_boost(BoostType.TimedBoostOfflineRegen);

		int base_coin_limit_boost = boost != null ? boost.FactorRegenLimitIncrease : 0;
		int base_offline_regen_boost = boost != null ? boost.FactorRegenExtraCoinsOffline : 0;

		float multiplier = 1;

		if(boost != null && timed_boost.Count > 0)
		{
			foreach(IAPOfferAction offer in timed_boost)
			{
				IAPOfferActionTimedBoost boost_action = offer as IAPOfferActionTimedBoost;
				if(boost_action != null && boost_action.RewardType == BoostType.TimedBoostOfflineRegen)
				{
					multiplier = boost_action.RewardMultiplier;
					break;
				}
			}
		}

		m_coin_limit_reward_amt.set_value(Mathf.FloorToInt(base_coin_limit_boost * multiplier));
		m_offline_regen_reward_amt.set_value(Mathf.FloorToInt(base_offline_regen_boost * (multiplier + 1)));
	}
}
