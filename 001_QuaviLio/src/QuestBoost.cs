using UnityEngine;

/// <summary>
/// Class for setting up/listening for and reacting to Boost events in Daily Quests
/// </summary>
public class QuestBoost : QuestBase
{
	public QuestBoost(QuestData data, QuestDifficulty difficulty, int index, int current_value) : base(data, difficulty, index, current_value) { }

	/// <exclude/>
	protected override void connect()
	{
		// A bonus purchase counts one toward the quest.
		BonusItemsManager.on_bonus_purchased_event += on_bonus_purchased_listener;

		// boosts are treated differently when using certain Video Reward Systems
		IncentiveRewardAnyPuzzlePrize.on_video_complete_event += on_bonus_video_complete;
		IncentiveRewardSeasonalPrize.on_video_complete_event += on_bonus_video_complete;
	}

	/// <exclude/>
	protected override void disconnect()
	{
		// Must remove all three subscriptions that connect added.
		BonusItemsManager.on_bonus_purchased_event -= on_bonus_purchased_listener;

		IncentiveRewardAnyPuzzlePrize.on_video_complete_event -= on_bonus_video_complete;
		IncentiveRewardSeasonalPrize.on_video_complete_event -= on_bonus_video_complete;
	}

	/// <exclude/>
	void on_bonus_purchased_listener(PremiumItem item)
	{
		CurrentValue++;
	}

	/// <exclude/>
	void on_bonus_video_complete()
	{
		CurrentValue++;
	}
}
