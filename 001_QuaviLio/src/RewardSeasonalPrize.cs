/*
 * Asks SeasonalPrizeManager to spawn one seasonal prize for m_theme_id; amount and level are
 * unused.
 */
using UnityEngine;

public class RewardSeasonalPrize : RewardBase
{	
	[SerializeField]string m_theme_id;

	protected override void give_reward_internal(int reward_level = 0)
	{
		MonoBehaviourSingleton<SeasonalPrizeManager>.Instance.spawn_seasonal_prize(m_theme_id);
	}
}
