/*
 * Spawns coin prefabs of a configured group and item type on the current machine, one per unit of
 * the level's amount. Display names come from the prefab's Coin component and are cached after the
 * first successful lookup. Callers can queue transforms beforehand, and each spawned coin takes
 * the next queued transform for its position, in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class RewardCoinSpawn : RewardBase
{
	[SerializeField]
	string m_coin_group_id = string.Empty;
	
	[SerializeField]
	string m_coin_item_id = string.Empty;
	
	[SerializeField]
	bool m_use_random_spawn_location = false;
	
	string m_cached_display_name;
	
	//NOTE: This is a workaround for 'give_all_rewards':
	//The same reward gets spawned for however many instances get_reward_amount() says, but with this we can customize the spawn translation instead
	private Queue<Transform> m_force_spawn_transforms = new Queue<Transform>();

	public void add_force_spawn_transform(Transform named_transform)
	{
		if ( named_transform != null )
		{
			m_force_spawn_transforms.Enqueue(named_transform);
		}
	}

	public override string NameSingular
	{
		get 
		{
			get_display_name();
			if (m_cached_display_name != null) {
				return m_cached_display_name;
			} 
			return base.NameSingular;
		}
	}
	
	public override string NamePlural
	{
		get
		{
			get_display_name();
			if (m_cached_display_name != null) {
				return m_cached_display_name + "s";
			} 
			return base.NamePlural;
		}
	}
	
	void get_display_name()
	{
		// The lookup runs only until a name is cached; a missing prefab leaves the cache null, so
		// the next call tries again.
		if (m_cached_display_name == null) {
			GameObject coin_prefab = MachineProxy.CurrentMachine.get_coin_prefab_from_type(m_coin_group_id, m_coin_item_id);
			if (coin_prefab == null) {
				return;
			}
			
			m_cached_display_name = coin_prefab.GetComponent<Coin>().DisplayName;
		}
	}
	
	public bool AreFeaturePrerequisitesMet
	{
		get
		{
			GameObject coin_prefab = MachineProxy.CurrentMachine.get_coin_prefab_from_type(m_coin_group_id, m_coin_item_id);
			return FeaturePrerequisite.are_feature_prerequisites_met(coin_prefab);
		}
	}
	


	protected override void give_reward_internal(int reward_level = 0)
	{
		if ( !MachineProxy.HasCurrentMachine )
		{
			return;
		}
		
		int reward_amount = get_reward_amount(reward_level);
		if ( reward_amount <= 0 )
		{
			return;
		}
				
		GameObject coin_prefab = MachineProxy.CurrentMachine.get_coin_prefab_from_type(m_coin_group_id, m_coin_item_id);
		if ( coin_prefab == null ) 
		{
			return;
		}
		
		// Position starts at the giant spawn point, while rotation always comes from the item
		// spawn point.
		Vector3 pos = MachineProxy.CurrentMachine.get_named_transform("GiantItemSpawnTransform").position;
		Quaternion rot = MachineProxy.CurrentMachine.get_named_transform("ItemSpawnTransform").rotation;
		
		// Position carries over between iterations: with one queued transform, an amount of 3 and
		// no random placement, all three coins spawn at that queued position.
		for ( int i = 0; i < reward_amount; ++i ) 
		{
			Transform assigned_transform = null;
			if ( m_force_spawn_transforms.Count > 0 ) 
			{
				assigned_transform = m_force_spawn_transforms.Dequeue();					
				pos = assigned_transform.position;
			}
			
			// Random placement applies only to coins without a queued transform, and a null random
			// transform keeps the previous position.
			if ( m_use_random_spawn_location && assigned_transform == null ) 
			{
				Transform random_transform = MachineProxy.CurrentMachine.get_random_transform();
				if ( random_transform != null )
				{
					pos = random_transform.position;
				}
			}
			
			Coin.spawn(coin_prefab, pos, rot, Coin.CoinSpawnType.Reward, false);
		}
	}
}
