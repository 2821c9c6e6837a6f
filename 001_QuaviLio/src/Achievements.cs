/*
 * Keeps persistent counters and one-time flags built from game events and reports them to
 * AchievementsManager as achievement progress. initialize has to run first: it initializes the
 * manager, loads saved values, registers every achievement with its target and starting progress,
 * and only then subscribes to the game events. Each listener then changes a static property and
 * calls update_progress or complete_achievement. update_achievements sends every value again,
 * after a Google Play login or from the debug path. Tiered achievements live in ordered arrays,
 * and only the completed tiers and the next open tier get progress. save_data writes the counters
 * and flags back under the same keys that load_data reads.
 */
using System;
using UnityEngine;
using MinigameMajicied;

// <summary>
// Class that processes game events to update our custom achievement progress etc.
// </summary>
public class Achievements : MonoBehaviourSingleton<Achievements>
{
	// ************************************************************************** //
	// ** INTERNAL DATA
	// ************************************************************************** //

	public readonly static AchievementData ACHIEVEMENT_COINS_COLLECTED_500 = new AchievementData("coins_collected_500", 500, true);
	/// <summary>
	/// The coin tiers, including the 500 tier above, are percentage based. They are registered with
	/// a target of 100, and progress is sent as a percent of Value. For example, 250 coins against
	/// the 1000 tier gives 250 / 1000 * 100 = 25.
	/// </summary>
	public readonly static AchievementData ACHIEVEMENT_COINS_COLLECTED_1000 = new AchievementData("coins_collected_1000", 1000, true);
	public readonly static AchievementData ACHIEVEMENT_COINS_COLLECTED_5000 = new AchievementData("coins_collected_5000", 5000, true);
	public readonly static AchievementData ACHIEVEMENT_COINS_COLLECTED_10000 = new AchievementData("coins_collected_10000", 10000, true);
	public readonly static AchievementData ACHIEVEMENT_COINS_COLLECTED_25000 = new AchievementData("coins_collected_25000", 25000, true);
	public readonly static AchievementData ACHIEVEMENT_COINS_COLLECTED_50000 = new AchievementData("coins_collected_50000", 50000, true);
	public readonly static AchievementData ACHIEVEMENT_COINS_COLLECTED_100000 = new AchievementData("coins_collected_100000", 100000, true);
	public readonly static AchievementData ACHIEVEMENT_COINS_COLLECTED_250000 = new AchievementData("coins_collected_250000", 250000, true);
	public readonly static AchievementData ACHIEVEMENT_COINS_COLLECTED_500000 = new AchievementData("coins_collected_500000", 500000, true);
	public readonly static AchievementData ACHIEVEMENT_COINS_COLLECTED_1000000 = new AchievementData("coins_collected_1000000", 1000000, true);

	/// <summary>
	/// The level tiers are not percentage based, so the target is Value itself and progress is the
	/// raw level number.
	/// </summary>
	public readonly static AchievementData ACHIEVEMENT_LEVEL_REACHED_10 = new AchievementData("level_10", 10);
	public readonly static AchievementData ACHIEVEMENT_LEVEL_REACHED_25 = new AchievementData("level_25", 25);	
	public readonly static AchievementData ACHIEVEMENT_LEVEL_REACHED_50 = new AchievementData("level_50", 50);
	public readonly static AchievementData ACHIEVEMENT_LEVEL_REACHED_100 = new AchievementData("level_100", 100);
	public readonly static AchievementData ACHIEVEMENT_LEVEL_REACHED_200 = new AchievementData("level_200", 200);
	public readonly static AchievementData ACHIEVEMENT_LEVEL_REACHED_300 = new AchievementData("level_300", 300);
	public readonly static AchievementData ACHIEVEMENT_LEVEL_REACHED_400 = new AchievementData("level_400", 400);
	
	/// <summary>
	/// These use the id-only constructor, so Value is 0. initialize does not read Value for them
	/// and registers each one with a target of 1 instead.
	/// </summary>
	public readonly static AchievementData ACHIEVEMENT_FIRST_PRIZE_LINE_TIER_ONE_REACHED = new AchievementData("first_prize_tier_1");
	public readonly static AchievementData ACHIEVEMENT_FIRST_PRIZE_LINE_TIER_THREE_REACHED = new AchievementData("first_prize_tier_3");

