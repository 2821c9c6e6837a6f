/*
 * Theme content for a crafting event: it exposes serialized key, chest and reward names and
 * sprites, HUD animations and a grand-prize object, and tracks progress through reward tiers. init
 * selects a rewards component from the base class's reward bases. The tier properties then lazily
 * load the tier list for the current machine through that component and cache it. The current tier
 * is the first unpurchased one in list order. Tier queries therefore need init to have run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class CraftingEventContentBase : EventContentBase
{
	/// <summary>
	/// {0} is filled with the theme type, giving each theme its own tutorial flag.
	/// </summary>
	private const string CRAFTING_EVENT_CONTENT_BUTTON_TUTORIAL_SAVE_KEY = "CraftingEventContentBase.{0}.ButtonTutorialShown";

	[SerializeField] private GameObject m_grand_prize;

	[SerializeField] protected string m_crafting_event_key_name = "SpecialEvent";
	[SerializeField] protected string m_crafting_event_key_sprite_name = string.Empty;
	[SerializeField] protected string m_crafting_event_key_sprite_ui_name = string.Empty;
	[SerializeField] protected string m_crafting_event_chest_name = "SpecialEvent";
	[SerializeField] protected string m_crafting_event_chest_sprite_name = string.Empty;
	[SerializeField] protected GameObject m_crafting_event_chest_object;

	[SerializeField] protected string m_crafting_event_reward_name = "SpecialEventReward";
	[SerializeField] protected string m_crafting_event_reward_sprite_name = string.Empty;

	[SerializeField] protected GameObject m_crafting_event_promo_interstitial;

	[SerializeField] protected AnimationClip m_crafting_event_hud_key_complete_animation;
	[SerializeField] protected AnimationClip m_crafting_event_hud_key_idle_animation;
	[SerializeField] protected AnimationClip m_crafting_event_hud_chest_ready_animation;

	[SerializeField] protected GameObject m_chest_flyoff_effect;

	/// <summary>
	/// Set in init; get_reward_tiers and get_reward_chests go through it.
	/// </summary>
	CraftingEventContentRewards m_crafting_event_content_rewards;
	/// <summary>
	/// Lazily filled cache shared by the tier properties; it stays until get_reward_tiers replaces
	/// it.
	/// </summary>
	List<CraftingEventRewardTier> m_reward_tiers;

	public override bool IsMyThemeActive
	{
		// Active only when this content's theme matches the asset bundle CraftingEventManager
		// marks active.
		get { return ThemeType == CraftingEventManager.Instance.ActiveAssetBundle; }
	}

	public string CraftingEventContentButtonTutorialSaveKey
	{
		get { return string.Format(CRAFTING_EVENT_CONTENT_BUTTON_TUTORIAL_SAVE_KEY, ThemeType); }
	}
	
	public override bool HasClaimableReward
	{
		get
		{
			// No tiers for the current machine means nothing can be claimed.
			if (CurrentTier == null)
			{
				return false;
			}

			return CurrentTier.can_afford_key_cost(0);
		}
	}

	public GameObject GrandPrize
	{
		get { return m_grand_prize; }
	}

	// Used to limit to one purchase
	public string GrandPrizeIdentifier
	{
		get
		{ 
			// Returns the GroupId of the grand prize's ItemCollectable, or empty when there is no
			// prize object or component.
			if (m_grand_prize == null)
			{
				return string.Empty;
			}

			var collectable = m_grand_prize.GetComponent<ItemCollectable>();

			if (collectable == null)
			{
				return string.Empty;
			}

			return collectable.GroupId;
		}
	}

	public string CraftingEventKeyName
	{
		get { return m_crafting_event_key_name; }
	}

	public string KeySpriteName
	{
		get { return m_crafting_event_key_sprite_name; }
	}

	public string KeySpriteUIName
	{
		get { return m_crafting_event_key_sprite_ui_name; }
	}

	public string CraftingEventChestName
	{
		get { return m_crafting_event_chest_name; }
	}

	public string CraftingEventChestSpriteName
	{
		get { return m_crafting_event_chest_sprite_name; }
	}

	public GameObject CraftingEventChestObject
	{
		get { return m_crafting_event_chest_object; }
	}

	public string CraftingEventRewardName
	{
		get { return m_crafting_event_reward_name; }
	}

	public string CraftingEventRewardSpriteName
	{
		get { return m_crafting_event_reward_sprite_name; }
	}

	public GameObject CraftingEventChestFlyoffEffect
	{
		get { return m_chest_flyoff_effect; }
	}

	public GameObject PromoInterstitial
	{
		get { return m_crafting_event_promo_interstitial; }
	}

	public bool HasPurchasedAllTiers
	{
		get
		{
			// Loads the tiers on first use; a machine without a reward set leaves the cache null
			// and reports false, so the load is retried next time.
			if (m_reward_tiers == null)
			{
        		m_reward_tiers = get_reward_tiers(MachineProxy.CurrentMachine);

				if (m_reward_tiers == null)
				{
					return false;
				}
			}

			// Check all Reward Tiers
			for (int i = 0; i < m_reward_tiers.Count; ++i)
			{
				CraftingEventRewardTier reward_tier = m_reward_tiers [i];
				// Any unpurchased tier means not done; an empty list passes the loop and reports
				// true.
				if (!m_reward_tiers [i].HasBeenPurchased)
				{
					return false;
				}
			}

			// We have purchased all Reward tiers if we get to this point
			return true;
		}
	}

	public CraftingEventRewardTier CurrentTier
	{
		get
		{
			if (m_reward_tiers == null)
			{
				m_reward_tiers = get_reward_tiers(MachineProxy.CurrentMachine);
				
				if (m_reward_tiers == null)
				{
					return null;
				}
			}

			// Need to start at the first tier and check if they have all been purchased
			// in order, but it does not matter which order they are purchased in.
			for (int i = 0; i < m_reward_tiers.Count; ++i)
			{
				CraftingEventRewardTier reward_tier = m_reward_tiers [i];
				if (!m_reward_tiers [i].HasBeenPurchased)
				{
					return reward_tier;
				}
			}

			// With every tier bought, the last tier stays current rather than null.
			return m_reward_tiers [m_reward_tiers.Count - 1];
		}
	}

	public int CurrentTierIndex
	{
		get
		{
			if (m_reward_tiers == null)
			{
				m_reward_tiers = get_reward_tiers(MachineProxy.CurrentMachine);
				
				if (m_reward_tiers == null)
				{
					return 0;
				}
			}
			
			// Need to start at the first tier and check if they have all been purchased
			// in order, but it does not matter which order they are purchased in.
			for (int i = 0; i < m_reward_tiers.Count; ++i)
			{
				if (!m_reward_tiers [i].HasBeenPurchased)
				{
					return i;
				}
			}
			
			// With every tier bought this returns Count, one past the last index: three tiers with
			// the first two bought give 2, all bought give 3.
			return m_reward_tiers.Count;
		}
	}

	public AnimationClip HUDKeyCompleteAnimation
	{
		get { return m_crafting_event_hud_key_complete_animation; }
	}

	public AnimationClip HUDKeyIdleAnimation
	{
		get { return m_crafting_event_hud_key_idle_animation; }
	}

	public AnimationClip HUDChestReadyAnimation
	{
		get { return m_crafting_event_hud_chest_ready_animation; }
	}

	public override void init()
	{
		base.init();

		// Picks the prefab at the base class's chosen index; it must carry
		// CraftingEventContentRewards for the tier and chest queries to work.
		GameObject reward_base = m_project_reward_bases [m_project_reward_base_index];
		m_crafting_event_content_rewards = reward_base.GetComponent<CraftingEventContentRewards>();
	}

	public List<Chest> get_reward_chests(Machine machine)
	{
        // Each call re-inits the chests from the machine's reward set.
        return m_crafting_event_content_rewards.get_crafting_event_rewarded_chests(machine);
	}

    public List<CraftingEventRewardTier> get_reward_tiers(Machine machine)
    {
        // Also overwrites the cache, so calling it refreshes what CurrentTier and the other
        // properties see.
        m_reward_tiers = m_crafting_event_content_rewards.get_crafting_event_reward_tiers(machine, m_theme_type);
         
        return m_reward_tiers;
    }

    public void clear_all_purchases()
    {
        // Does nothing if the tiers were never loaded.
        if (m_reward_tiers != null)
        { 
            for (int i = 0; i < m_reward_tiers.Count; ++i)
            {
                m_reward_tiers[i].clear_purchase_state();
            }
        }
    }

	/// <summary>
	/// The Conditional attributes drop calls unless DEBUG or UNITY_EDITOR is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_increment_tier()
	{
	}
}
