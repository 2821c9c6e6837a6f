/*
 * Drops one giant coin per unit of the level's amount. With a positive delay, each drop is
 * scheduled at delay times its index, so delay 2 and amount 3 drop at 0, 2 and 4 seconds.
 */
using UnityEngine;

public class RewardDropGiant : RewardBase 
{
	[SerializeField]
	float m_delay_between_rewards = 0f;

	public override string NameSingular
	{
		get { return "Giant Coin"; }
	}
	
	public override string NamePlural
	{
		get { return "Giant Coins"; }
	}
	
	protected override void give_reward_internal(int reward_level = 0) 
	{
		int amount = get_reward_amount(reward_level);
		for ( int i = 0; i < amount; ++i )
		{
			if ( m_delay_between_rewards > 0 )
			{
				GameHelper.wait_to_call(this, () => { Singleton<CoinEffectDropGiant>.Instance.apply(); }, m_delay_between_rewards * i );
			}
			else
			{
				Singleton<CoinEffectDropGiant>.Instance.apply();
			}
		}
	}
}
