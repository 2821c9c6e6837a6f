/*
 * Abstract component for one reward type; several can sit on one GameObject to make up a prize
 * box. Static helpers fetch every RewardBase component on an object, then give, filter or find
 * them. Giving goes through give_reward, which checks the current machine against the allowed list
 * before calling the subclass's give_reward_internal. Amounts come from a per-level array, and
 * out-of-range levels are clamped into it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///A class for a reward type, including all the neccessary metadata for
///assembling a prize box.
///
///This is an abstract base class which should be inherited by each individual
///reward type to create that reward's prize box.
/// </summary>
public abstract class RewardBase : MonoBehaviour, IWeightedObject
{
	[SerializeField]
	string m_identifier = string.Empty;

	public string Identifier
	{
		get { return m_identifier; }
	}

	[SerializeField]
	protected float m_weight = 1f;

	[SerializeField]
	protected int[] m_amount_per_level = new int[] { 1};

	[SerializeField]
	string m_name_singular = string.Empty;

	public virtual string NameSingular
	{
		get { return m_name_singular; }
	}

	[SerializeField]
	string m_name_plural = string.Empty;

	public virtual string NamePlural
	{
		get { return m_name_plural; }
	}

	[SerializeField]
	string m_icon_name = string.Empty;

	/// <summary>
	/// Name of the sprite that shows this reward, e.g. in the dialog that announces it.
	/// </summary>
	public string IconName
	{
		get { return m_icon_name; }
	}

	public virtual float Weight
	{
		get { return m_weight; }
		set { m_weight = value; }
	}

	public int[] AmountPerLevel
	{
		get { return m_amount_per_level; }
		set { m_amount_per_level = value; }
	}

	[SerializeField]
	private MachineNames[] m_allowed_machines;

	private bool IsCurrentMachineValidForThisReward
	{
		get
		{
			if (m_allowed_machines != null && m_allowed_machines.Length > 0)
			{
				MachineNames machineName = MachineProxy.CurrentMachineNameEnum;
				for (int i = 0; i < m_allowed_machines.Length; i++)
				{
					if (m_allowed_machines[i] == machineName) return true;
				}
				return false;
			}

			//no allowed machines specified, assume this reward is allowed anywhere
			return true;
		}
	}

	/// <summary>
	/// Public entry point that does nothing when the current machine is not allowed, so no subclass
	/// runs for a disallowed machine.
	/// </summary>
	public void give_reward(int reward_level = 0) 
	{
		if ( IsCurrentMachineValidForThisReward )
		{
			give_reward_internal(reward_level);
		}
	}
	
	/// <summary>
	/// Out-of-range levels clamp to the nearest end: with {5, 10, 20}, level 7 gives 20 and level
	/// -1 gives 5.
	/// </summary>
	public virtual int get_reward_amount(int reward_level = 0)
	{
		if ( !m_amount_per_level.is_index_valid(reward_level) )
		{
			reward_level = Mathf.Clamp(reward_level, 0, m_amount_per_level.Length - 1);
		}
		return m_amount_per_level[reward_level];
	}
	
	public static RewardBase[] get_all_rewards( GameObject game_object ) 
	{
		if ( game_object == null ) 
		{
			return new RewardBase[0];
		}
		return game_object.GetComponents<RewardBase>();
	}
	
	public static void give_all_rewards( GameObject game_object, int reward_level = 0 ) // 0: the first level
	{
		RewardBase[] rewards = get_all_rewards(game_object);
		foreach ( RewardBase reward in rewards ) {
			reward.give_reward(reward_level);
		}
	}
	
	/// <summary>
	/// Exclusion matches the exact runtime type, so a subclass of an excluded type is still given.
	/// </summary>
	public static void give_all_rewards_excluding( GameObject game_object, HashSet<System.Type> rewards_to_exclude, int reward_level ) 
	{
		RewardBase[] rewards = get_all_rewards(game_object);
		foreach ( RewardBase reward in rewards ) {
			if ( !rewards_to_exclude.Contains(reward.GetType()) ) {
				reward.give_reward(reward_level);
			}
		}
	}
	
	/// <summary>
	/// Returns the first component, in GetComponents order, whose identifier matches, or null.
	/// </summary>
	public static RewardBase find_reward( GameObject game_object, string identifier )
	{
		RewardBase[] rewards = get_all_rewards(game_object);
		foreach ( RewardBase reward in rewards ) 
		{
			if ( reward.Identifier == identifier ) 
			{
				return reward;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Uses exact type equality, so a derived reward type does not match its base type.
	/// </summary>
	public static RewardBase find_reward( GameObject game_object, System.Type reward_type )
	{
		RewardBase[] rewards = get_all_rewards(game_object);
		foreach ( RewardBase reward in rewards ) 
		{
			if ( reward.GetType() == reward_type ) 
			{
				return reward;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The plural name is used only for amounts above 1, so 1 gives "1 Coin" and 0 gives "0 Coin".
	/// </summary>
	public string get_reward_text(int reward_level = 0) 
	{
		int amount = get_reward_amount(reward_level);
		return string.Format("{0} {1}", amount, amount > 1 ? NamePlural : NameSingular);
	}
	
	protected abstract void give_reward_internal(int reward_level = 0);
}
