using UnityEngine;

/// <summary>
/// Bonus mode: while it runs, rare prizes, special points, silver coins and the special coin and
/// prize caps on the field are all raised by their factors. Inactive factors are 1.
/// </summary>
public class TimedBoostBonusMode : TimedBoostBase
{
	[SerializeField] private float m_factor_rare_prize_spawn_rate = 2f;
	[SerializeField] private float m_factor_special_points = 2f;
	[SerializeField] private float m_factor_silver_coin_spawn_rate = 2f;
	[SerializeField] private float m_factor_max_special_coins_on_field = 2f;
	[SerializeField] private float m_factor_max_prizes_on_field = 2f;

	/// <summary>Configured rare prize spawn factor.</summary>
	public float FactorRarePrizeSpawnRate { get { return m_factor_rare_prize_spawn_rate; } }
	/// <summary>Configured special points factor.</summary>
	public float FactorSpecialPoints { get { return m_factor_special_points; } }
	/// <summary>Configured silver coin spawn factor.</summary>
	public float FactorSilverCoinSpawnRate { get { return m_factor_silver_coin_spawn_rate; } }
	/// <summary>Configured factor on the special coins allowed on the field.</summary>
	public float FactorMaxSpecialCoinsOnField { get { return m_factor_max_special_coins_on_field; } }
	/// <summary>Configured factor on the prizes allowed on the field.</summary>
	public float FactorMaxPrizesOnField { get { return m_factor_max_prizes_on_field; } }

	/// <summary>Rare prize spawn factor in effect.</summary>
	public float ActiveFactorRarePrizeSpawnRate { get { return active_factor(m_factor_rare_prize_spawn_rate); } }
	/// <summary>Special points factor in effect.</summary>
	public float ActiveFactorSpecialPoints { get { return active_factor(m_factor_special_points); } }
	/// <summary>Silver coin spawn factor in effect.</summary>
	public float ActiveFactorSilverCoinSpawnRate { get { return active_factor(m_factor_silver_coin_spawn_rate); } }
	/// <summary>Factor in effect on the special coins allowed on the field.</summary>
	public float ActiveFactorMaxSpecialCoinsOnField { get { return active_factor(m_factor_max_special_coins_on_field); } }
	/// <summary>Factor in effect on the prizes allowed on the field.</summary>
	public float ActiveFactorMaxPrizesOnField { get { return active_factor(m_factor_max_prizes_on_field); } }

	/// <summary>
	/// The factor times the trigger's multiplier while active; 1 otherwise.
	/// </summary>
	private float active_factor(float factor)
	{
		return IsActive ? factor * m_current_factor_multiplier : 1f;
	}
}
