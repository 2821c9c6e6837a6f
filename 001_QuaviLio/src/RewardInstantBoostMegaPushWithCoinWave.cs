/**
 * A reward boost that, when given, will trigger the Mega Push With Coin Wave boost.
 **/
public sealed class RewardInstantBoostMegaPushWithCoinWave : RewardBase
{
    protected override void give_reward_internal(int reward_level = 0)
    {
        // Only one trigger fires whatever the amount per level says; if the boost is absent
        // nothing happens.
        InstantBoostMegaPushWithCoinWave boost = (InstantBoostMegaPushWithCoinWave)BoostManager.get_boost(BoostType.InstantBoostMegaPushWithCoinWave);
        if (boost != null)
        {
            boost.trigger();
        }
    }
}
