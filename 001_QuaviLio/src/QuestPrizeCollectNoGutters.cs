using UnityEngine;

/// <summary>
/// Class for setting up/listening for and reacting to Prize Collect (With No Gutters) events in Daily Quests
/// </summary>
public class QuestPrizeCollectNoGutters : QuestBase
{
	public QuestPrizeCollectNoGutters(QuestData data, QuestDifficulty difficulty, int index, int current_value) : base(data, difficulty, index, current_value) { }

	/// <exclude/>
	protected override void connect()
	{
		CollectionsManager.on_prize_collected_event += on_prize_collected_listener;
		// A guttered prize resets progress, so the target must be reached without losing a prize.
		CollectionsManager.on_prize_guttered_event += on_prize_guttered_listener;
	}

	/// <exclude/>
	protected override void disconnect()
	{
		CollectionsManager.on_prize_collected_event -= on_prize_collected_listener;
		CollectionsManager.on_prize_guttered_event -= on_prize_guttered_listener;
	}

	/// <exclude/>
	void on_prize_collected_listener(ItemCollectable item, int t, bool b)
	{
		CurrentValue++;
	}

	/// <exclude/>
	void on_prize_guttered_listener(ItemCollectable item)
	{
		// Goes through the setter, so the manager is told about the reset. The reset has no effect
		// once the quest is complete, because completion unsubscribes.
		CurrentValue = 0;
	}
}
