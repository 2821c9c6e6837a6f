/*
 * Fires one coin shower per unit of the level's amount. With a positive delay, each shower is
 * scheduled at delay times its index, so delay 0.5 and amount 3 fire at 0, 0.5 and 1 second.
 */
using UnityEngine;

public class RewardCoinShower : RewardBase 
{
	[SerializeField]
	float m_delay_between_rewards = 0f;

	public override string NameSingular
	{
		get { return "Coin Shower"; }
	}
	
	public override string NamePlural
	{
		get { return "Coin Showers"; }
	}
	
	protected override void give_reward_internal(int reward_level = 0) 
	{
		int amount = get_reward_amount(reward_level);
		for ( int i = 0; i < amount; ++i )
		{
			if ( m_delay_between_rewards > 0 )
			{
				GameHelper.wait_to_call(this, () => { Singleton<CoinEffectShower>.Instance.apply(); }, m_delay_between_rewards * i );
			}
			else
			{
				Singleton<CoinEffectShower>.Instance.apply();
			}
		}
	}
}
