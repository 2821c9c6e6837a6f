/*
 * Grants XP through Progression, optionally capped, taking the amount from the base reward or,
 * when flagged, from the basic coin value, plus an optional bonus.
 */
using UnityEngine;

public class RewardXP : RewardBase 
{
	[SerializeField] private bool m_apply_xp_cap;
	[SerializeField] private bool m_apply_xp_bonus;

	[SerializeField] private bool m_disable_xp_bonus_above_bonus_version_1;
	[SerializeField] private bool m_use_basic_coin_value;

	override public string NameSingular
	{
		get
		{
			return "XP";
		}
	}

	override public string NamePlural
	{
		get
		{
			return "XP";
		}
	}

	public override int get_reward_amount(int reward_level = 0)
	{
		if (m_use_basic_coin_value)
		{
			return Coin.BasicCoinValue;
		}

		return base.get_reward_amount(reward_level);
	}
	
	protected override void give_reward_internal(int reward_level = 0)
	{
		int reward_amount = get_reward_amount(reward_level);
		// The bonus needs the flag on, a positive XpBonus and the version-1 flag off; with XpBonus
		// 2 it passes 3 to apply_xp_cap_for_early_levels and adds the result.
		if (m_apply_xp_bonus && MonoBehaviourSingleton<BonusSystem>.Instance.XpBonus.Value > 0 && !m_disable_xp_bonus_above_bonus_version_1)
		{
			reward_amount += MonoBehaviourSingleton<Progression>.Instance.apply_xp_cap_for_early_levels(MonoBehaviourSingleton<BonusSystem>.Instance.XpBonus.Value + 1);
		}

		// Non-positive totals skip add_xp entirely.
		if (reward_amount > 0)
		{
			MonoBehaviourSingleton<Progression>.Instance.add_xp(reward_amount, m_apply_xp_cap);
		}
	}
}
