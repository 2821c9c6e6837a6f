using UnityEngine;

/// <summary>
/// Class for setting up/listening for and reacting to Fortune Wheel in Daily Quests
/// </summary>
public class QuestFortuneWheel : QuestBase
{
	public QuestFortuneWheel(QuestData data, QuestDifficulty difficulty, int index, int current_value) : base(data, difficulty, index, current_value) { }

	/// <exclude/>
	protected override void connect()
	{
		// Counts each reward the wheel gives.
		SpinWheelReward.on_give_reward_event += on_give_reward_listener;
	}

	/// <exclude/>
	protected override void disconnect()
	{
		SpinWheelReward.on_give_reward_event -= on_give_reward_listener;
	}

	/// <exclude/>
	void on_give_reward_listener(SpinWheelReward reward)
	{
		// One per wheel reward, regardless of its kind.
		CurrentValue++;
	}
}
