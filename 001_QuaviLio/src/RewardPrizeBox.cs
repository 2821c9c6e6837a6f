/*
 * Applies the prize box effect once per unit of the level's amount, one every
 * m_delay_between_reward_spawns seconds. With an amount of 3 and the default 1.5, it applies at 0,
 * 1.5 and 3 seconds.
 */
using System.Collections;
using UnityEngine;

public class RewardPrizeBox : RewardBase 
{
	[SerializeField]
	float m_delay_between_reward_spawns = 1.5f;
	
	private int m_reward_level;

	protected override void give_reward_internal(int reward_level = 0)
	{
		m_reward_level = reward_level;
		StartCoroutine(reward_prizebox_coroutine());
	}

	private IEnumerator reward_prizebox_coroutine()
	{
		int amount = get_reward_amount(m_reward_level);
		YieldInstruction pause_between_loops = new WaitForSeconds(m_delay_between_reward_spawns);

		for ( int i = 0; i < amount; ++i )
		{
			CoinEffectPrizeBox.Instance.apply_effects();
			yield return pause_between_loops;
		}
	}
}
