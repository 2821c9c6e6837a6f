/*
 * Builds the debug menu pages for in-game effects, field resets and boosts. The top-level page
 * fires coin and machine effects directly and opens reset, timed-boost and instant-boost pages.
 * The boost pages list the BoostManager's child components, and each entry opens a detail page for
 * that one boost. Every page is a DebugMenuFunction that is handed the method that rebuilds it,
 * filled through insert and then shown with open_sub_menu. The detail pages pass a 0.1 reset delay
 * and a lambda that rebuilds them for the same boost, while the list pages pass -1.
 */
using UnityEngine;
using System;
using System.Linq;

[DebugMenuMainFunctionClass]
public static class DebugMenuOptionsEffects
{
	[DebugMenuMainFunction( "[Effects]", 3 )]
	static void debug_menu_items()
	{
		DebugMenuFunction debug_menu = new DebugMenuFunction( debug_menu_items, resetDelay : -1.0f );

		debug_menu.insert( "Collect Field", () => {} );
		debug_menu.insert( "Gutter Field", () => {} );
		debug_menu.insert( "[Reset Field]", reset_menu );
		debug_menu.insert( "Freeze Field", () => { ItemStorage.Instance.freeze_all_items( true ); } );
		debug_menu.insert( "Unfreeze Field", () => { ItemStorage.Instance.freeze_all_items( false ); } );
		// The prefab is drawn as the machine draws its special coins, and the converted coin is
		// tagged as a DEBUG spawn.
		debug_menu.insert( "Random Coin", () => { CoinConverter.convert_random_coin_to_specific_special( MachineProxy.CurrentMachine.get_random_special_coin_prefab(), spawn_type : Coin.CoinSpawnType.DEBUG ); } );
		debug_menu.insert( "Coin Shower", () => { Singleton<CoinEffectShower>.Instance.apply(); } );
		debug_menu.insert( "Spawn Giant Coin", () => { Singleton<CoinEffectDropGiant>.Instance.apply_immediately(); } );
		// A method group is passed here, not a lambda, so EarthquakeSystem.Instance is read when
		// this menu is built rather than when the entry is chosen.
		debug_menu.insert( "Earthquake", MonoBehaviourSingleton<EarthquakeSystem>.Instance.do_earthquake_effect );
		debug_menu.insert( "Coin Walls", () => { MachineProxy.CurrentMachine.raise_walls(); } );
		debug_menu.insert( "Gift Coin Effect", () => { MonoBehaviourSingleton<CoinEffectGift>.Instance.apply(); } );
		// The silver burst reuses the shared CoinBurstEffectSilver singleton, while the random
		// burst below builds a new CoinBurstEffectRandom from two coin type names each time it is
		// chosen.
		debug_menu.insert( "Silver Burst Effect", () => { Singleton<ItemBurst>.Instance.apply( Singleton<CoinBurstEffectSilver>.Instance ); } );
		debug_menu.insert( "Random Burst Effect", () => { Singleton<ItemBurst>.Instance.apply( new CoinBurstEffectRandom( "Basic", "Silver" ) ); } );
		debug_menu.insert( "Dozer Dollar Coin", spawn_premium_currency_coin );

		debug_menu.insert( "[Timed Boosts]", timed_boosts_menu );
		debug_menu.insert( "[Instant Boosts]", instant_boosts_menu );

		DebugMenuDisplay.Instance.open_sub_menu( debug_menu );
	}

