/*
 * Awards the level's amount of consumables to the target mini game through MiniGameManager, except
 * when Platforms.IsJackpot is set.
 */
using UnityEngine;

public class RewardMiniGameConsumable : RewardBase {

	[SerializeField]
	string m_target_mini_game = string.Empty;
	
	protected override void give_reward_internal(int reward_level = 0) 
	{
		if (!Platforms.IsJackpot) {
			int reward_amount = get_reward_amount(reward_level);
			MonoBehaviourSingleton<MiniGameManager>.Instance.award_mini_game_consumable(m_target_mini_game, reward_amount);
		}
	}
}
