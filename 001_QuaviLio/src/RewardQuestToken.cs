/// <summary>
/// A reward type for giving quest tokens
/// </summary>
public class RewardQuestToken : RewardBase
{
	protected override void give_reward_internal(int reward_level = 0)
	{
		int reward_amount = get_reward_amount(reward_level);
		// Zero or negative amounts grant nothing.
		if ( reward_amount > 0 )
		{
			PlayerResourceManager.Instance.add_amount(PlayerResourceType.QuestTokens, reward_amount, PlayerResourceChangeType.Reward);
		}
	}
}
