using UnityEngine;

public static class KeyConverter
{
	/// <summary>
	/// Returns the item now on the board: null for a null key, the original key if the prefab is
	/// null or spawning fails, otherwise the new key.
	/// </summary>
	public static ItemCollectable convert_key_to_target_key_type(ItemCollectable key_to_convert, GameObject target_key_prefab)
	{
		if (key_to_convert == null)
		{
			return null;
		}
		else if (target_key_prefab == null) // Cannot convert to null.
		{
			return key_to_convert;
		}

		Transform key_to_convert_transform = key_to_convert.transform;
		ItemCollectable new_item = MonoBehaviourSingleton<KeySpawnManager>.Instance.create_at_location(target_key_prefab, key_to_convert_transform.position, key_to_convert_transform.rotation);
		if (new_item == null) // Failed to create new key.
		{
			return key_to_convert; // Return here so we can still gracefully handle converting it to a non-key bonus in ItemBurstEffect.cs without destorying it.
		}

		// The old key is destroyed only after the new one exists, so a failed spawn never leaves
		// the board with neither key.
		MonoBehaviourSingleton<ItemStorage>.Instance.destroy_item(key_to_convert.gameObject, false);
		// The replacement is registered with storage so board counts still include it after the
		// swap.
		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(new_item);

		return new_item;
	}
}
