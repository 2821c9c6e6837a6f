/*
 * Holds one chosen reward item with its spawn count, display priority, rarity and display name,
 * and saves or restores it by slot index under keys built from a prefix. save_reward_data and
 * load_from_save_data use the same keys. For example, prefix "C" and index 2 store the count under
 * "C::RewardAmount_2".
 */
using UnityEngine;

public class SaveableRewardInfo
{
	public float DisplayOrderPriority { get; private set; }
	public ItemCollectable Reward { get; private set; }
	public Rarity Rarity { get; private set; }
	public int NumToSpawn { get; private set; }
	public string DisplayName { get; private set; }

	private string m_save_key_prefix;

	private const string REWARD_SAVE_KEY = "::Reward";
	private const string REWARD_AMOUNT_SAVE_KEY = "::RewardAmount_";
	private const string DISPLAY_PRIORITY_SAVE_KEY = "::DisplayPriority_";

	public SaveableRewardInfo(ItemCollectable item, int num_to_spawn, float display_order_priority, string save_key_prefix)
	{
		m_save_key_prefix = save_key_prefix;
		Reward = item;
		NumToSpawn = num_to_spawn;
		DisplayOrderPriority = display_order_priority;
		// Puzzle items always show the fixed name "Puzzle Piece" instead of their own display
		// name.
		DisplayName = Reward is ItemTypePuzzle ? "Puzzle Piece" : Reward.DisplayName;
		Rarity = item.Rarity;
	}

	public void save_reward_data(int index)
	{
		Reward.save_from_index(m_save_key_prefix + REWARD_SAVE_KEY, index, false);
		SaveSystemHelper.set_int(m_save_key_prefix + REWARD_AMOUNT_SAVE_KEY + index, NumToSpawn);
		SaveSystemHelper.set_float(m_save_key_prefix + DISPLAY_PRIORITY_SAVE_KEY + index, DisplayOrderPriority);
	}

	public static SaveableRewardInfo load_from_save_data(int index, string save_key_prefix)
	{
		ItemCollectableID item_id = ItemCollectable.get_item_collectable_id_from_save_key(save_key_prefix + REWARD_SAVE_KEY, index);
		// Returns null if no item id is stored for this index or the collector fails to create the
		// item, so callers must handle empty slots.
		if (item_id == null)
		{
			return null;
		}

		ItemCollectable item = Singleton<ItemCollector>.Instance.create_item(item_id, true);
		if (item == null)
		{
			return null;
		}
		
		int num_to_show = SaveSystemHelper.get_int(save_key_prefix + REWARD_AMOUNT_SAVE_KEY + index, 1);
		float display_order_priority = SaveSystemHelper.get_float(save_key_prefix + DISPLAY_PRIORITY_SAVE_KEY + index, 1f);
		return new SaveableRewardInfo(item, num_to_show, display_order_priority, save_key_prefix);
	}

}
