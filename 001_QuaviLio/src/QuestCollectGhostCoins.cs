using UnityEngine;

/// <summary>
/// Class for setting up/listening for and reacting to Collect Ghost Coins events in Daily Quests
/// </summary>
public class QuestCollectGhostCoins : QuestBase
{
	public QuestCollectGhostCoins(QuestData data, QuestDifficulty difficulty, int index, int current_value) : base(data, difficulty, index, current_value) { }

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
		// Only coins whose GroupId is exactly "Ghost" count. The comparison is case-sensitive.
		if (coin.GroupId != "Ghost")
		{
			return;
		}

		CurrentValue++;
	}
}
