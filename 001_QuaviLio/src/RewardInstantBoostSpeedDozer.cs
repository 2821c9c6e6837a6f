/**
 * A reward boost that, when given, will trigger the Speed Dozer boost.
 **/
public sealed class RewardInstantBoostSpeedDozer : RewardBase
{
    protected override void give_reward_internal(int reward_level = 0)
    {
        // Only one trigger fires regardless of amount; an absent boost leaves the reward a no-op.
        InstantBoostSpeedDozer boost = (InstantBoostSpeedDozer)BoostManager.get_boost(BoostType.InstantBoostSpeedDozer);
        if (boost != null)
        {
            boost.trigger();
        }
    }
}
