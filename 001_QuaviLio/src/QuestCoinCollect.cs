using UnityEngine;

/// <summary>
/// Class for setting up/listening for and reacting to Coin Collect events in Daily Quests
/// </summary>
public class QuestCoinCollect : QuestBase
{
	public QuestCoinCollect(QuestData data, QuestDifficulty difficulty, int index, int current_value) : base(data, difficulty, index, current_value) { }

	/// <exclude/>
	protected override void connect()
	{
		// Every collected coin counts one, whatever its group or delta.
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
		// Counts events, not the delta amount.
		CurrentValue++;
	}
}
