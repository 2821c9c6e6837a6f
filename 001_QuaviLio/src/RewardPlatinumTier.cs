/*
 * Raises the platinum tier of the collection named by m_prize_collection once per unit of the
 * amount; an unknown collection gets nothing.
 */
using UnityEngine;

public class RewardPlatinumTier : RewardBase
{
	[SerializeField]
	string m_prize_collection;

	protected override void give_reward_internal(int reward_level = 0)
	{
		Collection c = CollectionsManager.Instance.find_collection_by_identifier(m_prize_collection);
		if ( c != null ) 
		{
			int quantity = get_reward_amount(reward_level);
			for ( int i = 0; i < quantity; ++i ) 
			{
				c.increment_platinum_tier();
			}
		} 
	}
}
