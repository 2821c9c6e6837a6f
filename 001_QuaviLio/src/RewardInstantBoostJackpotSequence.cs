/**
 * A reward boost that, when given, will trigger the Jackpot Sequence boost.
 **/
public sealed class RewardInstantBoostJackpotSequence : RewardBase
{
    protected override void give_reward_internal(int reward_level = 0)
    {
        // Only one trigger fires regardless of the configured amount; a missing boost makes this
        // reward a no-op.
        InstantBoostJackpotSequence boost = (InstantBoostJackpotSequence)BoostManager.get_boost(BoostType.InstantBoostJackpotSequence);
        if (boost != null)
        {
            boost.trigger();
        }
    }
}
