/**
 * A reward boost that, when given, will trigger the Giant Coin Shower boost.
 **/
public sealed class RewardInstantBoostGiantCoinShower : RewardBase
{
    protected override void give_reward_internal(int reward_level = 0)
    {
        // Only one trigger fires regardless of the configured amount; a missing boost makes this
        // reward a no-op.
        InstantBoostGiantCoinShower boost = (InstantBoostGiantCoinShower)BoostManager.get_boost(BoostType.InstantBoostGiantCoinShower);
        if (boost != null)
        {
            boost.trigger();
        }
    }
}