	/// <summary>
	/// Progress for these tiers is the number of collections at tier 9 or above, as counted by
	/// calc_total_tier_nine_prize_collections.
	/// </summary>
	public readonly static AchievementData ACHIEVEMENT_MAX_TIER_COLLECTIONS_1 = new AchievementData("max_tier_collections_1", 1);
	public readonly static AchievementData ACHIEVEMENT_MAX_TIER_COLLECTIONS_3 = new AchievementData("max_tier_collections_3", 3);
	public readonly static AchievementData ACHIEVEMENT_MAX_TIER_COLLECTIONS_5 = new AchievementData("max_tier_collections_5", 5);
	public readonly static AchievementData ACHIEVEMENT_MAX_TIER_COLLECTIONS_10 = new AchievementData("max_tier_collections_10", 10);
	
	public readonly static AchievementData ACHIEVEMENT_PUZZLES_COMPLETED_1 = new AchievementData("puzzles_completed_1", 1);
	public readonly static AchievementData ACHIEVEMENT_PUZZLES_COMPLETED_2 = new AchievementData("puzzles_completed_2", 2);
	public readonly static AchievementData ACHIEVEMENT_PUZZLES_COMPLETED_3 = new AchievementData("puzzles_completed_3", 3);

	/// <summary>
	/// Single-target achievements, registered in initialize with Value as the target. Their
	/// progress is MaxCoinAttackCoins and HighestPrizeStreak respectively.
	/// </summary>
	public readonly static AchievementData ACHIEVEMENT_20_COIN_ATTACK = new AchievementData("coin_attack_20", 20);
	public readonly static AchievementData ACHIEVEMENT_PRIZE_STREAK_10 = new AchievementData("prize_streak_10", 10);
	
	/// <summary>
	/// One-time achievements, completed the first time their matching flag turns true.
	/// </summary>
	public readonly static AchievementData ACHIEVEMENT_FIRST_PUZZLE_PIECE_COLLECTED = new AchievementData("first_puzzle_piece");
	public readonly static AchievementData ACHIEVEMENT_FIRST_PRIZE_SOLD = new AchievementData("first_prize_sold");
	public readonly static AchievementData ACHIEVEMENT_FIRST_SHAKE_USED = new AchievementData("first_shake_used");
	public readonly static AchievementData ACHIEVEMENT_FIRST_BOOST_USED = new AchievementData("first_boost_used");
	public readonly static AchievementData ACHIEVEMENT_FIRST_PRIZE_BOX_SPAWNED = new AchievementData("first_prize_box");
	public readonly static AchievementData ACHIEVEMENT_FIRST_DAILY_REWARD_COLLECTED = new AchievementData("first_daily_reward_collected");
	public readonly static AchievementData ACHIEVEMENT_FIRST_DOUBLE_MYSTERY_BOX_REWARDED = new AchievementData("first_doubled_mystery");
	
	/// <summary>
	/// Keys shared by save_data and load_data. Renaming one makes the next load fall back to its
	/// default and lose the value saved under the old key.
	/// </summary>
	private const string TOTAL_COINS_COLLECTED_SAVE_KEY = "Achievements::TotalCoinsCollected";
	private const string MAX_LEVEL_REACHED_SAVE_KEY = "Achievements::MaxLevelReached";
	private const string TOTAL_PUZZLES_COMPLETED_SAVE_KEY = "Achievements::TotalPuzzlesCompleted";
	private const string MAX_COIN_ATTACK_COINS_SAVE_KEY = "Achievements::MaxCoinAttackCoins";
	private const string CURRENT_PRIZE_STREAK_SAVE_KEY = "Achievements::CurrentPrizeStreak";
	private const string HIGHEST_PRIZE_STREAK_SAVE_KEY = "Achievements::HighestPrizeStreak";
	
	/// <summary>
	/// Keys for the one-time flags, stored through save_bool and read through load_bool.
	/// </summary>
	private const string FIRST_PUZZLE_PIECE_COLLECTED_SAVE_KEY = "Achievements::FirstPuzzlePieceCollected";
	private const string FIRST_PRIZE_LINE_TIER_ONE_REACHED_SAVE_KEY = "Achievements::FirstPrizeLineTierOneReached";
	private const string FIRST_PRIZE_LINE_TIER_THREE_REACHED_SAVE_KEY = "Achievements::FirstPrizeLineTierThreeReached";
	private const string FIRST_PRIZE_SOLD_SAVE_KEY = "Achievements::FirstPrizeSold";
	private const string FIRST_SHAKE_USED_SAVE_KEY = "Achievements::FirstShakeUsed";
	private const string FIRST_BOOST_USED_SAVE_KEY = "Achievements::FirstBoostUsed";
	private const string FIRST_PRIZE_BOX_SPAWNED_SAVE_KEY = "Achievements::FirstPrizeBoxSpawned";
	private const string FIRST_DAILY_REWARD_COLLECTED_SAVE_KEY = "Achievements::FirstDailyRewardCollected";
	private const string FIRST_DOUBLE_MYSTERY_BOX_SAVE_KEY = "Achievements::FirstDoubledMysteryBox";

