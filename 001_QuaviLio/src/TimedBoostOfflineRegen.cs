using UnityEngine;

/// <summary>
/// While it runs, the coin regen limit is raised and each offline regen step gives extra coins.
/// Inactive, both extras are 0.
/// </summary>
public class TimedBoostOfflineRegen : TimedBoostBase
{
	[SerializeField] private int m_factor_regen_extra_coins_offline = 1;
	[SerializeField] private int m_factor_regen_limit_increase = 50;

	/// <summary>Configured extra coins per offline regen step.</summary>
	public int FactorRegenExtraCoinsOffline { get { return m_factor_regen_extra_coins_offline; } }
	/// <summary>Configured regen limit increase.</summary>
	public int FactorRegenLimitIncrease { get { return m_factor_regen_limit_increase; } }

	/// <summary>Extra coins per offline regen step in effect (rounded down).</summary>
	public int ActiveFactorRegenExtraCoinsOffline
	{
		get { return IsActive ? Mathf.FloorToInt(m_factor_regen_extra_coins_offline * m_current_factor_multiplier) : 0; }
	}

	/// <summary>Regen limit increase in effect (rounded down).</summary>
	public int ActiveFactorRegenLimitIncrease
	{
		get { return IsActive ? Mathf.FloorToInt(m_factor_regen_limit_increase * m_current_factor_multiplier) : 0; }
	}
}
