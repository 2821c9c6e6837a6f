using UnityEngine;

/// <summary>
/// Class for setting up/listening for and reacting to Shake events in Daily Quests
/// </summary>
public class QuestShake : QuestBase
{
	public QuestShake(QuestData data, QuestDifficulty difficulty, int index, int current_value) : base(data, difficulty, index, current_value) { }

	/// <exclude/>
	protected override void connect()
	{
		// All shake levels are delivered here. The listener filters them.
		ShakeSystem.on_shake_applied_event += on_shake_applied_listener;
	}

	/// <exclude/>
	protected override void disconnect()
	{
		ShakeSystem.on_shake_applied_event -= on_shake_applied_listener;
	}

	/// <exclude/>
	void on_shake_applied_listener(ShakeSystem.ShakeLevel level)
	{
		// Only large shakes count toward the quest.
		if (level == ShakeSystem.ShakeLevel.Large)
		{
			CurrentValue++;
		}
	}
}
