/// <summary>
/// Triggers the timed shake-points multiplier boost when given, skipping it if BoostManager returns
/// none.
/// </summary>
public sealed class RewardTimedBoostMultiplierShakePoints : RewardBase
{
	protected override void give_reward_internal(int reward_level = 0)
	{
		TimedBoostMultiplier boost = (TimedBoostMultiplier) BoostManager.get_timed_boost(BoostType.TimedBoostMultiplierShakePoints);

		if (boost != null)
		{
			boost.trigger();
		}
	}
}
