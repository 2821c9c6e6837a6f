/*
 * Spawns random collectible prizes of the allowed types and rarities on the current machine
 * through a coroutine, half a second apart. Each prize may then be moved to a named transform,
 * with its x position jittered.
 */
using System.Collections;
using UnityEngine;

public class RewardPrizeSpawn : RewardBase
{
	[SerializeField]
	string m_spawn_named_transform_name = string.Empty;
	
	[SerializeField]
	[EnumFlags]
	PrizeLineType m_allowed_prize_types = PrizeLineType.Prize;
	
	[SerializeField]
	[EnumFlags]
	Rarity m_allowed_prize_rarities = Rarity.Common | Rarity.Uncommon;
	
	[SerializeField]
	bool m_use_random_spawn_location = false;
	
	const float SPAWN_X_RANGE = 0.45f;
	readonly YieldInstruction SPAWN_DELAY = new WaitForSeconds(0.5f);

	protected override void give_reward_internal(int reward_level = 0)
	{
		if ( !MachineProxy.HasCurrentMachine )
		{
			return;
		}

		StartCoroutine(spawn_reward_coroutine(reward_level));
	}

	private IEnumerator spawn_reward_coroutine(int reward_level)
	{
		int num_spawn = get_reward_amount(reward_level);		
		
		for ( int i = 0; i < num_spawn; i++ )
		{
			GameObject prize_object = CollectionsManager.Instance.spawn_random_prize(MachineProxy.CurrentMachineIdentifier,
				CollectionsManager.PrizeSpawnType.RewardPrizeSpawn, m_allowed_prize_types, 
				m_allowed_prize_rarities, m_use_random_spawn_location);
			
			// A missing prize also skips the half-second wait.
			if ( prize_object == null )
			{
				//we may not have any available collectibles
				continue;
			}
									
			if ( !string.IsNullOrEmpty (m_spawn_named_transform_name) )
			{
				Transform spawn_transform = MachineProxy.CurrentMachine.get_named_transform(m_spawn_named_transform_name);
				// The prize is moved only when the named transform differs from the machine's own
				// transform.
				if ( spawn_transform != MachineProxy.CurrentMachine.transform ) 
				{
					Vector3 pos = spawn_transform.position;
					// Jitters x by up to SPAWN_X_RANGE, so a spawn x of 2 gives a value between
					// 1.55 and 2.45.
					pos.x = Random.Range(pos.x - SPAWN_X_RANGE, pos.x + SPAWN_X_RANGE);
					prize_object.transform.position = pos;
				}
			}

			yield return SPAWN_DELAY;
		}
	}
}
