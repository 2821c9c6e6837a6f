/// <summary>
/// Adds the level's reward amount to the player's spin-wheel spins as a Reward change; zero or
/// negative amounts add nothing.
/// </summary>
public class RewardWheelToken : RewardBase
{
	protected override void give_reward_internal(int reward_level = 0)
	{
		int amount = get_reward_amount(reward_level);
		if (amount > 0)
		{
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.SpinWheelSpins, amount, PlayerResourceChangeType.Reward, null, null);
		}
	}
}