	/// <summary>
	/// A collection counts toward the max-tier achievements when its Tier is at least this value.
	/// </summary>
	private const int MAX_PRIZE_TIER_ACHIEVEMENT_LEVEL = 9;
	/// <summary>
	/// Coin progress is only pushed when the running total is a multiple of 20. Totals of 20, 40
	/// and 60 report, while 21 to 39 do not.
	/// </summary>
	private const int COIN_COLLECT_REPORT_MODULUS = 20;

	/// <summary>
	/// Each tier array must stay in ascending Value order. Both incremental methods walk from index
	/// 0 and treat the first entry whose Value exceeds progress as the active tier.
	/// </summary>
	private static readonly AchievementData[] COINS_COLLECTED_ACHIEVEMENTS = new AchievementData[]
	{
		ACHIEVEMENT_COINS_COLLECTED_500,
		ACHIEVEMENT_COINS_COLLECTED_1000,
		ACHIEVEMENT_COINS_COLLECTED_5000,
		ACHIEVEMENT_COINS_COLLECTED_10000,
		ACHIEVEMENT_COINS_COLLECTED_25000,
		ACHIEVEMENT_COINS_COLLECTED_50000,
		ACHIEVEMENT_COINS_COLLECTED_100000,
		ACHIEVEMENT_COINS_COLLECTED_250000,
		ACHIEVEMENT_COINS_COLLECTED_500000,
		ACHIEVEMENT_COINS_COLLECTED_1000000
	};
	
	private static readonly AchievementData[] LEVEL_REACHED_ACHIEVEMENTS = new AchievementData[]
	{
		ACHIEVEMENT_LEVEL_REACHED_10,
		ACHIEVEMENT_LEVEL_REACHED_25,
		ACHIEVEMENT_LEVEL_REACHED_50,
		ACHIEVEMENT_LEVEL_REACHED_100,
		ACHIEVEMENT_LEVEL_REACHED_200,
		ACHIEVEMENT_LEVEL_REACHED_300,
		ACHIEVEMENT_LEVEL_REACHED_400
	};

	private static readonly AchievementData[] MAX_TIER_COLLECTIONS_ACHIEVEMENTS = new AchievementData[]
	{
		ACHIEVEMENT_MAX_TIER_COLLECTIONS_1,
		ACHIEVEMENT_MAX_TIER_COLLECTIONS_3,
		ACHIEVEMENT_MAX_TIER_COLLECTIONS_5,
		ACHIEVEMENT_MAX_TIER_COLLECTIONS_10
	};

	private static readonly AchievementData[] PUZZLES_COMPLETED_ACHIEVEMENTS = new AchievementData[]
	{
		ACHIEVEMENT_PUZZLES_COMPLETED_1,
		ACHIEVEMENT_PUZZLES_COMPLETED_2,
		ACHIEVEMENT_PUZZLES_COMPLETED_3
	};

	// ************************************************************************** //
	// ** PROPERTIES
	// ************************************************************************** //

	public static int TotalCoinsCollected { get; private set; }

	/// <summary>
	/// The counters are static: load_data loads them and the listeners change them. The current
	/// level is not kept here and is always read from Progression.
	/// </summary>
	public static int TotalPuzzlesCompleted { get; private set; }

	public static int MaxCoinAttackCoins { get; private set; }

	/// <summary>
	/// Counts prizes collected since the last guttered prize. on_prize_guttered_listener sets it
	/// back to 0.
	/// </summary>
	public static int CurrentPrizeStreak { get; private set; }

	/// <summary>
	/// Best streak so far. The listeners in this class only ever raise it.
	/// </summary>
	public static int HighestPrizeStreak { get; private set; }
	
	/// <summary>
	/// The listeners only move these flags from false to true. load_data is the only place that can
	/// set them to false.
	/// </summary>
	public static bool FirstPuzzlePieceCollected { get; private set; }

	public static bool FirstPrizeLineTierOneReached { get; private set; }

	public static bool FirstPrizeLineTierThreeReached { get; private set; }

	public static bool FirstPrizeSold { get; private set; }
	
	public static bool FirstShakeUsed { get; private set; }
	
	public static bool FirstBoostUsed { get; private set; }
	
	public static bool FirstPrizeBoxSpawned { get; private set; }
	
	public static bool FirstDailyRewardCollected { get; private set; }

	public static bool FirstDoubledMysteryBox { get; private set; }


	// ************************************************************************** //
	// ** INITIALIZATION
	// ************************************************************************** //

