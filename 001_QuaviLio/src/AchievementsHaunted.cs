/*
 * Tracks the Haunted-specific achievements: three one-time hidden unlocks and a tiered counter of
 * ghost hunts played. The state lives in static properties, which load_data restores and save_data
 * writes under fixed keys. initialize registers every achievement with the AchievementsManager
 * singleton using the current values, then subscribes listeners to game events. Each listener
 * updates the state and reports a completion right away. update_achievements reports again
 * anything already earned.
 */
using System;
using UnityEngine;

public class AchievementsHaunted : Achievements
{
	// AchievementsHaunted-specific achievements.
	public static readonly AchievementData ACHIEVEMENT_FULL_MOON_TRIGGERED = new AchievementData("first_full_moon");
	public static readonly AchievementData ACHIEVEMENT_RARE_PRIZE_COLLECTED = new AchievementData("first_rare_prize");
	public static readonly AchievementData ACHIEVEMENT_MAX_TIER_GHOST_HUNT_CHEST_COLLECTED = new AchievementData("first_max_tier_ghost_hunt");

	/// <summary>
	/// The listeners only ever change these flags from false to true; load_data restores them and
	/// save_data persists them.
	/// </summary>
	public static bool FullMoonTriggered { get; private set; }
	public static bool RarePrizeCollected { get; private set; }
	public static bool MaxTierGhostHuntChestCollected { get; private set; }

	// AchievementsHaunted-specific incremental achievements.
	public static readonly AchievementData ACHIEVEMENT_GHOST_HUNTS_TIMES_PLAYED_10 = new AchievementData("ghost_hunt_times_played_10", 10, false);
	public static readonly AchievementData ACHIEVEMENT_GHOST_HUNTS_TIMES_PLAYED_100 = new AchievementData("ghost_hunt_times_played_100", 100, false);
	public static readonly AchievementData ACHIEVEMENT_GHOST_HUNTS_TIMES_PLAYED_500 = new AchievementData("ghost_hunt_times_played_500", 500, false);
	public static readonly AchievementData ACHIEVEMENT_GHOST_HUNTS_TIMES_PLAYED_1000 = new AchievementData("ghost_hunt_times_played_1000", 1000, false);

	/// <summary>
	/// All four play-count tiers read this one shared counter. It goes up once per scratch-off
	/// played event and is saved under the GHOST_HUNT_TIMES_COMPLETED key.
	/// </summary>
	public static int GhostHuntTimesPlayed { get; private set; }

	private const string GHOST_HUNT_TIMES_COMPLETED_SAVE_KEY = "AchievementsHaunted::GhostHuntTimesCompleted";
	private const string FULL_MOON_TRIGGERED_SAVE_KEY = "AchievementsHaunted::FullMoonTriggered";
	private const string RARE_PRIZE_COLLECTED_SAVE_KEY = "AchievementsHaunted::RarePrizeCollected";
	private const string MAX_TIER_GHOST_HUNT_CHEST_COLLECTED_SAVE_KEY = "AchievementsHaunted::MaxTierGhostHuntChestCollected";

	// Incremental achievement variable lists.
	private static readonly AchievementData[] GHOST_HUNTS_TIMES_PLAYED_ACHIEVEMENTS = new AchievementData[]
	{
		ACHIEVEMENT_GHOST_HUNTS_TIMES_PLAYED_10,
		ACHIEVEMENT_GHOST_HUNTS_TIMES_PLAYED_100,
		ACHIEVEMENT_GHOST_HUNTS_TIMES_PLAYED_500,
		ACHIEVEMENT_GHOST_HUNTS_TIMES_PLAYED_1000
	};

	// Initialization.
	public override void initialize()
	{
		base.initialize();
		
		// Registers every play-count tier with the one shared counter as its starting progress.
		add_incremental_achievements(GHOST_HUNTS_TIMES_PLAYED_ACHIEVEMENTS, GhostHuntTimesPlayed);
		
		// Each flag is converted to 0 or 1 as current progress toward a target of 1, and hidden:
		// true registers these as hidden achievements.
		Singleton<AchievementsManager>.Instance.add_achievement(ACHIEVEMENT_FULL_MOON_TRIGGERED.Id, 1, Convert.ToInt32(FullMoonTriggered), string.Empty, hidden: true);
		Singleton<AchievementsManager>.Instance.add_achievement(ACHIEVEMENT_RARE_PRIZE_COLLECTED.Id, 1, Convert.ToInt32(RarePrizeCollected), string.Empty, hidden: true);
		Singleton<AchievementsManager>.Instance.add_achievement(ACHIEVEMENT_MAX_TIER_GHOST_HUNT_CHEST_COLLECTED.Id, 1, Convert.ToInt32(MaxTierGhostHuntChestCollected), string.Empty, hidden: true);
		
		// The listeners are subscribed only after every achievement is registered, so any
		// completion they report refers to an id that already exists.
		FullMoonMode.on_full_moon_activated_event += on_full_moon_activated_listener;
		CollectionsManager.on_prize_collected_event += on_prize_collected_listener;
		ScratchOffManager.on_scratch_off_chest_collected_event += on_scratch_off_chest_collected_listener;
		ScratchOffManager.on_scratch_off_played_event += on_scratch_off_played_listener;
	}

