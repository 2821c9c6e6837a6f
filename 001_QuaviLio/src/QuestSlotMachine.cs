using UnityEngine;

/// <summary>
/// Class for setting up/listening for and reacting to Slot Machine Spin events in Daily Quests
/// </summary>
public class QuestSlotMachine : QuestBase
{
	public QuestSlotMachine(QuestData data, QuestDifficulty difficulty, int index, int current_value) : base(data, difficulty, index, current_value) { }

	/// <exclude/>
	protected override void connect()
	{
		// Counts each finished slot machine spin.
		JackpotSlotMachineUI.on_spin_finished_event += on_spin_finished_listener;
	}

	/// <exclude/>
	protected override void disconnect()
	{
		JackpotSlotMachineUI.on_spin_finished_event -= on_spin_finished_listener;
	}

	/// <exclude/>
	void on_spin_finished_listener()
	{
		// Counts one per finished spin.
		CurrentValue++;
	}
}
