/*
 * Coroutine that turns random basic coins into silver coins one at a time, pausing 0.2 seconds
 * after each, until as many have been made as the BonusSystem's SilverBurst value.
 */
using UnityEngine;
using System.Collections;

public class CoinBurstEffectSilver : Singleton<CoinBurstEffectSilver>, IItemBurstEffect {
	private const int NUM_OF_SPARKLE_SILVER_COINS_FROM_LEVEL_BONUS = 3;
	private const float TIME_BETWEEN_SILVER_COIN_SPAWNS_FROM_SILVER_BURST = 0.2f;

	public IEnumerator burst_spawn_coroutine() {
		int count = 0;

		// The limit is read again on each pass, so a SilverBurst of 0 ends the burst at once with
		// no conversion.
		while (count < MonoBehaviourSingleton<BonusSystem>.Instance.SilverBurst.Value) {
			GameObject silver_coin_prefab = MachineProxy.CurrentMachine.get_coin_prefab_from_type("Silver");
			// Only the first three conversions pass true for play_sfx, so a burst of 5 plays the
			// sound for counts 0, 1 and 2.
			CoinConverter.convert_random_coin_to_specific_special(silver_coin_prefab, count < NUM_OF_SPARKLE_SILVER_COINS_FROM_LEVEL_BONUS, Coin.CoinSpawnType.BurstEffect);
			yield return new WaitForSeconds(TIME_BETWEEN_SILVER_COIN_SPAWNS_FROM_SILVER_BURST);
			count++;
		}
	}
}