	public virtual void initialize()
	{
		// The manager is initialized before any add_achievement call below uses it.
		AchievementsManager.Instance.initialize();
	
		// Loading comes before registration so that each achievement starts from the saved
		// progress rather than zero.
		load_data();
	
		// Add incremental achievements, starting from the current value
		add_incremental_achievements(COINS_COLLECTED_ACHIEVEMENTS, TotalCoinsCollected);
		// The level comes from Progression.Instance, so Progression has to be ready before
		// initialize runs.
		add_incremental_achievements(LEVEL_REACHED_ACHIEVEMENTS, Progression.Instance.CurrentLevel);
		// The tier count is computed live from CollectionsManager, not saved.
		add_incremental_achievements(MAX_TIER_COLLECTIONS_ACHIEVEMENTS, calc_total_tier_nine_prize_collections());
		add_incremental_achievements(PUZZLES_COMPLETED_ACHIEVEMENTS, TotalPuzzlesCompleted);

		// Setup regular achievements that dont relate to level since they complete once permanently
		AchievementsManager.Instance.add_achievement(ACHIEVEMENT_20_COIN_ATTACK.Id, ACHIEVEMENT_20_COIN_ATTACK.Value, MaxCoinAttackCoins);
		// The streak achievement is fed the highest streak, not the current one, so breaking a
		// streak never lowers its progress.
		AchievementsManager.Instance.add_achievement(ACHIEVEMENT_PRIZE_STREAK_10.Id, ACHIEVEMENT_PRIZE_STREAK_10.Value, HighestPrizeStreak);
			
		// Flag achievements get a target of 1 and a progress of 1 if the flag was already saved as
		// true, otherwise 0.
		AchievementsManager.Instance.add_achievement(ACHIEVEMENT_FIRST_PUZZLE_PIECE_COLLECTED.Id, 1f, FirstPuzzlePieceCollected ? 1f : 0f);
		AchievementsManager.Instance.add_achievement(ACHIEVEMENT_FIRST_PRIZE_LINE_TIER_ONE_REACHED.Id, 1f, FirstPrizeLineTierOneReached ? 1f : 0f);
		AchievementsManager.Instance.add_achievement(ACHIEVEMENT_FIRST_PRIZE_LINE_TIER_THREE_REACHED.Id, 1f, FirstPrizeLineTierThreeReached ? 1f : 0f);
		AchievementsManager.Instance.add_achievement(ACHIEVEMENT_FIRST_PRIZE_SOLD.Id, 1f, FirstPrizeSold ? 1f : 0f);
		AchievementsManager.Instance.add_achievement(ACHIEVEMENT_FIRST_SHAKE_USED.Id, 1f, FirstShakeUsed ? 1f : 0f);
		AchievementsManager.Instance.add_achievement(ACHIEVEMENT_FIRST_BOOST_USED.Id, 1f, FirstBoostUsed ? 1f : 0f);
		AchievementsManager.Instance.add_achievement(ACHIEVEMENT_FIRST_PRIZE_BOX_SPAWNED.Id, 1f, FirstPrizeBoxSpawned ? 1f : 0f);
		AchievementsManager.Instance.add_achievement(ACHIEVEMENT_FIRST_DAILY_REWARD_COLLECTED.Id, 1f, FirstDailyRewardCollected ? 1f : 0f);
		AchievementsManager.Instance.add_achievement(ACHIEVEMENT_FIRST_DOUBLE_MYSTERY_BOX_REWARDED.Id, 1f, FirstDoubledMysteryBox ? 1f : 0f);
		
		// Register game events
		CoinManager.on_coin_collected_event += on_coin_collected_listener;
		// Subscribing happens after every achievement is registered, so a handler never reports on
		// an id the manager has not been given.
		PuzzleManager.on_puzzle_board_completed_event += on_puzzle_board_completed_listener;
		Progression.on_level_change_event += on_level_change_listener;
		CoinBonusSystem.on_multicoin_bonus_event += on_multicoin_bonus_listener;
		CollectionsManager.on_prize_collected_event += on_prize_collected_listener;
		CollectionsManager.on_prize_guttered_event += on_prize_guttered_listener;
		PuzzleManager.on_puzzle_piece_collected_event += on_puzzle_piece_collected_listener;
		Collection.on_prize_bonus_level_changed_event += on_prize_bonus_level_changed_listener;
		Collection.on_prize_sold_event += on_prize_sold_listener;
		ShakeSystem.on_shake_points_changed_event += on_shake_points_changed_listener;
		BonusItemButton.s_on_purchase_made_event += on_purchase_made_listener;
		CoinEffectPrizeBox.on_prize_box_activated_event += on_prize_box_activated_listener;
		MysteryBoxManager.on_mystery_box_reward_claimed_event += on_mystery_box_reward_claimed_listener;

		// Register for on login complete so we can perform achievement updates even if player doesn't play first after login
		if (!Platforms.IsiOS && !Platforms.IsAmazon)
		{
			// On iOS and Amazon no login listener is added, so a login there does not trigger
			// update_achievements.
			GCGooglePlayGamesManager.on_login_complete_event += on_login_complete_listener;
		}
	}


