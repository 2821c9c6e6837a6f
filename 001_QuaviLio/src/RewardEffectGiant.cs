/// <summary>
/// Applies CoinEffectGiant once per unit of the level's amount, so an amount of 3 applies it three
/// times.
/// </summary>
public class RewardEffectGiant : RewardBase
{	
	public override string NameSingular
	{
		get { return "Giant Coin Effect"; }
	}
	
	public override string NamePlural
	{
		get { return "Giant Coin Effects"; }
	}

	
	protected override void give_reward_internal(int reward_level = 0)
	{
		int amount = get_reward_amount(reward_level);
		for ( int i = 0; i < amount; ++i ) 
		{
			CoinEffectGiant.Instance.apply();
		}
	}
}
