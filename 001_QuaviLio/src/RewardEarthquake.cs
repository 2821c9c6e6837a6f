/// <summary>
/// A reward type whose give_reward_internal does nothing when given.
/// </summary>
public class RewardEarthquake: RewardBase
{	
	protected override void give_reward_internal(int reward_level = 0)
	{
	}
}