	// ************************************************************************** //
	// ** SAVING & LOADING
	// ************************************************************************** //

	public virtual void save_data()
	{
		// Integer counters are written with set_int. The current level is not saved here.
		SaveSystemHelper.set_int(TOTAL_COINS_COLLECTED_SAVE_KEY, TotalCoinsCollected);
		SaveSystemHelper.set_int(TOTAL_PUZZLES_COMPLETED_SAVE_KEY, TotalPuzzlesCompleted);
		SaveSystemHelper.set_int(MAX_COIN_ATTACK_COINS_SAVE_KEY, MaxCoinAttackCoins);
		SaveSystemHelper.set_int(CURRENT_PRIZE_STREAK_SAVE_KEY, CurrentPrizeStreak);
		SaveSystemHelper.set_int(HIGHEST_PRIZE_STREAK_SAVE_KEY, HighestPrizeStreak);
		
		// Flags are written with save_bool, the counterpart of load_bool in load_data.
		SaveSystemHelper.save_bool(FIRST_PUZZLE_PIECE_COLLECTED_SAVE_KEY, FirstPuzzlePieceCollected);
		SaveSystemHelper.save_bool(FIRST_PRIZE_LINE_TIER_ONE_REACHED_SAVE_KEY, FirstPrizeLineTierOneReached);
		SaveSystemHelper.save_bool(FIRST_PRIZE_LINE_TIER_THREE_REACHED_SAVE_KEY, FirstPrizeLineTierThreeReached);
		SaveSystemHelper.save_bool(FIRST_PRIZE_SOLD_SAVE_KEY, FirstPrizeSold);
		SaveSystemHelper.save_bool(FIRST_SHAKE_USED_SAVE_KEY, FirstShakeUsed);
		SaveSystemHelper.save_bool(FIRST_BOOST_USED_SAVE_KEY, FirstBoostUsed);
		SaveSystemHelper.save_bool(FIRST_PRIZE_BOX_SPAWNED_SAVE_KEY, FirstPrizeBoxSpawned);
		SaveSystemHelper.save_bool(FIRST_DAILY_REWARD_COLLECTED_SAVE_KEY, FirstDailyRewardCollected);
		SaveSystemHelper.save_bool(FIRST_DOUBLE_MYSTERY_BOX_SAVE_KEY, FirstDoubledMysteryBox);
	}

	protected virtual void load_data()
	{
		// A missing key yields 0 for counters and false for flags, which is the fresh-player
		// state.
		TotalCoinsCollected = SaveSystemHelper.get_int(TOTAL_COINS_COLLECTED_SAVE_KEY, 0);
		TotalPuzzlesCompleted = SaveSystemHelper.get_int(TOTAL_PUZZLES_COMPLETED_SAVE_KEY, 0);
		MaxCoinAttackCoins = SaveSystemHelper.get_int(MAX_COIN_ATTACK_COINS_SAVE_KEY, 0);
		CurrentPrizeStreak = SaveSystemHelper.get_int(CURRENT_PRIZE_STREAK_SAVE_KEY, 0);
		HighestPrizeStreak = SaveSystemHelper.get_int(HIGHEST_PRIZE_STREAK_SAVE_KEY, 0);
		
		FirstPuzzlePieceCollected = SaveSystemHelper.load_bool(FIRST_PUZZLE_PIECE_COLLECTED_SAVE_KEY, false);
		FirstPrizeLineTierOneReached = SaveSystemHelper.load_bool(FIRST_PRIZE_LINE_TIER_ONE_REACHED_SAVE_KEY, false);
		FirstPrizeLineTierThreeReached = SaveSystemHelper.load_bool(FIRST_PRIZE_LINE_TIER_THREE_REACHED_SAVE_KEY, false);
		FirstPrizeSold = SaveSystemHelper.load_bool(FIRST_PRIZE_SOLD_SAVE_KEY, false);
		FirstShakeUsed = SaveSystemHelper.load_bool(FIRST_SHAKE_USED_SAVE_KEY, false);
		FirstBoostUsed = SaveSystemHelper.load_bool(FIRST_BOOST_USED_SAVE_KEY, false);
		FirstPrizeBoxSpawned = SaveSystemHelper.load_bool(FIRST_PRIZE_BOX_SPAWNED_SAVE_KEY, false);
		FirstDailyRewardCollected = SaveSystemHelper.load_bool(FIRST_DAILY_REWARD_COLLECTED_SAVE_KEY, false);
		FirstDoubledMysteryBox = SaveSystemHelper.load_bool(FIRST_DOUBLE_MYSTERY_BOX_SAVE_KEY, false);
	}


