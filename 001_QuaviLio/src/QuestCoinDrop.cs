/// <summary>
/// Class for setting up/listening for and reacting to Coin Drop events in Daily Quests
/// </summary>
public class QuestCoinDrop : QuestBase
{
	public QuestCoinDrop(QuestData data, QuestDifficulty difficulty, int index, int current_value) : base(data, difficulty, index, current_value) { }

	/// <exclude/>
	protected override void connect()
	{
		// Counts each dropped coin.
		CoinDropSystem.coin_drop_event += coin_drop_listener;
	}

	/// <exclude/>
	protected override void disconnect()
	{
		CoinDropSystem.coin_drop_event -= coin_drop_listener;
	}

	/// <exclude/>
	void coin_drop_listener(Coin coin)
	{
		// One per drop, regardless of coin.
		CurrentValue++;
	}
}
