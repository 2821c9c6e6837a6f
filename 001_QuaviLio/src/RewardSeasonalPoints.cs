/**
 * A reward for adding Seasonal Points to the Seasonal Content feature.
 **/
public class RewardSeasonalPoints : RewardBase
{
	protected override void give_reward_internal(int reward_level = 0)
	{
		int reward_amount = get_reward_amount(reward_level);
		// Zero or negative amounts grant nothing.
		if ( reward_amount > 0 )
		{
			PlayerResourceManager.Instance.add_amount(PlayerResourceType.SeasonalPoints, reward_amount, PlayerResourceChangeType.Reward);
		}
	}
}
