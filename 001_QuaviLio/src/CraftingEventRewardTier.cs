/*
 * Represents one reward tier of a crafting event, attached to the same object as its Chest. It
 * holds a list of key requirements, checks the player's resource counts against them, and on
 * purchase deducts every requirement and returns the chest. A purchased flag is kept in memory and
 * persisted through SaveSystemHelper under a key built from the theme and chest type. init must
 * run before ChestType, the purchase methods or the save calls, because it fetches the Chest
 * component and builds the save key.
 */
using UnityEngine;
using System;
using System.Diagnostics;

public class CraftingEventRewardTier : MonoBehaviour
{
	/// <summary>
	/// One serialized cost entry: a key type and how many of it are needed. The matching player
	/// resource is resolved from the key type on first read and cached.
	/// </summary>
	[Serializable]
	public class KeyRequirementData
	{
		[SerializeField] public int AmountRequired = 0;
		[SerializeField] public KeySpawnManager.KeyType KeyType = KeySpawnManager.KeyType.Common;
		
		private PlayerResourceType m_resource = PlayerResourceType.Unknown;
		public PlayerResourceType ResourceType
		{
			get
			{
				// Unknown marks "not yet resolved". If the lookup itself yields Unknown, it is
				// repeated on every later read.
				if (m_resource == PlayerResourceType.Unknown)
				{
					m_resource = KeySpawnManager.Instance.get_player_resource_from_key_type(KeyType);
				}
				
				return m_resource;
			}
		}
	}
	
	/// <summary>
	/// Iterated directly by CanAffordRewardPurchase and try_purchase_reward_chest, which read
	/// Length with no null check.
	/// </summary>
	[SerializeField] KeyRequirementData[] m_key_requirements = null;
	[SerializeField] bool m_can_purchase_multiple_times = false;
	
	Chest m_tier_reward_chest = null;
	bool m_has_been_purchased = false;
	/// <summary>
	/// Stays null until init builds it, so the save and delete calls rely on init having run.
	/// </summary>
	string m_save_purchase_key = null;
	
	public bool HasBeenPurchased
	{
		get
		{
			return m_has_been_purchased;
		}
	}
	
	/// <summary>
	/// Every requirement must pass can_afford_key_cost. An empty requirement array therefore counts
	/// as affordable.
	/// </summary>
	public bool CanAffordRewardPurchase
	{
		get
		{
			for (int key_req_ind = 0; key_req_ind < m_key_requirements.Length; ++key_req_ind)
			{
				if (!can_afford_key_cost(key_req_ind))
				{
					return false;
				}
			}
			
			return true;
		}		
	}
	
	public string ChestType
	{
		get
		{
			return m_tier_reward_chest.ChestType;
		}
	}
	
	/// <summary>
	/// Returns null for an invalid index and for any resource type other than the five crafting key
	/// types handled below.
	/// </summary>
	public string get_key_sprite_name(int index)
	{
		if (m_key_requirements.is_index_valid(index))
		{
			switch (m_key_requirements[index].ResourceType)
			{
				case PlayerResourceType.CraftingItemSpecialEvent:
					return CraftingEventManager.Instance.CurrentCraftingEventContent.KeySpriteName;
				case PlayerResourceType.CraftingItemCommon:
					return CraftingManager.SpriteNameCommon;
				case PlayerResourceType.CraftingItemUncommon:
					return CraftingManager.SpriteNameUncommon;
				case PlayerResourceType.CraftingItemRare:
					return CraftingManager.SpriteNameRare;
				case PlayerResourceType.CraftingItemSuperRare:
					return CraftingManager.SpriteNameSuperRare;
			}
		}
		return null;
	}
	
	public KeyRequirementData get_requirement_data(int index)
	{
		if (m_key_requirements.is_index_valid(index))
		{
			return m_key_requirements[index];
		}
		return null;
	}
	
	public int get_key_cost(int index)
	{
		if (m_key_requirements.is_index_valid(index))
		{
			KeyRequirementData requirement_data = m_key_requirements[index];
			return requirement_data.AmountRequired;
		}
		return 0;
	}
	
	public string get_key_cost_progress(int index)
	{
		if (m_key_requirements.is_index_valid(index))
		{
			KeyRequirementData requirement_data = m_key_requirements[index];
			int count = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(requirement_data.ResourceType);
			return string.Format("{0}/{1}", count, requirement_data.AmountRequired);
		}
		
		// Placeholder text shown when the index is rejected.
		return "X/X";
	}
	
	public void init(AssetBundleType theme_type)
	{
		m_tier_reward_chest = GetComponent<Chest>();
		
		// Example: theme T and chest type C give the key "T.C.Purchased". Two tiers with the same
		// chest type under one theme therefore share one saved flag.
		m_save_purchase_key = string.Format("{0}.{1}.Purchased", theme_type, m_tier_reward_chest.ChestType);
		m_has_been_purchased = SaveSystemHelper.load_bool(m_save_purchase_key);
	}
	
	public bool can_afford_key_cost(int index)
	{
		if (m_key_requirements.is_index_valid(index))
		{
			KeyRequirementData requirement_data = m_key_requirements[index];
			int count = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(requirement_data.ResourceType);
			return count >= requirement_data.AmountRequired;
		}
		return false;
	}
	
	public bool is_unlocked(int index)
	{
		if (m_key_requirements.is_index_valid(index))
		{
			KeyRequirementData requirement_data = m_key_requirements[index];
			// Only SuperRare keys are gated. Every other key type, and any invalid index, reports
			// unlocked.
			if (requirement_data.KeyType == KeySpawnManager.KeyType.SuperRare)
			{
				return CraftingManager.Instance.SuperRareUnlocked;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Checks affordability first, then the repeat rule, then deducts each requirement, and saves
	/// the flag. Returns null without changing anything when the tier is unaffordable, or already
	/// bought and not repeatable. is_unlocked is not consulted here.
	/// </summary>
	public Chest try_purchase_reward_chest()
	{
		if (CanAffordRewardPurchase)
		{
			if (!m_has_been_purchased || m_can_purchase_multiple_times)
			{
				for (int key_req_ind = 0; key_req_ind < m_key_requirements.Length; ++key_req_ind)
				{
					KeyRequirementData key_req = m_key_requirements[key_req_ind];
					
					MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(key_req.ResourceType, key_req.AmountRequired, PlayerResourceChangeType.CraftingRewardPurchase, null, null);
				}
				
				m_has_been_purchased = true;
				
				SaveSystemHelper.save_bool(m_save_purchase_key, m_has_been_purchased);
				
				return m_tier_reward_chest;
			}
		}
		
		return null;
	}
	
	public void clear_purchase_state()
	{
		// Clears both the stored entry and the in-memory flag, so the tier can be bought again
		// even when repeats are off.
		SaveSystemHelper.delete_key(m_save_purchase_key);
		m_has_been_purchased = false;
	}
	
	/// <summary>
	/// The Conditional attributes remove calls to this method unless DEBUG or UNITY_EDITOR is
	/// defined.
	/// </summary>
	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public void debug_set_purchase_state(bool value)
	{
		m_has_been_purchased = value;
		SaveSystemHelper.save_bool(m_save_purchase_key, m_has_been_purchased);
	}
}
