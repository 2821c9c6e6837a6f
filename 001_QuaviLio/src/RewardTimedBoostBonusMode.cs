/// <summary>
/// Triggers the timed bonus-mode boost from BoostManager when given; does nothing if none is
/// returned.
/// </summary>
public sealed class RewardTimedBoostBonusMode : RewardBase
{
	protected override void give_reward_internal(int reward_level = 0)
	{
		TimedBoostBonusMode boost = (TimedBoostBonusMode) BoostManager.get_timed_boost(BoostType.TimedBoostBonusMode);

		if (boost != null)
		{
			boost.trigger();
		}
	}
}
