using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * Functions for easily shooting out an array of coins from the machine's initial item spawn point,
 * e.g. the bonus coin shower.
 */
public class CoinEffectShower : Singleton<CoinEffectShower>
{
	/// <summary>
	/// The offset is added one component at a time to the spawn transform's world position, so the
	/// spawn grid's first slot sits about 1.4 units above that transform.
	/// </summary>
	static readonly Vector3 COIN_SHOWER_SPAWN_OFFSET = new Vector3(0.31f, 1.4f, 2.6f);
	static readonly Vector3 COIN_SHOWER_SPAWN_STRIDE = new Vector3(0.46f, 0, 0.25f);
	static readonly Vector3 COIN_SHOWER_VELOCITY_MODIFIER = new Vector3(0, 0, 0.1f);
	static readonly Vector3 COIN_SHOWER_BONUS_OFFSET_MODIFIER_MAX = new Vector3(0.92f, 0, 0.5f);

	const int COIN_ROWS_PER_SHOWER = 3;
	const int COINS_PER_SHOWER_ROW = 3;
	const int BONUS_COIN_SHOWER_BASE_COUNT = 8;
	const float COIN_SHOWER_SPAWN_STAGGER_X = 0.25f;
	const float COIN_SHOWER_INTERVAL = 0.1f;
	const float COIN_SHOWER_BONUS_INTERVAL = 0.2f;
	
	/// <summary>
	/// The counter makes each coroutine name unique, so overlapping showers can be stopped one by
	/// one by name.
	/// </summary>
	uint m_coroutine_counter = 0;
	/// <summary>
	/// Holds the names of showers still running. A shower removes its own entry when it ends.
	/// </summary>
	Queue<string> m_coroutine_queue = new Queue<string>();

	public void init()
	{
		StopwatchHelper.Start();
		MachineProxy.on_machine_close_event += on_machine_close_listener;
		StopwatchHelper.Stop();
	}


	/**
	 * Shoot out a random shower of coins
	 */
	public void apply(int? specific_num_coins = null, System.Action callback = null, int coins_remaining_or_less_at_which_to_call_it = 0)
	{
		if (MachineProxy.HasCurrentMachine == false)
		{
			return;
		}

		// Nothing happens without a loaded machine, so no name is queued and no callback ever
		// fires.
		m_coroutine_counter++;
		string coroutine_name = "coin_shower_coroutine" + m_coroutine_counter;
		m_coroutine_queue.Enqueue(coroutine_name);
		CoroutineManager.Instance.start_coroutine(this, coroutine_name, run_shower(coroutine_name, coin_shower_coroutine(specific_num_coins, callback, coins_remaining_or_less_at_which_to_call_it)));
	}

