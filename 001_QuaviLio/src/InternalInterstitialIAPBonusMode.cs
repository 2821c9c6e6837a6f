/*
 * Bonus-mode interstitial that publishes, as a named value, how many bonus minutes its offer
 * grants.
 */
using System.Collections.Generic;
using UnityEngine;

public class InternalInterstitialIAPBonusMode : InternalInterstitialIAP
{
	const string IDLE_IAP_INTERSTITIAL_IDENTIFIER = "BonusMode";

	const string REWARD_TIMER_MINUTES = "InternalInterstitial.BonusMode.RewardTimerMinutes";

	NamedValueInt m_bonus_time_minutes;

	public override string Identifier
	{
		get { return IDLE_IAP_INTERSTITIAL_IDENTIFIER; }
	}
	
	public InternalInterstitialIAPBonusMode()
	{
		
	}

	public override void register_named_values()
	{
		base.register_named_values();

		m_bonus_time_minutes = NamedValueRegistry.Root.set_int(REWARD_TIMER_MINUTES, 0);
	}

	/// <summary>
	/// Minutes come from the bonus-mode boost's default seconds, floored, times the matching
	/// action's consumable count: 1800 seconds gives 30 minutes, and 3 consumables give 90. With no
	/// matching action it shows one boost's minutes. With no boost or no TimedBoost actions, the
	/// value is left as it was.
	/// </summary>
	protected override void update_reward_visuals()
	{
		List<IAPOfferAction> timed_boost = m_iap_offer.get_offer_actions_of_type("TimedBoost");
		
		TimedBoostBonusMode boost = (TimedBoostBonusMode) BoostManager.get_timed_boost(BoostType.TimedBoostBonusMode);
				
		if(boost != null && timed_boost.Count > 0)
		{
			int minutes = Mathf.FloorToInt(boost.DefaultSecondsToAdd/60f);
			int reward = minutes;
			foreach(IAPOfferAction offer in timed_boost)
			{
				IAPOfferActionTimedBoost boost_action = offer as IAPOfferActionTimedBoost;
				if(boost_action != null && boost_action.RewardType == BoostType.TimedBoostBonusMode)
				{
					reward = offer.num_consumables * minutes;
					break;
				}
			}
						
			m_bonus_time_minutes.set_value(reward);
		}
	}
}
