/*
 * Spawns reward coins one at a time at the current machine's slot machine spawn point, pausing
 * SPAWN_INTERVAL between them, as a coroutine the caller must run; each spawn copies a coin picked
 * at random from valid_coins, which must not be empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * Trigger the spawning of coins from the slot machine object.
 */
public class CoinEffectSlots : Singleton<CoinEffectSlots>
{
	const float SPAWN_INTERVAL = 0.15f;
	const float SPAWN_X_RANGE = 0.45f;

	public IEnumerator apply(int num_to_spawn, List<Coin> valid_coins)
	{
		if (MachineProxy.HasCurrentMachine == false)
		{
			yield break;
		}

		for (int i=0; i < num_to_spawn; i++)
		{
			Transform slot_machine_item_spawn_transform = MachineProxy.CurrentMachine.get_named_transform("SlotMachineItemSpawnTransform");
			Vector3 spawn_loc = slot_machine_item_spawn_transform.position;
			// Only x is randomized, within SPAWN_X_RANGE either side: a spawn point at x = 2 gives
			// a value from 1.55 to 2.45.
			spawn_loc.x = Random.Range(spawn_loc.x - SPAWN_X_RANGE, spawn_loc.x + SPAWN_X_RANGE);

			// Grab a random coin to get spawned
			Coin new_coin = valid_coins[Random.Range(0, valid_coins.Count)];

			Coin.spawn(
				new_coin.gameObject,
				spawn_loc,
				slot_machine_item_spawn_transform.rotation,
				Coin.CoinSpawnType.Reward
			);
			yield return new WaitForSeconds(SPAWN_INTERVAL);
		}
	}
}
