/*
 * Turns items into the special coin type named by the target group id. The proportion to convert,
 * the spawn spacing and the optional ordering go straight to the base class, and only the handling
 * of one item is overridden here.
 */
using UnityEngine;

public class CoinBurstEffectRandom : ItemBurstEffectRandom {
	public CoinBurstEffectRandom(string item_group_id_source, string item_group_id_target, float proportion_of_items_to_convert = 1f, float seconds_between_item_spawns = 0f, System.Comparison<ItemCollectable> comparison = null) : base(item_group_id_source, item_group_id_target, proportion_of_items_to_convert, seconds_between_item_spawns, comparison) {

    }

	protected override void convert_item(ItemCollectable item) {
		// If the prefab is null, convert_coin_to_special leaves the coin in place, and an item
		// that is not a Coin casts to null and is skipped there as well.
		GameObject replacement_coin_prefab = MachineProxy.CurrentMachine.get_coin_prefab_from_type(m_item_group_id_target);
		CoinConverter.convert_coin_to_special(item as Coin, replacement_coin_prefab, true, Coin.CoinSpawnType.BurstEffect);
	}
}