	static void reset_menu()
	{
		DebugMenuFunction debug_menu = new DebugMenuFunction( reset_menu, resetDelay : -1.0f );

		debug_menu.insert( "Basic Coins", reset_field_basic_coins );

		// A layout gets an entry only if its save data array is non-null and non-empty, so labels
		// can skip numbers. If layout 1 is empty, the entries are "Layout 0" and "Layout 2", and
		// each still resets the data set at its own list index.
		for ( int i = 0; i < MachineProxy.CurrentMachine.VariableLayoutDataSets.Count; i++ )
		{
			ItemCollectableSaveDataCollection layout = MachineProxy.CurrentMachine.VariableLayoutDataSets[i];
			int layout_index = i; // You have to declare a new index variable within the loop, or else all of the lambdas will use the last value of "i" instead of capturing its value!
			if ( layout != null && layout.CollectableSaveData != null && layout.CollectableSaveData.Length > 0 )
			{
				debug_menu.insert( "Layout " + i, () => { reset_field_layout( layout_index ); } );
			}
		}

		DebugMenuDisplay.Instance.open_sub_menu( debug_menu );
	}

	static void reset_field_basic_coins()
	{
		// Basic coins pass -1 as the layout index, since no variable layout data set is used.
		MachineProxy.CurrentMachine.setup_game_board( spawn_only_basic_coins : true, index : -1 );
	}

	static void reset_field_layout( int index )
	{
		MachineProxy.CurrentMachine.setup_game_board( spawn_only_basic_coins : false, index : index );
	}

	static void spawn_premium_currency_coin()
	{
		GameObject coin_prefab;
		// On the IsPirates platform the premium coin prefab is looked up by the single type "Gem".
		// Elsewhere it is looked up by the pair "Dollar" and "DozerDollar".
		if ( Platforms.IsPirates )
		{
			coin_prefab = MachineProxy.CurrentMachine.get_coin_prefab_from_type("Gem");
		}
		else
		{
			coin_prefab = MachineProxy.CurrentMachine.get_coin_prefab_from_type("Dollar", "DozerDollar");
		}

		// This works like "Random Coin": it converts an existing random coin rather than dropping
		// a new one, and tags the coin as a DEBUG spawn.
		CoinConverter.convert_random_coin_to_specific_special( coin_prefab, spawn_type : Coin.CoinSpawnType.DEBUG );
	}

	public static void timed_boosts_menu()
	{
		DebugMenuFunction debug_menu = new DebugMenuFunction( timed_boosts_menu, resetDelay : -1.0f );

		// Unity's GetComponentsInChildren also searches the BoostManager object itself and, by
		// default, skips inactive objects, so disabled boosts do not get an entry. Entries appear
		// in hierarchy order.
		TimedBoostBase[] boosts = MonoBehaviourSingleton<BoostManager>.Instance.GetComponentsInChildren<TimedBoostBase>();
		for ( int i=0; i<boosts.Length; i++ )
		{
			// The boost is copied to a local inside the loop so that each lambda opens its own
			// boost rather than the one at the loop's final index.
			TimedBoostBase boost = boosts[i];
			// The label is the GameObject name with every "TimedBoost" removed. For example,
			// "TimedBoostSpeed" shows as "Speed".
			debug_menu.insert( boost.name.Replace( "TimedBoost", string.Empty ), () => { timed_boost_menu( boost ); } );
		}

		DebugMenuDisplay.Instance.open_sub_menu( debug_menu );
	}

