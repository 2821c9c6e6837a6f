using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MiniGameGamblers : MiniGame 
{
	// Member Properties
	string m_winning_reward = string.Empty;
	GamblersBox m_reward_box;

	public override bool HasPendingReward
	{
		get
		{
			// A saved winner that has not yet been awarded means a cycle was interrupted and must
			// be resumed.
			return (!string.IsNullOrEmpty(m_winning_reward)); // The reward has not been given out but the game is in limbo.
		}
	}

	// Methods
	public override void init()
	{
		base.init();
		load_data();
	}

	public override void shutdown()
	{
		unload_game();
	}

	public override void enable_game()
	{
		if ( ConsumableCount <= 0 )
		{
			return;
		}
		if ( !IsGameShowing )
		{
			IsGameShowing = true;
			display_game();
		}
	}

	public override void resume_game()
	{
		// Reopens the box only to finish a pending reward; this path never consumes a consumable.
		if ( (string.IsNullOrEmpty(m_winning_reward)) || (IsGameShowing) ) // If our winning reward is cleared or the UI is already showing, do nothing.
		{
			return;
		}
		IsGameShowing = true;
		display_game();
	}

	protected override void display_game()
	{
		ResourceLoader miniGameBox = ResourceLoader.find_loader(m_hud_loader_name); // this is the gamblers box loader object.
		if (miniGameBox != null)
		{
			GameObject gameObj = miniGameBox.load();
			if (gameObj == null)
			{
				return;
			}
			m_reward_box = gameObj.GetComponentInChildren<GamblersBox>();

			m_reward_box.on_box_visible_event += on_box_visible_listener;
			m_reward_box.on_coin_flyoff_complete_event += on_coin_flyoff_complete_listener;

			m_reward_box.show_box();
		}
	}

	protected override void initiate_game()
	{
		// An existing pending reward is reused, so resuming replays the same result without
		// spending another consumable.
		if ( string.IsNullOrEmpty( m_winning_reward ) ) // Only a reward if we don't have one set still.
		{
			if ( ConsumableCount <= 0 )
			{
				return;
			}

			if ( m_forced_reward_result_queue.Count > 0 )
			{
				m_winning_reward = m_forced_reward_result_queue.Dequeue();
			}
			// Also catches a forced queue entry that is empty, falling back to a rolled reward.
			if ( string.IsNullOrEmpty( m_winning_reward ) ) // This isn't an else condition because if the forced queue is empty or has a null/empty queue value, it should fall to this condition.
			{
				m_winning_reward = determine_reward(); // determine_reward should generate one up for us.
			}
			// The result is saved before the count is decremented and before the reel spins, so
			// quitting mid-spin keeps the prize pending.
			save_data();
			--ConsumableCount;
		}
		start_reward_cycle();
	}

	protected override void end_game()
	{
		hide_game();
	}

	public override void hide_game()
	{
		hide_game_internal();
	}

	protected override void hide_game_internal()
	{
		// The reward is granted and cleared before saving so that it cannot be awarded twice after
		// a reload.
		if ( !string.IsNullOrEmpty( m_winning_reward ) )
		{
			activate_reward(m_winning_reward);
			m_winning_reward = string.Empty;
		}
		save_data();
		unload_game();
		IsGameShowing = false;
	}

	protected override void update_available_rewards()
    {
        base.update_available_rewards();

        // Only rewards with an XP level prerequisite are deduplicated; rewards without one are
        // never removed.
        var conditionalRewards = this.AvailableRewards.Where(item => item.gameObject.GetComponent<FeaturePrerequisiteXpLevel>() != null);
        var duplicateRewardFilters = new Dictionary<string, MiniGameReward>();
        foreach (var reward in conditionalRewards)
        {
            MiniGameReward existingReward = null;
            if (duplicateRewardFilters.TryGetValue(reward.Reward.Identifier, out existingReward))
            {
                var newPrerequisite = reward.GetComponent<FeaturePrerequisiteXpLevel>();
                var existingPreRequisite = existingReward.GetComponent<FeaturePrerequisiteXpLevel>();

                if (newPrerequisite == null || existingPreRequisite == null)
                {
                    continue;
                }

                // With ties, the later entry wins; otherwise the entry with the highest minimum
                // level survives for each identifier.
                if (newPrerequisite.XpMinLevel >= existingPreRequisite.XpMinLevel)
                {
                    duplicateRewardFilters[reward.Reward.Identifier] = reward;
                }
            }
            else
            {
                duplicateRewardFilters.Add(reward.Reward.Identifier, reward);
            }
        }

        // Iterates backwards so RemoveAt does not shift entries that are still to be checked.
        for (var i = this.AvailableRewards.Count - 1 ; i >= 0 ; i--)
        {
            var reward = this.AvailableRewards[i];
            if (duplicateRewardFilters.ContainsKey(reward.Reward.Identifier) && reward != duplicateRewardFilters[reward.Reward.Identifier])
            {
                this.AvailableRewards.RemoveAt(i);
            }
        }
    }

	//------------------------------------------------------------------------//
	// Helpers
	//------------------------------------------------------------------------//
	void unload_game()
	{
		if (m_reward_box != null)
		{
			m_reward_box.hide_box();
			m_reward_box.on_box_visible_event -= on_box_visible_listener;
			m_reward_box.on_coin_flyoff_complete_event -= on_coin_flyoff_complete_listener;
		}

		ResourceLoader miniGameBox = ResourceLoader.find_loader(m_hud_loader_name); // this is the gamblers box loader object.
		if (miniGameBox != null && miniGameBox.CachedResource != null)
		{
			miniGameBox.unload();
		}
	}

	//------------------------------------------------------------------------//
	// EVENT LISTENERS
	//------------------------------------------------------------------------//
	void on_box_visible_listener()
	{
		initiate_game(); // We have to wait for the UI to animate in before we can animate through the rewards.
	}

	void on_coin_flyoff_complete_listener()
	{
		end_game();
	}

	void start_reward_cycle() 
	{
		m_reward_box.start_cycling_reel(AvailableRewards, m_winning_reward);
	}

	#region Implement Save Data Abstracts
	string build_forced_reward_queue_item_save_key(int index)
	{
		// The index is zero padded to two digits, so index 3 gives the key suffix "03".
		return GameSaveKeys.get_save_key(GameSaveKeys.Ids.MiniGameChanceChipForcedRewardQueueItem) + index.ToString("D2");
	}

	protected override void load_data()
	{
		m_winning_reward = SaveSystemHelper.get_string(GameSaveKeys.get_save_key(GameSaveKeys.Ids.MiniGameChanceChipPendingReward), string.Empty);

		int forced_reward_queue_count = SaveSystemHelper.get_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.MiniGameChanceChipForcedRewardQueueCount));
		for (int i = 0; i < forced_reward_queue_count; ++i)
		{
			// Create the save key concatenating its index in the queue
			string save_key = build_forced_reward_queue_item_save_key(i);
			// This method will return string.Empty just in case
			string queued_reward = SaveSystemHelper.get_string(save_key);

			// Missing or empty entries are skipped, so the loaded queue can be shorter than the
			// saved count.
			if (string.IsNullOrEmpty(queued_reward)) continue;
			
			m_forced_reward_result_queue.Enqueue(queued_reward);
		}
	}

	protected override void save_data()
	{
		int forced_reward_queue_count = 0;
		// Rewrites every entry from index 0 and stores the new count; keys beyond that count are
		// left behind but ignored on load.
		foreach (string queued_reward in m_forced_reward_result_queue)
		{
			// Create the save key concatenating its index in the queue
			string save_key = build_forced_reward_queue_item_save_key(forced_reward_queue_count);

			SaveSystemHelper.set_string(save_key, queued_reward);
			++forced_reward_queue_count;
		}

		SaveSystemHelper.set_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.MiniGameChanceChipForcedRewardQueueCount), forced_reward_queue_count);
		SaveSystemHelper.set_string(GameSaveKeys.get_save_key(GameSaveKeys.Ids.MiniGameChanceChipPendingReward), m_winning_reward);
	}
	#endregion
}
