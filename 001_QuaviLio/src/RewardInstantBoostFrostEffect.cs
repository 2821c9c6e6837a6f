/// <summary>
/// Looks up the frost effect boost from BoostManager and triggers it if found; amount and level are
/// unused.
/// </summary>
public class RewardInstantBoostFrostEffect : RewardBase
{
	protected override
	void give_reward_internal(int reward_level = 0)
	{
		InstantBoostFrostEffect boost = (InstantBoostFrostEffect)BoostManager.get_boost(BoostType.InstantBoostFrostEffect);
		if (boost != null)
		{
			boost.trigger();
		}
	}
}