	static void timed_boost_menu( TimedBoostBase boost )
	{
		// Each as cast gives null when the boost is another type. Because the checks below are
		// else-if chains, at most one type-specific section is shown, and a boost of none of these
		// types shows only the shared entries.
		TimedBoostMultiplier boost_multiplier = boost as TimedBoostMultiplier;
		TimedBoostBonusMode boost_bonus_mode = boost as TimedBoostBonusMode;
		TimedBoostOfflineRegen boost_offline_regen = boost as TimedBoostOfflineRegen;

		// The rebuild lambda captures the boost so the page can be rebuilt for the same boost, and
		// the 0.1 delay pairs with the live values shown below.
		DebugMenuFunction debug_menu = new DebugMenuFunction( () => { timed_boost_menu( boost ); }, resetDelay : 0.1f, parentFunctionName : "timed_boost_menu" );

		// Inserts with only a label carry no action and serve as readouts. Mathf.Max clamps an
		// expired timer, so -3.2 seconds shows as 0.
		debug_menu.insert( string.Format( "Seconds Remaining: {0}", Mathf.Max( boost.SecondsRemaining, 0 ) ) );

		if ( boost_multiplier != null )
		{
			debug_menu.insert( string.Format( "Active Factor: {0}", boost_multiplier.ActiveFactor ) );
			// Shake points are shown only for a multiplier boost whose Type is BonusChallenge, and
			// they are read from the "CurrentShakePoints" registry value rather than from the
			// boost itself.
			if ( boost.Type == BoostTypes.BonusChallenge )
			{
				debug_menu.insert( string.Format( "Shake Points: {0}", NamedValueRegistry.Root.get_int( "CurrentShakePoints" ) ) );
			}
		}
		else if ( boost_bonus_mode != null )
		{
			debug_menu.insert( string.Format( "Active Rare Prize Spawn Rate Factor: {0}", boost_bonus_mode.ActiveFactorRarePrizeSpawnRate ) );
			debug_menu.insert( string.Format( "Active Special Points Factor: {0}", boost_bonus_mode.ActiveFactorSpecialPoints ) );
			debug_menu.insert( string.Format( "Active Silver Coin Spawn Rate Factor: {0}", boost_bonus_mode.ActiveFactorSilverCoinSpawnRate ) );
			debug_menu.insert( string.Format( "Active Max Special Coins On Field Factor: {0}", boost_bonus_mode.ActiveFactorMaxSpecialCoinsOnField ) );
			debug_menu.insert( string.Format( "Active Max Prizes On Field Factor: {0}", boost_bonus_mode.ActiveFactorMaxPrizesOnField ) );
		}
		else if ( boost_offline_regen != null )
		{
			debug_menu.insert( string.Format( "Active Regen Extra Coins: {0}", boost_offline_regen.ActiveFactorRegenExtraCoinsOffline ) );
			debug_menu.insert( string.Format( "Active Regen Limit Increase: {0}", boost_offline_regen.ActiveFactorRegenLimitIncrease ) );
		}

		// The separator divides the live "Active" readouts above from the actions and the
		// configured factors below.
		debug_menu.insert( "========" );
		debug_menu.insert( "Trigger", () => { boost.trigger(); } );
		// Each step is given in seconds: 5 minutes is 300 and 1 hour is 3600.
		debug_menu.insert( "+5 Seconds", () => { boost.add_seconds( 5.0f ); } );
		debug_menu.insert( "+5 Minutes", () => { boost.add_seconds( 300.0f ); } );
		debug_menu.insert( "+1 Hour", () => { boost.add_seconds( 3600.0f ); } );
		debug_menu.insert( "Deactivate", () => { boost.deactivate(); } );

		// These show the configured factors, which can differ from the Active values shown above
		// the separator.
		if ( boost_multiplier != null )
		{
			debug_menu.insert( string.Format( "Factor: {0}", boost_multiplier.Factor ) );
		}
		else if ( boost_bonus_mode != null )
		{
			debug_menu.insert( string.Format( "Rare Prize Spawn Factor: {0}", boost_bonus_mode.FactorRarePrizeSpawnRate ) );
			debug_menu.insert( string.Format( "Special Points Factor: {0}", boost_bonus_mode.FactorSpecialPoints ) );
			debug_menu.insert( string.Format( "Silver Coin Spawn Rate Factor: {0}", boost_bonus_mode.FactorSilverCoinSpawnRate ) );
			debug_menu.insert( string.Format( "Max Special Coins On Field Factor: {0}", boost_bonus_mode.FactorMaxSpecialCoinsOnField ) );
			debug_menu.insert( string.Format( "Max Prizes On Field Factor: {0}", boost_bonus_mode.FactorMaxPrizesOnField ) );
		}
		else if ( boost_offline_regen != null )
		{
			debug_menu.insert( string.Format( "Regen Extra Coins: {0}", boost_offline_regen.FactorRegenExtraCoinsOffline ) );
			debug_menu.insert( string.Format( "Regen Limit Increase: {0}", boost_offline_regen.FactorRegenLimitIncrease ) );
		}

		DebugMenuDisplay.Instance.open_sub_menu( debug_menu );
	}

