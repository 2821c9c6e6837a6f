using UnityEngine;

/// <summary>
/// Class for setting up/listening for and reacting to Mystery Box Collect events in Daily Quests
/// </summary>
public class QuestMysteryBox : QuestBase
{
	public QuestMysteryBox(QuestData data, QuestDifficulty difficulty, int index, int current_value) : base(data, difficulty, index, current_value) { }

	/// <exclude/>
	protected override void connect()
	{
		// Each collected mystery box counts one.
		MysteryBoxManager.on_mystery_box_collected_event += on_mystery_box_collected_listener;
	}

	/// <exclude/>
	protected override void disconnect()
	{
		MysteryBoxManager.on_mystery_box_collected_event -= on_mystery_box_collected_listener;
	}

	/// <exclude/>
	void on_mystery_box_collected_listener(RewardBase reward)
	{
		// One per box, regardless of its reward.
		CurrentValue++;
	}
}
