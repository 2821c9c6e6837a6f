/*
 * Builds a real BonusSystem on a GameObject and checks how levels set by id spread to sub-bonuses,
 * fire level events and count toward the number of unlocked bonuses.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Bonuses, boosts, regen and the shake meter, driven through the game's own classes.
/// </summary>
public class BoostAndRegenTests : EngineTestBase
{
	/// <summary>
	/// init must run after AddComponent and before any level is set, or the bonuses looked up by id
	/// do not exist yet.
	/// </summary>
	private static BonusSystem create_bonus_system()
	{
		BonusSystem bonus_system = new GameObject("BonusSystem").AddComponent<BonusSystem>();
		bonus_system.init();
		return bonus_system;
	}

	[Fact]
	public void bonus_level_carries_sub_bonuses_and_counts_one_unlocked_prize_line()
	{
		BonusSystem bonus_system = create_bonus_system();
		var events = new List<string>();
		System.Action<string, int> listener = (id, level) => events.Add(id + ":" + level);
		BonusSystem.on_bonus_level_changed_event += listener;
		try
		{
			// Setting the parent to 3 also raises its sub-bonuses to 3. The assertions show the
			// parent's own event comes last, after the sub-bonus events.
			bonus_system.set_bonus_level("CoinRegenRateOne", 3);
		}
		finally
		{
			BonusSystem.on_bonus_level_changed_event -= listener;
		}

		Assert.Equal(2, bonus_system.OnlineCoinRegenRateOne.Value);
		Assert.Equal(30, bonus_system.OfflineCoinRegenRateOne.Value);
		Assert.Equal((object)2, bonus_system.get_bonus_value("CoinRegenRateOnlineSeconds"));
		Assert.Equal("CoinRegenRateOne:3", events[events.Count - 1]);
		Assert.Contains("OnlineCoinRegenRateOne:3", events);
		// Only the prize-line bonus counts, not its sub-bonuses or the combined bonus.
		Assert.Equal(1, bonus_system.NumBonusesUnlocked);
	}

	[Fact]
	public void unknown_bonus_is_refused_and_a_level_past_the_table_keeps_the_last_value()
	{
		BonusSystem bonus_system = create_bonus_system();

		Assert.Null(bonus_system.get_bonus("InvalidBonusID"));
		// An unknown id logs one error and unlocks nothing.
		bonus_system.set_bonus_level("InvalidBonusID", 2);
		Assert.Equal(1, Debug.ErrorCount);
		Assert.Equal(0, bonus_system.NumBonusesUnlocked);

		bonus_system.set_bonus_level("CoinShower", 2);
		// A level equal to the table length is one past its last index. The value checked below is
		// the one at index 2, the value level 2 left.
		bonus_system.set_bonus_level("CoinShower", BonusSystem.BONUS_COIN_SHOWER_AMOUNT.Length);
		Assert.Equal(BonusSystem.BONUS_COIN_SHOWER_AMOUNT[2], bonus_system.CoinShower.Value);
	}
}