	// ************************************************************************** //
	// ** UPDATING
	// ************************************************************************** //

	protected virtual void update_achievements()
	{
		// Sends every tracked value again through update_progress or complete_achievement, leaving
		// future tiers untouched.
		update_incremental_achievements(COINS_COLLECTED_ACHIEVEMENTS, TotalCoinsCollected);
		update_incremental_achievements(LEVEL_REACHED_ACHIEVEMENTS, Progression.Instance.CurrentLevel);
		// Passing false means that, with no tier-9 collections, nothing is sent and the first
		// max-tier achievement stays unrevealed.
		update_incremental_achievements(MAX_TIER_COLLECTIONS_ACHIEVEMENTS, calc_total_tier_nine_prize_collections(), false);

		// Puzzle completion progress is held back until the first puzzle piece has been collected.
		if (FirstPuzzlePieceCollected)
		{
			update_incremental_achievements(PUZZLES_COMPLETED_ACHIEVEMENTS, TotalPuzzlesCompleted);
		}

		// Both single-target achievements receive their stored best value.
		AchievementsManager.Instance.update_progress(ACHIEVEMENT_20_COIN_ATTACK.Id, MaxCoinAttackCoins);
		AchievementsManager.Instance.update_progress(ACHIEVEMENT_PRIZE_STREAK_10.Id, HighestPrizeStreak);

		// Each flag that is already true completes its achievement again. Flags that are false
		// send nothing.
		if (FirstPuzzlePieceCollected)
		{
			AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_PUZZLE_PIECE_COLLECTED.Id);
		}