	/**
	 * Animate coins dropping down from the item spawn transform in a staggered grid at a fixed
	 * interval; without a specific count, finish with the bonus coins at random offsets.
	 */
	IEnumerator coin_shower_coroutine(int? specific_num_coins, System.Action callback, int coins_remaining_or_less_at_which_to_call_it)
	{
		Transform initial_item_spawn_transform = MachineProxy.CurrentMachine.get_named_transform("InitialItemSpawnTransform");
		Vector3 offset_location = initial_item_spawn_transform.position;


		offset_location.x += COIN_SHOWER_SPAWN_OFFSET.x;
		offset_location.y += COIN_SHOWER_SPAWN_OFFSET.y;
		offset_location.z += COIN_SHOWER_SPAWN_OFFSET.z;
		Coin new_create_coin = null;

		bool has_callback_been_called = false;
		int coin_index = 0;
		// A null count means a bonus shower: eight grid coins, then the bonus extras.
		int num_coins = specific_num_coins ?? BONUS_COIN_SHOWER_BASE_COUNT;
		// One pass of the 3x3 grid with its middle slot skipped places at most 8 coins. Larger
		// counts repeat the same slots, with an extra pause between passes.
		while (coin_index < num_coins)
		{
			for (int row = 0; row < COIN_ROWS_PER_SHOWER; row++)
			{
				for (int col = 0; col < COINS_PER_SHOWER_ROW; col++)
				{
					// Skip the middle slot
					if (row == 1 && col == 1)
					{
						continue;
					}
					if (coin_index < num_coins)
					{
						Vector3 new_position = offset_location;

						// With stride 0.46 the columns sit at x +0, +0.46 and +0.92.
						new_position.x += col * COIN_SHOWER_SPAWN_STRIDE.x;

						// Stagger
						if (row == 1)
						{
							// In the middle row the outer coins are pulled 0.25 inward, to +0.25
							// and +0.67, so they do not land in line with the rows before and
							// after.
							if (col == 0)
							{
								new_position.x += COIN_SHOWER_SPAWN_STAGGER_X;
							}
							else if (col == 2)
							{
								new_position.x -= COIN_SHOWER_SPAWN_STAGGER_X;
							}
						}

						new_position.z += row * COIN_SHOWER_SPAWN_STRIDE.z;

						new_create_coin = Coin.spawn(
							MachineProxy.CurrentMachine.get_default_coin_prefab(),
							new_position,
							initial_item_spawn_transform.rotation,
							Coin.CoinSpawnType.ShowerEffect
						);

						if (new_create_coin != null)
						{
							new_create_coin.GetComponent<Rigidbody>().velocity += COIN_SHOWER_VELOCITY_MODIFIER;
							new_create_coin.arrive_from_shower(false);
						}

						// The index still advances when spawning returns null, so a failed spawn
						// uses up its slot.
						coin_index++;
						if (callback != null && has_callback_been_called == false)
						{
							// The callback fires once, as soon as the remaining count drops to the
							// threshold. With 8 coins and a threshold of 0 it fires after the last
							// coin, before the final waits.
							int coins_remaining = num_coins - coin_index;
							if (coins_remaining <= coins_remaining_or_less_at_which_to_call_it)
							{
								callback();
								has_callback_been_called = true;
							}
						}

						yield return new WaitForSeconds(COIN_SHOWER_INTERVAL);
					}
				}
			}
			yield return new WaitForSeconds(COIN_SHOWER_INTERVAL);
		}

		// Additional interval of spawning on top of the bonus base count
		if (specific_num_coins == null)
		{
			// The bonus value includes the base eight. A value of 8 or less adds no extras.
			for (int i = 0; i < MonoBehaviourSingleton<BonusSystem>.Instance.CoinShower.Value - BONUS_COIN_SHOWER_BASE_COUNT; i++)
			{
				yield return new WaitForSeconds(COIN_SHOWER_BONUS_INTERVAL);
				Vector3 new_position = offset_location + new Vector3(UnityEngine.Random.Range(0f, COIN_SHOWER_BONUS_OFFSET_MODIFIER_MAX.x), 0f, UnityEngine.Random.Range(0f, COIN_SHOWER_BONUS_OFFSET_MODIFIER_MAX.z));
				new_create_coin = Coin.spawn(
					MachineProxy.CurrentMachine.get_default_coin_prefab(),
					new_position,
					initial_item_spawn_transform.rotation,
					Coin.CoinSpawnType.ShowerEffect
				);

				if (new_create_coin != null)
				{
					new_create_coin.arrive_from_shower(true);
				}
			}
		}
		// The shower's own queued name is removed by run_shower once this ends.
	}

	/// <summary>
	/// Runs one shower and then removes its own name from the queue.
	/// </summary>
	private IEnumerator run_shower(string coroutine_name, IEnumerator shower)
	{
		while (shower.MoveNext())
		{
			yield return shower.Current;
		}
		m_coroutine_queue = new Queue<string>(m_coroutine_queue.Where(n => n != coroutine_name));
	}

	/// <summary>
	/// Stops every shower still queued, so no coins spawn into a machine that is closing.
	/// </summary>
	private void on_machine_close_listener()
	{
		while(m_coroutine_queue.Count > 0)
		{
			string coroutine_name = m_coroutine_queue.Dequeue();
			CoroutineManager.Instance.stop_coroutine(this, coroutine_name);
		}
	}

}
