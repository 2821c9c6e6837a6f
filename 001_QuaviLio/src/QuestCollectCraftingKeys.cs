using UnityEngine;

/// <summary>
/// Class for setting up/listening for and reacting to Crafting Key Collect events in Daily Quests
/// </summary>
public class QuestCollectCraftingKeys : QuestBase
{
	public QuestCollectCraftingKeys(QuestData data, QuestDifficulty difficulty, int index, int current_value) : base(data, difficulty, index, current_value) { }

	/// <exclude/>
	protected override void connect()
	{
		// Each collected crafting key counts one.
		KeySpawnManager.on_key_collected_event += on_give_reward_listener;
	}

	/// <exclude/>
	protected override void disconnect()
	{
		KeySpawnManager.on_key_collected_event -= on_give_reward_listener;
	}

	/// <exclude/>
	void on_give_reward_listener(ItemCollectable item)
	{
		// Counts one per key event, whatever the item.
		CurrentValue++;
	}
}
