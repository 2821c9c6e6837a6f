/*
 * Turns random coins on the current machine into silver coins, one every 0.2 seconds, as many
 * times as the bonus system's silver burst value. set_handlers must run first, because it stores
 * the bonus system and subscribes the machine-close listener. Each apply call starts a uniquely
 * named coroutine and queues its name. A finished coroutine dequeues the front name, and closing
 * the machine stops every name still queued.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinEffectSilverBurst : Singleton<CoinEffectSilverBurst>
{
	private const int NUM_OF_SPARKLE_SILVER_COINS_FROM_LEVEL_BONUS = 3;

	private const float TIME_BETWEEN_SILVER_COIN_SPAWNS_FROM_SILVER_BURST = 0.2f;

	private BonusSystem m_bonus_system;

	private Queue<string> m_coroutine_queue = new Queue<string>();

	private int m_coroutine_counter;

	public void set_handlers(BonusSystem bonus_system)
	{
		m_bonus_system = bonus_system;
		MachineProxy.on_machine_close_event += on_machine_close_listener;
	}

	public void apply()
	{
		if (MachineProxy.HasCurrentMachine)
		{
			m_coroutine_counter++;
			string text = "silver_burst_spawn_coroutine" + m_coroutine_counter;
			m_coroutine_queue.Enqueue(text);
			CoroutineManager.Instance.start_coroutine(this, text, silver_burst_spawn_coroutine());
		}
	}

	private IEnumerator silver_burst_spawn_coroutine()
	{
		for (int i = 0; i < m_bonus_system.SilverBurst.Value; i++)
		{
			GameObject silver_coin_prefab = MachineProxy.CurrentMachine.get_coin_prefab_from_type("Silver", null);
			// Only the first three conversions of each burst get the sparkle flag (i = 0, 1, 2).
			CoinConverter.convert_random_coin_to_specific_special(silver_coin_prefab, i < NUM_OF_SPARKLE_SILVER_COINS_FROM_LEVEL_BONUS, Coin.CoinSpawnType.BurstEffect);
			yield return new WaitForSeconds(TIME_BETWEEN_SILVER_COIN_SPAWNS_FROM_SILVER_BURST);
		}
		m_coroutine_queue.Dequeue();
	}

	private void on_machine_close_listener()
	{
		while (m_coroutine_queue.Count > 0)
		{
			string coroutine_name = m_coroutine_queue.Dequeue();
			CoroutineManager.Instance.stop_coroutine(this, coroutine_name);
		}
	}
}
