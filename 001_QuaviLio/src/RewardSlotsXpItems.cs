/*
 * Pays out an XP-item reward through the CoinEffectSlots effect using a single coin from the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class RewardSlotsXpItems : RewardBase
{
    [SerializeField]
    List<Coin> m_xp_coin_pool = new List<Coin>();

    protected override void give_reward_internal(int reward_level = 0)
    {
        int reward_amount = get_reward_amount(reward_level);

        // The pool must not be empty. The last coin whose prerequisites are met wins, e.g. with
        // coins 0 and 2 eligible, coin 2 is used; with none eligible, coin 0 is used.
        Coin selected_coin = m_xp_coin_pool[0];
        for (int i = 0; i < m_xp_coin_pool.Count; i++)
        {
            if (FeaturePrerequisite.are_feature_prerequisites_met(m_xp_coin_pool[i].gameObject))
                selected_coin = m_xp_coin_pool[i];
        }

        StartCoroutine(Singleton<CoinEffectSlots>.Instance.apply(reward_amount, new List<Coin>() { selected_coin }));
    }
}
