/*
 * Coin reward that adds primary currency through PlayerResourceManager. get_reward_amount chooses
 * the base amount. give_reward_internal then adds an extra bonus value, picked by the configured
 * CoinBonusType, before granting.
 */
using System;
using UnityEngine;

public class RewardCoin : RewardBase
{
	public enum CoinBonusType
	{
		BonusNone,
		BonusRewardCoinShower,
		BonusRewardGiantRewarder,
		BonusRewardCoinWall,
		BonusRewardSilver,
		BonusRewardSilverBurst,
		BonusRewardGiftCoin,
		BonusRewardXp,
		BonusRewardGiant
	}
	
	[SerializeField]
	string m_leanplum_id;

	[SerializeField]
	CoinBonusType m_additional_bonus_coins;

	/// <summary>
	/// When set, this overrides both the A/B value and the per-level array.
	/// </summary>
	[SerializeField]
	bool m_use_basic_coin_value;

	public override string NameSingular
	{
		get { return "Coin"; }
	}

	public override string NamePlural
	{
		get { return "Coins"; }
	}

	/// <summary>
	/// Defaults to ItemCoin and is passed as the change type on every grant.
	/// </summary>
	[SerializeField]
	private PlayerResourceChangeType m_player_resource_change_type = PlayerResourceChangeType.ItemCoin;
	public PlayerResourceChangeType ChangeType
	{
		get { return m_player_resource_change_type; }
		set { m_player_resource_change_type = value; }
	}

	protected override void give_reward_internal(int reward_level = 0)
	{
		int reward_amount = get_reward_amount(reward_level);
		// The bonus is added only here, so get_reward_amount and get_reward_text leave it out;
		// e.g. a base of 100 with a bonus value of 50 grants 150.
		switch (m_additional_bonus_coins) {
			case CoinBonusType.BonusNone:
				break;
			case CoinBonusType.BonusRewardCoinShower:
				reward_amount += BonusSystem.Instance.SpecialCoinRewardBlue.Value;
			break;
			case CoinBonusType.BonusRewardGiantRewarder:
				reward_amount += BonusSystem.Instance.SpecialCoinRewardRed.Value;
			break;
			case CoinBonusType.BonusRewardCoinWall:
				reward_amount += BonusSystem.Instance.SpecialCoinRewardLightBlue.Value;
			break;
			case CoinBonusType.BonusRewardSilver:
				reward_amount += BonusSystem.Instance.SpecialCoinRewardSilver.Value;
			break;
			case CoinBonusType.BonusRewardSilverBurst:
				reward_amount += BonusSystem.Instance.SpecialCoinRewardSilverBurst.Value;
			break;
			case CoinBonusType.BonusRewardGiftCoin:
				reward_amount += BonusSystem.Instance.SpecialCoinRewardGameCenter.Value;
			break;
			case CoinBonusType.BonusRewardXp:
				reward_amount += BonusSystem.Instance.SpecialCoinRewardXp.Value;
			break;
			case CoinBonusType.BonusRewardGiant:
				reward_amount += BonusSystem.Instance.SpecialCoinRewardGiant.Value;
			break;
		}

		// Zero or negative totals grant nothing.
		if ( reward_amount > 0 )
		{
			PlayerResourceManager.Instance.add_amount(PlayerResourceType.PrimaryCurrency, reward_amount, m_player_resource_change_type);
		}
	}
	
	/// <summary>
	/// Sources are tried in order: basic coin value first, then the per-level array if no A/B id is
	/// set, otherwise the A/B integer, which ignores reward_level.
	/// </summary>
	public override int get_reward_amount(int reward_level = 0)
	{
		if ( m_use_basic_coin_value )
		{
			return Coin.BasicCoinValue;
		}
		
		if ( string.IsNullOrEmpty(m_leanplum_id)) 
		{
			return base.get_reward_amount(reward_level);
		}
		
		int reward_amount = 1;
		try {
			reward_amount = Math.Max(0, ABVariables.get_int(m_leanplum_id)); //If the reward value is abtest to be negative, make it 0
		} catch ( System.Exception ) {
			return base.get_reward_amount(reward_level);
		}
		
		return reward_amount;
	}
}
