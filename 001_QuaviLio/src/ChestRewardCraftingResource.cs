/*
 * Chest reward that hands out crafting keys of the type named by m_resource_type_group_id, which
 * is also its identifier and part of its weight lookup key. It is offered only while crafting is
 * unlocked. Super rare keys also need their own unlock, and special event keys need an active
 * event phase. The item itself comes from KeySpawnManager.
 */
using UnityEngine;

using System.Collections.Generic;

public class ChestRewardCraftingResource : ChestReward
{
	private string LEANPLUM_VARIABLE_IDENTIFIER_TYPE = "CraftingKey";

	[SerializeField]
	private string m_resource_type_group_id = string.Empty;
	[SerializeField]
	private int m_spawn_num_range_min = 1;
	[SerializeField]
	private int m_spawn_num_range_max = 5;

	public override string Identifier
	{ 
		get { return m_resource_type_group_id; }
	}

	public override string VariableIdentifier
	{
		get { return string.Format("{0}.{1}", LEANPLUM_VARIABLE_IDENTIFIER_TYPE, m_resource_type_group_id); }
	}

	public override bool IsAvailable
	{
		get
		{
			if (!MonoBehaviourSingleton<CraftingManager>.Instance.IsUnlocked)
			{
				return false;
			}
				
			// Super Rare
			if (m_resource_type_group_id == KeySpawnManager.KeyType.SuperRare.ToString())
			{
				if (!MonoBehaviourSingleton<CraftingManager>.Instance.SuperRareUnlocked)
				{
					return false;
				}
			}

			// Special Event
			if (m_resource_type_group_id == KeySpawnManager.KeyType.SpecialEvent.ToString())
			{
				if (!CraftingEventManager.Instance.IsPhaseActive)
				{
					return false;
				}
			}

			return true;
		}
	}

	public override int NumToSpawn
	{
		get
		{
			// Drawn afresh on every read, between min and max inclusive, so two reads can differ.
			return Random.Range(m_spawn_num_range_min, m_spawn_num_range_max + 1);  
		}
	}

	public override string DisplayName
	{
		get 
		{
			ItemCollectable item = get_crafting_item_collectable();
			string displayName = (item != null) ? item.DisplayName : "Crafting Key";
			// The plural s depends only on the minimum count, not on the amount actually drawn.
			if (m_spawn_num_range_min > 1)
			{
				displayName += "s";
			}
			return displayName; 
		}
	}

	private ItemCollectable get_crafting_item_collectable()
	{
		var key_type = MonoBehaviourSingleton<KeySpawnManager>.Instance.create_item(m_resource_type_group_id, null, true);
		return key_type;
	}

	public override void generate_new_reward()
	{
		var key_type = get_crafting_item_collectable();

		if (key_type == null)
		{
			m_current_reward_item = null;
		}

		m_current_reward_item = key_type;
	}

	public override void debug_toggle_guaranteed_reward_type(string identifier)
	{
		try
		{
			// Check if it is an enum type, if it is not then we will escape
			System.Enum.Parse(typeof(KeySpawnManager.KeyType), identifier);
		}
		catch (System.Exception)
		{
			// Identifiers that are not KeyType names make Enum.Parse throw, and the toggle is then
			// ignored.
			return;
		}
			
		// Each call flips membership: the identifier is added when absent and removed when
		// present.
		if (!s_debug_guaranteed_key_rewards.Contains(identifier))
		{
			s_debug_guaranteed_key_rewards.Add(identifier);
		}
		else
		{
			s_debug_guaranteed_key_rewards.Remove(identifier);
		}
	}

	public override bool debug_is_reward_type_guaranteed_spawn_enabled(string identifier)
	{
		return s_debug_guaranteed_key_rewards.Contains(identifier);
	}

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void debug_clear_guaranteed_rewards()
	{
		s_debug_guaranteed_key_rewards.Clear();
	}

	/// <summary>
	/// Static, so the debug toggles are shared by every crafting reward on every chest.
	/// </summary>
	private static List<string> s_debug_guaranteed_key_rewards = new List<string>();
}
