/*
 * Premium currency reward whose display names come from PremiumCurrencyUI. When an A/B id is set,
 * the per-level amounts come from that A/B integer array instead of the inspector array. The id is
 * also passed along on each grant.
 */
using UnityEngine;

public class RewardDozerDollar : RewardBase
{
	[SerializeField]
	string m_leanplum_id;

	public override string NameSingular
	{
		get { return MonoBehaviourSingleton<PremiumCurrencyUI>.Instance.PremiumCurrencyNameSingular; }
	}
	
	public override string NamePlural
	{
		get { return MonoBehaviourSingleton<PremiumCurrencyUI>.Instance.PremiumCurrencyNamePlural; }
	}

	[SerializeField]
	PlayerResourceChangeType m_player_resource_change_type;
	public PlayerResourceChangeType PlayerResourceChangeType
	{
		get { return m_player_resource_change_type; }
		set { m_player_resource_change_type = value; }
	}
	
	protected override void give_reward_internal(int reward_level = 0)
	{
		int reward_amount = get_reward_amount(reward_level);
		if ( reward_amount > 0 )
		{
			PlayerResourceManager.Instance.add_amount(PlayerResourceType.PremiumCurrency, reward_amount, m_player_resource_change_type, null, m_leanplum_id);
		}
	}

	public override int get_reward_amount(int reward_level = 0)
	{
		if ( string.IsNullOrEmpty(m_leanplum_id) ) 
		{
			return base.get_reward_amount(reward_level);
		}

		ABVariableArrayInt int_array = ABVariables.find(m_leanplum_id) as ABVariableArrayInt;
		int [] level_rewards = int_array != null ? int_array.Value : null;
		// A missing, wrong-typed or empty A/B array yields 1, not the inspector amounts.
		if ( level_rewards == null || level_rewards.Length == 0 ) 
		{
			return 1;
		}

		// Clamps like the base class: with {2, 4}, level 5 gives 4.
		if ( !level_rewards.is_index_valid(reward_level) ) 
		{
			reward_level = Mathf.Clamp(reward_level, 0, level_rewards.Length - 1);
		}

		return level_rewards[reward_level];
	}

}