		if (FirstPrizeLineTierOneReached)
		{
			AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_PRIZE_LINE_TIER_ONE_REACHED.Id);
		}

		if (FirstPrizeLineTierThreeReached)
		{
			AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_PRIZE_LINE_TIER_THREE_REACHED.Id);
		}

		if (FirstPrizeSold)
		{
			AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_PRIZE_SOLD.Id);
		}

		if (FirstShakeUsed)
		{
			AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_SHAKE_USED.Id);
		}
		
		if (FirstBoostUsed)
		{
			AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_BOOST_USED.Id);
		}
		
		if (FirstPrizeBoxSpawned)
		{
			AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_PRIZE_BOX_SPAWNED.Id);
		}
		
		if (FirstDailyRewardCollected)
		{
			AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_DAILY_REWARD_COLLECTED.Id);
		}
		
		if (FirstDoubledMysteryBox)
		{
			AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_DOUBLE_MYSTERY_BOX_REWARDED.Id);
		}
	}	
	
	/// <summary>
	/// Adds and updates a set of achievements that evolves over level, starting with the first achievement.
	/// Achievements value are defined in ascending order.
	/// </summary>
	protected void add_incremental_achievements(AchievementData[] achievements, float progress)
	{
		// Trace with coin progress 750: 500 <= 750, so the 500 tier is added with target 100 and
		// progress 750 / 500 * 100 = 150. Next, 1000 > 750 stops the loop at i = 1.
		int i = 0;
		while (i < achievements.Length && achievements[i].Value <= progress)
		{
			// Add completed achievements and set the full value on them
			AchievementsManager.Instance.add_achievement(achievements[i].Id, 
				achievements[i].PercentageBased ? 100 : achievements[i].Value, 
				achievements[i].PercentageBased ? progress / achievements[i].Value * 100 : progress);
			i++;
		}
		
		// The first tier whose Value exceeds progress is the active one. With 750 coins the 1000
		// tier gets 75. If every tier is complete, i equals Length and this block is skipped.
		if (i < achievements.Length)
		{
			// This is an active achievement that has not yet been completed, set current progress value
			AchievementsManager.Instance.add_achievement(achievements[i].Id, 
				achievements[i].PercentageBased ? 100 : achievements[i].Value, 
				achievements[i].PercentageBased ? progress / achievements[i].Value * 100 : progress);
			i++;
		}
		
		// Setup future achievements, they should be showed as hidden for this user, but details about them need to be 
		// set up in the AchievementManager to ensure correct %-completed values across platforms. 
		for (; i < achievements.Length; i++)
		{
			// Tiers after the active one are registered with progress 0 so that the manager knows
			// their targets.
			AchievementsManager.Instance.add_achievement(achievements[i].Id, 
				achievements[i].PercentageBased ? 100 : achievements[i].Value, 0);
		}		
	}

	/// <summary>
	/// Updates a set of achievements that evolves over level. 
	/// Only the currently active achievement and all achievements that has been completed will be updated.
	/// </summary>
	protected void update_incremental_achievements(AchievementData[] achievements, float progress, bool reveal_first_achievement_no_progress = true)
	{
		// Same walk as add_incremental_achievements, but it only updates progress on ids already
		// added. Completed percentage tiers can report above 100, for example 150 for 750 coins on
		// the 500 tier.
		int i = 0;
		while (i < achievements.Length && achievements[i].Value <= progress)
		{
			// Achieved! Set progress to full
			AchievementsManager.Instance.update_progress(achievements[i].Id, 
				achievements[i].PercentageBased ? progress / achievements[i].Value * 100 : progress);
			i++;
		}

		// Returns early only when no tier is complete and progress is exactly 0 for a caller that
		// asked not to reveal the first tier.
		if (i == 0 && progress == 0 && !reveal_first_achievement_no_progress)
		{
			// Skip and wait for next update to reveal first achievement
			return;
		}

		// Only the active tier gets progress. Later tiers keep whatever they were registered with.
		if (i < achievements.Length)
		{
			// This achievement is not yet achieved, set progress
			AchievementsManager.Instance.update_progress(achievements[i].Id, 
				achievements[i].PercentageBased ? progress / achievements[i].Value * 100 : progress);
		}
	}

	// ************************************************************************** //
	// ** EVENT HANDLERS
	// ************************************************************************** //

	private void on_login_complete_listener()
	{
		// After a Play Games login, every value is resent even if the player has not played since.
		update_achievements();
	}

	private void on_level_change_listener(int current_level, int previous_level)
	{
		// Only the new level is used, and previous_level is ignored.
		update_incremental_achievements(LEVEL_REACHED_ACHIEVEMENTS, current_level);
	}

	private void on_coin_collected_listener(Coin coin, int delta, bool rescued_from_gutter)
	{
		// Adds one per coin event, whatever delta says.
		TotalCoinsCollected++;
		
		// With a modulus of 20, the 500 threshold is reported exactly when the total reaches 500.
		if (TotalCoinsCollected % COIN_COLLECT_REPORT_MODULUS == 0)
		{
			update_incremental_achievements(COINS_COLLECTED_ACHIEVEMENTS, TotalCoinsCollected);
		}
	}

	private void on_puzzle_board_completed_listener(string board_id, int reward_coins, int reward_xp, int reward_dozer_dollars, string metrics_id, int mastery_tier)
	{
		// Each completed board adds one, and the puzzle tiers are updated right away.
		TotalPuzzlesCompleted++;
		
		update_incremental_achievements(PUZZLES_COMPLETED_ACHIEVEMENTS, TotalPuzzlesCompleted);
	}

	private void on_multicoin_bonus_listener(int num_coins)
	{
		// Only a new maximum is stored and reported, so smaller bonuses change nothing.
		if (num_coins > MaxCoinAttackCoins)
		{
			MaxCoinAttackCoins = num_coins;
			AchievementsManager.Instance.update_progress(ACHIEVEMENT_20_COIN_ATTACK.Id, MaxCoinAttackCoins);
		}
	}

	private void on_prize_collected_listener(ItemCollectable prize, int xp_earned, bool rescued_from_gutter)
	{
		// The streak grows by one per collected prize, and the best streak follows it upward.
		CurrentPrizeStreak++;
		
		if (HighestPrizeStreak < CurrentPrizeStreak)
		{
			HighestPrizeStreak = CurrentPrizeStreak;
		}

		// Progress is sent on every prize, even when the best streak did not change.
		AchievementsManager.Instance.update_progress(ACHIEVEMENT_PRIZE_STREAK_10.Id, HighestPrizeStreak);
	}

	private void on_prize_guttered_listener(ItemCollectable item)
	{
		// Only the current streak resets, so HighestPrizeStreak and the achievement keep their
		// best value.
		CurrentPrizeStreak = 0;
	}
	
	private void on_puzzle_piece_collected_listener(string puzzle_board_id, string puzzle_piece_id, int num_collected, bool is_ride_piece, string metrics_id)
	{
		// The first piece completes its achievement and also releases the puzzle-completed
		// progress held back in update_achievements.
		if (!FirstPuzzlePieceCollected)
		{
			FirstPuzzlePieceCollected = true;

			AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_PUZZLE_PIECE_COLLECTED.Id);
			update_incremental_achievements(PUZZLES_COMPLETED_ACHIEVEMENTS, TotalPuzzlesCompleted);
		}
	}
	
	private void on_prize_bonus_level_changed_listener(string type, int bonus_before, int bonus_after)
	{
		// Any bonus level above 0 counts as tier one. Sending 0 to the tier-three achievement
		// reports it with no progress.
		if (bonus_after > 0 && !FirstPrizeLineTierOneReached)
		{
			FirstPrizeLineTierOneReached = true;
			AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_PRIZE_LINE_TIER_ONE_REACHED.Id);
			AchievementsManager.Instance.update_progress(ACHIEVEMENT_FIRST_PRIZE_LINE_TIER_THREE_REACHED.Id, 0);
		}
		
		// Above 2 means level 3 or higher. Jumping from 0 to 3 in one call completes both tier
		// achievements.
		if (bonus_after > 2 && !FirstPrizeLineTierThreeReached)
		{
			FirstPrizeLineTierThreeReached = true;
			AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_PRIZE_LINE_TIER_THREE_REACHED.Id);
		}

		// Once tier three has been reached, every later bonus level change recounts tier-9
		// collections and updates those tiers.
		if (FirstPrizeLineTierThreeReached)
		{
			update_incremental_achievements(MAX_TIER_COLLECTIONS_ACHIEVEMENTS, calc_total_tier_nine_prize_collections());
		}
	}

	private int calc_total_tier_nine_prize_collections()
	{
		int total = 0;
		// The count is recomputed on each call by scanning every collection.
		Collection[] collections = CollectionsManager.Instance.Collections;

		foreach (Collection collection in collections)
		{
			// For example, collections at tiers 9, 10 and 4 give a total of 2.
			if (collection.Tier >= MAX_PRIZE_TIER_ACHIEVEMENT_LEVEL)
			{
				total += 1;
			}
		}

		return total;
	}
	
	/// <summary>
	/// Any sale completes the first-sale achievement once. sell_value is not used.
	/// </summary>
	public void on_prize_sold_listener(int sell_value)
	{
		if (!FirstPrizeSold)
		{
			FirstPrizeSold = true;
			AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_PRIZE_SOLD.Id);
		}
	}

	private void on_shake_points_changed_listener(int old_shake_points, ShakeSystem.ShakePointsTransactionType transaction_type)
	{
		// Only shake-button presses and device shakes count. Other transaction types are ignored.
		if (transaction_type == ShakeSystem.ShakePointsTransactionType.ShakeButtonPress ||
			transaction_type == ShakeSystem.ShakePointsTransactionType.ShakeDevice)
		{
			if (!FirstShakeUsed)
			{
				FirstShakeUsed = true;
				AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_SHAKE_USED.Id);
			}
		}
	}
	
	private void on_purchase_made_listener(string identifier, string source, int cost)
	{
		// Any purchase reported by BonusItemButton counts, whatever the identifier, source or
		// cost.
		if (!FirstBoostUsed)
		{
			FirstBoostUsed = true;
			AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_BOOST_USED.Id);
		}
	}

	private void on_prize_box_activated_listener()
	{
		if (!FirstPrizeBoxSpawned)
		{
			FirstPrizeBoxSpawned = true;
			AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_PRIZE_BOX_SPAWNED.Id);
		}
	}
	
	private void on_mystery_box_reward_claimed_listener(string type, string source, int amount)
	{
		// Only a claim whose source is exactly "Double" counts toward this achievement.
		if (source == "Double" && !FirstDoubledMysteryBox)
		{
			FirstDoubledMysteryBox = true;
			AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_FIRST_DOUBLE_MYSTERY_BOX_REWARDED.Id);
		}
	}

	public virtual void debug_increment_achievement_value(string achievement_id, int amount)
	{
		// Only the million-coin id changes a counter, and it adds amount to the coin total. Any
		// other id just triggers a full resend.
		if (ACHIEVEMENT_COINS_COLLECTED_1000000.Id == achievement_id)
		{
			TotalCoinsCollected += amount;
		}

		update_achievements();
	}
	
	private void Awake()
	{
		// Sets the singleton reference when Unity wakes the object, before initialize can be
		// called through Instance.
		Instance = this;
	}
	
	/// <summary>
	/// Describes one achievement: its id, its target value, and whether progress is sent as a
	/// percent of that target.
	/// </summary>
	public struct AchievementData
	{
		public readonly string Id;
		public readonly float Value;
		public readonly bool PercentageBased;

		/// <summary>
		/// percentage_based defaults to false, so only the coin tiers pass true.
		/// </summary>
		public AchievementData(string id, float value, bool percentage_based = false)
		{
			this.Id = id;
			this.Value = value;
			this.PercentageBased = percentage_based;
		}

		/// <summary>
		/// Used for one-time achievements, whose Value of 0 is never read as a target.
		/// </summary>
		public AchievementData(string id)
		{
			this.Id = id;
			this.Value = 0;
			this.PercentageBased = false;
		}
	}
}
