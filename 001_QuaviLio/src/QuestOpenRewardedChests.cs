using UnityEngine;

/// <summary>
/// Class for setting up/listening for and reacting to Rewarded Chest Collect events in Daily Quests
/// </summary>
public class QuestOpenRewardedChests : QuestBase
{
	public QuestOpenRewardedChests(QuestData data, QuestDifficulty difficulty, int index, int current_value) : base(data, difficulty, index, current_value) { }

	/// <exclude/>
	protected override void connect()
	{
		// Counts claim clicks on rewarded chests from any source.
		RewardedChestManager.on_claim_rewards_clicked_event += on_give_reward_listener;
	}

	/// <exclude/>
	protected override void disconnect()
	{
		RewardedChestManager.on_claim_rewards_clicked_event -= on_give_reward_listener;
	}

	/// <exclude/>
	void on_give_reward_listener(RewardedChestSource source, string chest_type)
	{
		// The source and chest type are ignored.
		CurrentValue++;
	}
}