	// Save/load.
	public override void save_data()
	{
		base.save_data();

		SaveSystemHelper.set_int(GHOST_HUNT_TIMES_COMPLETED_SAVE_KEY, GhostHuntTimesPlayed);
		SaveSystemHelper.save_bool(FULL_MOON_TRIGGERED_SAVE_KEY, FullMoonTriggered);
		SaveSystemHelper.save_bool(RARE_PRIZE_COLLECTED_SAVE_KEY, RarePrizeCollected);
		SaveSystemHelper.save_bool(MAX_TIER_GHOST_HUNT_CHEST_COLLECTED_SAVE_KEY, MaxTierGhostHuntChestCollected);
	}

	protected override void load_data()
	{
		base.load_data();

		GhostHuntTimesPlayed = SaveSystemHelper.get_int(GHOST_HUNT_TIMES_COMPLETED_SAVE_KEY, 0);
		
		FullMoonTriggered = SaveSystemHelper.load_bool(FULL_MOON_TRIGGERED_SAVE_KEY, false);
		RarePrizeCollected = SaveSystemHelper.load_bool(RARE_PRIZE_COLLECTED_SAVE_KEY, false);
		MaxTierGhostHuntChestCollected = SaveSystemHelper.load_bool(MAX_TIER_GHOST_HUNT_CHEST_COLLECTED_SAVE_KEY, false);
	}

	// Updates.
	protected override void update_achievements()
	{
		base.update_achievements();

		// Re-applies the persisted counter and flags so that progress earned in earlier sessions
		// is reported again on each update.
		update_incremental_achievements(GHOST_HUNTS_TIMES_PLAYED_ACHIEVEMENTS, GhostHuntTimesPlayed, true);
		
		if (FullMoonTriggered)
		{
			Singleton<AchievementsManager>.Instance.complete_achievement(ACHIEVEMENT_FULL_MOON_TRIGGERED.Id, true);
		}

		if (RarePrizeCollected)
		{
			Singleton<AchievementsManager>.Instance.complete_achievement(ACHIEVEMENT_RARE_PRIZE_COLLECTED.Id, true);
		}

		if (MaxTierGhostHuntChestCollected)
		{
			Singleton<AchievementsManager>.Instance.complete_achievement(ACHIEVEMENT_MAX_TIER_GHOST_HUNT_CHEST_COLLECTED.Id, true);
		}
	}

	// Event listeners.
	private void on_full_moon_activated_listener()
	{
		// The guard reports the completion only on the first full moon; later activations do
		// nothing.
		if (!FullMoonTriggered)
		{
			FullMoonTriggered = true;
			Singleton<AchievementsManager>.Instance.complete_achievement(ACHIEVEMENT_FULL_MOON_TRIGGERED.Id, true);
		}
	}

	private void on_prize_collected_listener(ItemCollectable prize, int xp_earned, bool rescued_from_gutter)
	{
		ItemTypePrize prize_type = prize as ItemTypePrize;
		// Returns for any collectable that is not an ItemTypePrize and for any prize whose Rarity
		// has the Common or Uncommon bit set; only prizes with neither bit go on.
		if (prize_type == null || (prize_type.Rarity & (Rarity.Common | Rarity.Uncommon)) != 0)
		{
			return;
		}

		if (!RarePrizeCollected)
		{
			RarePrizeCollected = true;
			Singleton<AchievementsManager>.Instance.complete_achievement(ACHIEVEMENT_RARE_PRIZE_COLLECTED.Id, true);
		}
	}

	private void on_scratch_off_played_listener(bool new_game)
	{
		// Every play counts, whatever new_game is, and the new count is pushed to the tiers at
		// once; for example, the tenth play brings the counter to the 10 tier's target.
		GhostHuntTimesPlayed++;
		
		update_incremental_achievements(GHOST_HUNTS_TIMES_PLAYED_ACHIEVEMENTS, GhostHuntTimesPlayed, true);
	}

	private void on_scratch_off_chest_collected_listener(int reward_tier)
	{
		// Only a reward_tier of exactly 4 counts; every other tier returns without changing
		// anything.
		if (reward_tier != 4)
		{
			return;
		}

		if (!MaxTierGhostHuntChestCollected)
		{
			MaxTierGhostHuntChestCollected = true;
			Singleton<AchievementsManager>.Instance.complete_achievement(ACHIEVEMENT_MAX_TIER_GHOST_HUNT_CHEST_COLLECTED.Id, true);
		}
	}

	// For debugging.
	public override void debug_increment_achievement_value(string achievement_id, int amount)
	{
		// Only the 1000-tier id raises the counter, but every tier reads that counter, so all four
		// see the change; the base class then handles the id as well.
		if (ACHIEVEMENT_GHOST_HUNTS_TIMES_PLAYED_1000.Id == achievement_id)
		{
			GhostHuntTimesPlayed += amount;
		}

		base.debug_increment_achievement_value(achievement_id, amount);
	}
}