	public static void instant_boosts_menu()
	{
		DebugMenuFunction debug_menu = new DebugMenuFunction( instant_boosts_menu, resetDelay : -1.0f );

		// The instant boost list is built the same way as the timed one, with "InstantBoost"
		// stripped from each name.
		InstantBoostBase[] boosts = MonoBehaviourSingleton<BoostManager>.Instance.GetComponentsInChildren<InstantBoostBase>();
		for ( int i=0; i<boosts.Length; i++ )
		{
			InstantBoostBase boost = boosts[i];
			debug_menu.insert( boost.name.Replace( "InstantBoost", string.Empty ), () => { instant_boost_menu( boost ); } );
		}

		DebugMenuDisplay.Instance.open_sub_menu( debug_menu );
	}

	static void instant_boost_menu( InstantBoostBase boost )
	{
		// The parentFunctionName passed here names this method, as the timed detail page does with
		// its own.
		DebugMenuFunction debug_menu = new DebugMenuFunction( () => { instant_boost_menu( boost ); }, resetDelay : 0.1f, parentFunctionName : "instant_boost_menu" );
		debug_menu.insert( "Trigger", () => { boost.trigger(); } );

		InstantBoostSpeedDozer boost_plow_speed = boost as InstantBoostSpeedDozer;
		InstantBoostMegaPushWithCoinWave boost_superfan = boost as InstantBoostMegaPushWithCoinWave;
		InstantBoostFrostEffect boost_frost = boost as InstantBoostFrostEffect;

		debug_menu.insert( "Clear All Pending", () => {} );
		// One pending count is listed for each machine ID in MachineInfoData, so the page shows
		// every machine, not only the current one. Time remaining is added only for speed and
		// frost boosts.
		foreach ( string machine_id in MachineInfo.Instance.MachineInfoData.Select( d => d.MachineID ) )
		{
			debug_menu.insert( string.Format( "Num Pending for {0}: {1}", machine_id, boost.get_pending_boosts_for_machine_id( machine_id ) ) );
			if ( boost_plow_speed != null )
			{
				debug_menu.insert( string.Format( "Time Remaining for {0}: {1}", machine_id, boost_plow_speed.get_time_remaining_for_machine_id( machine_id ) ) );
			}
			else if ( boost_frost != null )
			{
				debug_menu.insert( string.Format( "Time Remaining for {0}: {1}", machine_id, boost_frost.get_time_remaining_for_machine_id( machine_id ) ) );
			}
		}

		if ( boost_plow_speed != null )
		{
			// The speed boost shows its active plow speed and drop-limiter cooldown factors above
			// a separator and its configured factors below it.
			debug_menu.insert( string.Format( "Active Plow Speed Factor: {0}", boost_plow_speed.ActiveFactorPlowSpeed ) );
			debug_menu.insert( string.Format( "Active Drop Limiter Cooldown Factor: {0}", boost_plow_speed.ActiveFactorDropLimiterCooldown ) );
			debug_menu.insert( "========" );
			debug_menu.insert( string.Format( "Plow Speed Factor: {0}", boost_plow_speed.FactorPlowSpeed ) );
			debug_menu.insert( string.Format( "Drop Limiter Cooldown Factor: {0}", boost_plow_speed.FactorDropLimiterCooldown ) );
		}
		else if ( boost_superfan != null )
		{
			// The mega push state is shown as the text of its current value.
			debug_menu.insert( string.Format( "Mega Push State: {0}", boost_superfan.CurrentMegaPushState.ToString() ) );
		}

		DebugMenuDisplay.Instance.open_sub_menu( debug_menu );
	}
}
