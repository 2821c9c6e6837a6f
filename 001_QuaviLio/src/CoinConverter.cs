/*
 * Replaces basic coins on the field with special coins spawned from a given prefab at the same
 * position and rotation. Callers choose a coin either as the nearest to a point or at random, and
 * both paths end in convert_coin_to_special. That method spawns the replacement, raises the
 * before-conversion event, destroys the old coin, optionally plays a sound and then raises the
 * spawned event. Random picks aim away from coins whose absolute x is above 0.75.
 */
using UnityEngine;

public static class CoinConverter {
	public static event System.Action<string, string, Coin.CoinSpawnType> on_special_coin_spawned_event = null;
	public static event System.Action<Coin, Coin> on_before_coin_converted_event = null;
	private const int COIN_SEARCH_MAX_LOOP_FAILSAFE = 20;
	private const float COIN_ON_EDGE_TX_THRESHOLD = 0.75f;
	
	/// <summary>
	/// Steps forward from original_index with wraparound, for at most 20 steps; with 5 coins and
	/// original 3 it checks 4, 0, 1 and 2, then stops on 3 and returns null.
	/// </summary>
	private static Coin find_coin_not_on_edge(int original_index, int num_coins) {
		int check_index = original_index;
		for (int i = 0; i < COIN_SEARCH_MAX_LOOP_FAILSAFE; i++) {
			check_index++;
			if (check_index >= num_coins) {
				check_index = 0;
			}
			if (check_index == original_index) {  // break when we pass the original index
				break;
			}
			ItemCollectable new_item = MonoBehaviourSingleton<ItemStorage>.Instance.get_item_by_index(check_index, "Coin", "Basic");
			if (Mathf.Abs(new_item.transform.position.x) > COIN_ON_EDGE_TX_THRESHOLD) {  // skip if on edge
				continue;
			}
			return new_item as Coin;
		}
		return null;
	}
	
	private static Coin get_closest_coin_to_point(Vector3 point) {
		// Returns null when no basic coin is on the field, and any coin 10000 or more units away
		// is never picked.
		float closest_dist = 10000;
		Coin closest_coin = null;
		foreach (ItemCollectable item in MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField) {
			if (item == null) {
				continue;
			}
			if (item.SystemId == "Coin" && item.GroupId == "Basic") {
				float dist = Vector3.Distance(point, item.gameObject.transform.position);
				if (dist < closest_dist) {
					closest_dist = dist;
					closest_coin = item as Coin;
				}
			}
		}
		return closest_coin;
	}
	
	/// <summary>
	/// Does nothing when no basic coin is found near the point.
	/// </summary>
	public static void convert_closest_coin_to_specific_special(Vector3 point, GameObject coin_prefab, bool play_sfx, Coin.CoinSpawnType spawn_type = Coin.CoinSpawnType.Normal, int ftue_index = -1) {
		Coin item = get_closest_coin_to_point(point);
		if (item == null) {
			return;
		}
		convert_coin_to_special(item, coin_prefab, play_sfx, spawn_type, ftue_index);
	}
	
	/// <summary>
	/// Returns null when there are no basic coins on the field.
	/// </summary>
	private static Coin get_random_coin_to_convert() {
		int num_coins = MonoBehaviourSingleton<ItemStorage>.Instance.count_items("Coin", "Basic");
		if (num_coins == 0) {
			return null;
		}
		ItemCollectable item = null;
		int current_coin_value = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency);
		// Once the player holds at least the balance threshold of primary currency, the coin
		// nearest to a random point is used, with x inside the edge band and z between the
		// configured lower bound and 0.
		if (current_coin_value >= ABVariables.GAME_BALANCE_COIN_THRESHOLD.Value) {
			float Tx = Random.Range(-COIN_ON_EDGE_TX_THRESHOLD, COIN_ON_EDGE_TX_THRESHOLD);
			float Tz = Random.Range(ABVariables.GAME_BALANCE_COIN_TRANSFORM_Z_LOWER_BOUND.Value, 0f);
			item = get_closest_coin_to_point(new Vector3(Tx, 0, Tz));
		} else {
			int original_index = Random.Range(0, num_coins);
			item = MonoBehaviourSingleton<ItemStorage>.Instance.get_item_by_index(original_index, "Coin", "Basic");
			if (item == null) {
				return null;
			}
			// if to close to the edge pick a different one
			if (Mathf.Abs(item.transform.position.x) > COIN_ON_EDGE_TX_THRESHOLD) {
				return find_coin_not_on_edge(original_index, num_coins);
			}
		}
		return item as Coin;
	}
	
	public static void convert_random_coin_to_specific_special(GameObject coin_prefab, bool play_sfx = true, Coin.CoinSpawnType spawn_type = Coin.CoinSpawnType.Normal) {
		Coin item = get_random_coin_to_convert();
		if (item == null) {
			return;
		}
		convert_coin_to_special(item, coin_prefab, play_sfx, spawn_type);
	}
	
	/// <summary>
	/// Returns null for a null coin, returns the coin unchanged when there is no prefab or the
	/// spawn fails, and otherwise returns the new coin.
	/// </summary>
	public static Coin convert_coin_to_special(Coin coin_to_convert, GameObject coin_prefab, bool play_sfx, Coin.CoinSpawnType spawn_type, int ftue_index = -1) {
		if (coin_to_convert == null) {
			return null;
		}
		if (coin_prefab == null) {
			return coin_to_convert;
		}
		Transform item_transform = coin_to_convert.transform;
		Coin created_special_coin = Coin.spawn(coin_prefab, item_transform.position, item_transform.rotation, spawn_type, true, false, ftue_index);
		if (created_special_coin == null) {
			return coin_to_convert;
		}
		// Listeners get both coins while the old one still exists, before destroy_item removes it.
		if (on_before_coin_converted_event != null) {
			on_before_coin_converted_event(coin_to_convert, created_special_coin);
		}

		MonoBehaviourSingleton<ItemStorage>.Instance.destroy_item(coin_to_convert.gameObject, false);

		if (play_sfx) {
			MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CreateSpecialCoin);
		}

		// The spawn type given by the caller is passed on, so listeners can tell a burst
		// conversion from a normal one.
		if (on_special_coin_spawned_event != null) {
			on_special_coin_spawned_event(created_special_coin.CoinType, created_special_coin.GroupId, spawn_type);
		}
		return created_special_coin;
	}
}
