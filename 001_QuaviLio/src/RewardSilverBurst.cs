/// <summary>
/// Shows as "Chip Burst" or "Silver Burst" depending on Platforms.IsJackpot, and when given applies
/// the silver coin burst effect once per unit of the level's reward amount.
/// </summary>
public class RewardSilverBurst : RewardBase
{
	public override string NameSingular
	{
		get
		{
			if (Platforms.IsJackpot)
				return "Chip Burst";
			else
				return "Silver Burst";
		}
	}

	public override string NamePlural
	{
		get
		{
			return NameSingular;
		}
	}

	protected override void give_reward_internal(int reward_level = 0)
	{
		int reward_amount = get_reward_amount(reward_level);

		for (int i = 0; i < reward_amount; ++i)
		{
			Singleton<ItemBurst>.Instance.apply(Singleton<CoinBurstEffectSilver>.Instance);
		}
	}
}
