/*
 * Pays out a slots-items reward by passing the level's reward amount and a list of eligible coins
 * to the CoinEffectSlots coroutine.
 */
using System.Collections.Generic;
using UnityEngine;

public class RewardSlotsItems : RewardBase
{
    [SerializeField] protected List<Coin> m_coin_pool = new List<Coin>();
    [SerializeField] protected bool m_ignore_prerequisites = true;

    protected override void give_reward_internal(int reward_level = 0)
    {
        int reward_amount = get_reward_amount(reward_level);

        List<Coin> prereq_satisfied_coins = new List<Coin>();
        if (m_ignore_prerequisites)
        {
            // Hands over the serialized pool list itself rather than a copy.
            prereq_satisfied_coins = this.m_coin_pool;
        }
        else
        {
            foreach (Coin coin in this.m_coin_pool)
            {
                if (FeaturePrerequisite.are_feature_prerequisites_met(coin.gameObject))
                    prereq_satisfied_coins.Add(coin);
            }
        }

        // With no coin passing its prerequisites, no effect is started.
        if (prereq_satisfied_coins.Count > 0)
        {
            StartCoroutine(Singleton<CoinEffectSlots>.Instance.apply(reward_amount, prereq_satisfied_coins));
        }
    }
}
