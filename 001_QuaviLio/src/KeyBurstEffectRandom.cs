/*
 * Item burst whose conversion step turns each converted item into a key of the target group, using
 * that group's key prefab from the key spawn manager.
 */
using UnityEngine;

public class KeyBurstEffectRandom : ItemBurstEffectRandom
{
	public KeyBurstEffectRandom(
		 string item_group_id_source
		, string item_group_id_target
		, float proportion_of_items_to_convert
		, float seconds_between_item_spawns = 0f // all in the same frame unless given
		, System.Comparison<ItemCollectable> comparison = null
	)
	: base(
		  item_group_id_source
		, item_group_id_target
		, proportion_of_items_to_convert
		, seconds_between_item_spawns
		, comparison
	)
	{
		// Nothing.
	}

	protected override void convert_item(ItemCollectable item)
	{
		GameObject key_prefab = MonoBehaviourSingleton<KeySpawnManager>.Instance.get_key_prefab(m_item_group_id_target);

		// A null prefab or a failed spawn leaves the original item in place rather than destroying
		// it.
		KeyConverter.convert_key_to_target_key_type(item, key_prefab);
	}
}
