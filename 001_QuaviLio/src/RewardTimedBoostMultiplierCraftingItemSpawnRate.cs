/// <summary>
/// Triggers the timed multiplier boost for crafting-item spawn rate when given, skipping it if
/// BoostManager returns none.
/// </summary>
public sealed class RewardTimedBoostMultiplierCraftingItemSpawnRate : RewardBase
{
	protected override void give_reward_internal(int reward_level = 0)
	{
		TimedBoostMultiplier boost = (TimedBoostMultiplier) BoostManager.get_timed_boost(BoostType.TimedBoostMultiplierCraftingItemSpawnRate);

		if (boost != null)
		{
			boost.trigger();
		}
	}
}
