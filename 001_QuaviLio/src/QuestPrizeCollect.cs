using UnityEngine;

/// <summary>
/// Class for setting up/listening for and reacting to Prize Collect events in Daily Quests
/// </summary>
public class QuestPrizeCollect : QuestBase
{
	public QuestPrizeCollect(QuestData data, QuestDifficulty difficulty, int index, int current_value) : base(data, difficulty, index, current_value) { }

	/// <exclude/>
	protected override void connect()
	{
		// Every collected prize counts one.
		CollectionsManager.on_prize_collected_event += on_prize_collected_listener;
	}

	/// <exclude/>
	protected override void disconnect()
	{
		CollectionsManager.on_prize_collected_event -= on_prize_collected_listener;
	}

	/// <exclude/>
	void on_prize_collected_listener(ItemCollectable item, int t, bool b)
	{
		// One per prize event, whatever the item.
		CurrentValue++;
	}
}
