using UnityEngine;

/// <summary>
/// Class for setting up/listening for and reacting to Puzzle Collect events in Daily Quests
/// </summary>
public class QuestPuzzleCollect : QuestBase
{
	public QuestPuzzleCollect(QuestData data, QuestDifficulty difficulty, int index, int current_value) : base(data, difficulty, index, current_value) { }

	/// <exclude/>
	protected override void connect()
	{
		// Each collected puzzle piece counts one.
		PuzzleManager.on_puzzle_piece_collected_event += on_puzzle_piece_collected_listener;
	}

	/// <exclude/>
	protected override void disconnect()
	{
		PuzzleManager.on_puzzle_piece_collected_event -= on_puzzle_piece_collected_listener;
	}

	/// <exclude/>
	void on_puzzle_piece_collected_listener(string board_id, string piece_id, int num_collected, bool is_ride_piece, string metrics_id)
	{
		// Counts one per event, even when num_collected is more than one.
		CurrentValue++;
	}
}
