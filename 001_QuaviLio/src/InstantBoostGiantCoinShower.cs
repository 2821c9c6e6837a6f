using System.Collections;
using UnityEngine;

/// <summary>
/// Instant boost: a coin shower, then a giant coin dropped onto the machine.
/// </summary>
public class InstantBoostGiantCoinShower : InstantBoostBase
{
	[SerializeField] private int m_num_shower_coins = 20;
	[SerializeField] private float m_delay_before_giant_coin = 1f;

	protected override IEnumerator on_activate_coroutine(Machine machine)
	{
		bool shower_done = false;
		// The shower calls back when it has dropped its last coin.
		Singleton<CoinEffectShower>.Instance.apply(Mathf.RoundToInt(m_num_shower_coins * m_current_factor_multiplier), () => { shower_done = true; });
		while (!shower_done && MachineProxy.CurrentMachine == machine)
		{
			yield return null;
		}

		yield return new WaitForSeconds(m_delay_before_giant_coin);
		if (MachineProxy.CurrentMachine == machine)
		{
			Singleton<CoinEffectDropGiant>.Instance.apply();
		}
	}
}
