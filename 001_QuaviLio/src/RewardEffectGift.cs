/// <summary>
/// Applies CoinEffectGift once per unit of the level's amount, so an amount of 2 applies it twice.
/// </summary>
public class RewardEffectGift : RewardBase
{	
	public override string NameSingular
	{
		get { return "Gift Coin"; }
	}
	
	public override string NamePlural
	{
		get { return "Gift Coins"; }
	}
	
	protected override void give_reward_internal(int reward_level = 0)
	{
		int amount = get_reward_amount(reward_level);
		for ( int i = 0; i < amount; ++i ) 
		{
			CoinEffectGift.Instance.apply();
		}
	}
}
