using UnityEngine;

/// <summary>
/// Class for setting up/listening for and reacting to Collect Scratch-Off Coin events in Daily Quests
/// </summary>
public class QuestCollectScratchOffCoins : QuestBase
{
	public QuestCollectScratchOffCoins(QuestData data, QuestDifficulty difficulty, int index, int current_value) : base(data, difficulty, index, current_value) { }

	/// <exclude/>
	protected override void connect()
	{
		// Subscribes to all coin collections. The listener filters by group.
		CoinManager.on_coin_collected_event += on_coin_collected_listener;
	}

	/// <exclude/>
	protected override void disconnect()
	{
		CoinManager.on_coin_collected_event -= on_coin_collected_listener;
	}

	/// <exclude/>
	void on_coin_collected_listener(Coin coin, int delta, bool b)
	{
		// Only coins whose GroupId is exactly "ScratchOff" count. The comparison is
		// case-sensitive.
		if (coin.GroupId != "ScratchOff")
		{
			return;
		}

		CurrentValue++;
	}
}
