/*
 * Builds the "[Game Systems]" debug menu tree. A root list of sections opens submenus that read
 * live values from game managers into text labels and attach actions that toggle, cycle, add to or
 * reset those values. Every builder creates a DebugMenuFunction, passes it the builder itself (or
 * a lambda that re-calls the builder with the same arguments), fills it with insert calls and
 * hands it to DebugMenuDisplay.Instance.open_sub_menu. State shared between menus lives in static
 * fields: the chosen bonus and prize line, and the last chosen verify-info response for
 * sweepstakes client tests. The sweepstakes sections assign canned response tables to
 * SweepstakesApiRelay.UnitTestResponseData before issuing requests, and one action chains one-shot
 * event listeners so successive messages receive successive tables.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds only static builders and the static state they share, so any builder can be re-run without
/// an instance and sees the same selections.
/// </summary>
[DebugMenuMainFunctionClass]
public static class DebugMenuOptionsGameSystems
{
    /// <summary>
    /// Text-only row used to split read-only values from actions in the coin economy, scratch-off
    /// and server-side sweepstakes views.
    /// </summary>
    private const string SEPARATOR = "-----";
    /// <summary>
    /// Records which verify-info response the tester picked last in the client menu, so the later
    /// "Submit Info Response: Success" row can choose the success table that belongs to it.
    /// </summary>
    private enum SweepstakesTestedType
    {
        None,
        VerifyEmail,
        ClaimPrize,
        NeedsW9
    }

    /// <summary>
    /// Starts at None; while it stays None the submit-success row leaves UnitTestResponseData
    /// untouched, so a verify-info row must be chosen first. Being static, it survives menu
    /// rebuilds and switching between menus.
    /// </summary>
    private static SweepstakesTestedType m_tested_type = SweepstakesTestedType.None;
    
	/// <summary>
	/// Root of this section: each insert pairs a bracketed label with the method that builds that
	/// submenu. Nothing here reads game state, so the list is the same on every call.
	/// </summary>
	[DebugMenuMainFunction("[Game Systems]", 9)]
	private static void debug_menu_items()
	{
		// The menu is handed the method that built it, a pattern every builder in this class
		// follows; labels are plain strings formatted during the build, so a changed value shows
		// up only when that method runs again.
		DebugMenuFunction menu = new DebugMenuFunction(debug_menu_items);
		menu.insert("[Coin Economy]", coin_economy_menu);
		menu.insert("[Coin Weights]", coin_weights_menu);
		menu.insert("[Bonus System]", bonus_system_menu);
		menu.insert("[Mystery Box]", mystery_box_menu);
		menu.insert("[Seasonal Content]", seasonal_content_menu);
		menu.insert("[Spin Wheel]", spin_wheel_menu);
		menu.insert("[Daily Quests]", daily_quests_menu);
		menu.insert("[Scratch Off]", scratch_off_menu);
		menu.insert("[Crafting]", crafting_menu);
		menu.insert("[RewardedChests]", rewarded_chests_menu);
		menu.insert("[Sweepstakes]", sweepstakes_menu);
		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void coin_economy_menu()
	{
		DebugMenuFunction menu = new DebugMenuFunction(coin_economy_menu);
		// A row with no action is read-only; this one shows BasicCoinValue as it was when the menu
		// was built.
		menu.insert(string.Format("Coin Value: {0}", Coin.BasicCoinValue));
		menu.insert(SEPARATOR);
		// Each preset writes the static Coin.BasicCoinValue directly, with no range check in this
		// method, so the value becomes exactly the number on the label.
		menu.insert("Set Value: 1", () => Coin.BasicCoinValue = 1);
		menu.insert("Set Value: 2", () => Coin.BasicCoinValue = 2);
		menu.insert("Set Value: 3", () => Coin.BasicCoinValue = 3);
		menu.insert("Set Value: 5", () => Coin.BasicCoinValue = 5);
		menu.insert("Set Value: 10", () => Coin.BasicCoinValue = 10);
		menu.insert("Set Value: 20", () => Coin.BasicCoinValue = 20);
		menu.insert("Set Value: 50", () => Coin.BasicCoinValue = 50);
		menu.insert("Set Value: 100", () => Coin.BasicCoinValue = 100);
		menu.insert("Set Value: 1000", () => Coin.BasicCoinValue = 1000);
		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

    private static void coin_weights_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(coin_weights_menu);
        // The label reads the flag and the action flips it, both through
        // MachineProxy.CurrentMachine as looked up at the moment each one runs.
        menu.insert(string.Format("Special Coin Rubberbanding: {0}", MachineProxy.CurrentMachine.SpecialCoinRubberBandingEnabled),
            () => MachineProxy.CurrentMachine.SpecialCoinRubberBandingEnabled = !MachineProxy.CurrentMachine.SpecialCoinRubberBandingEnabled);

        // Tuning values, the reset row and the per-coin rows are added only while rubber banding
        // is on; with it off the menu holds just the toggle.
        if (MachineProxy.CurrentMachine.SpecialCoinRubberBandingEnabled)
        {
            menu.insert(string.Format("ReductionFactor: {0}", ABVariables.COIN_WEIGHT_REDUCTION_FACTOR.Value));
            menu.insert(string.Format("WeightIncreasePercent: {0}", ABVariables.COIN_WEIGHT_INCREASE_PERCENT.Value));
            menu.insert(string.Format("WeightIncreaseConstant: {0}", ABVariables.COIN_WEIGHT_INCREASE_CONSTANT.Value));
            // A method group binds to the selector instance at the time this line runs, so the row
            // resets that selector even if CurrentMachine later refers to another machine.
            menu.insert("Reset Weights", MachineProxy.CurrentMachine.RandomCoinSelector.reset_weights);
            foreach (var entry in MachineProxy.CurrentMachine.RandomCoinSelector.WeightTable)
            {
                // Key and value are copied into loop-locals so each row's lambda opens the submenu
                // for its own entry.
                var coin_name = entry.Key;
                var item = entry.Value;
                // Row text is "[name]: Enabled|Disabled AdjustedWeight"; for example an enabled
                // entry with adjusted weight 12 reads "[name]: Enabled 12".
                menu.insert(string.Format("[{0}]: {1} {2}", coin_name, item.Enabled ? "Enabled" : "Disabled", item.AdjustedWeight), () => coin_specific_weights_menu(coin_name, item));
            }
        }
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    private static void coin_specific_weights_menu(string coin_name, WeightedRandomSelector.Item item)
    {
        // This builder needs arguments, so a lambda that re-calls it with the captured name and
        // item stands in for the method group; the remaining constructor arguments are passed as
        // given.
        DebugMenuFunction menu = new DebugMenuFunction(() => coin_specific_weights_menu(coin_name, item), 0.5f, "coin_specific_weights_menu");
        menu.insert(string.Format("Coin: {0}", coin_name));
        // Flips Enabled on the item handed in from coin_weights_menu; the label keeps the old
        // value until the menu is rebuilt.
        menu.insert(string.Format("Enabled: {0}", item.Enabled), () => item.Enabled = !item.Enabled);
        menu.insert(string.Format("MaxWeight: {0}", item.MaxWeight));
        menu.insert(string.Format("Weight: {0}", item.Weight));
        menu.insert(string.Format("BonusAdjustedWeight: {0}", item.AdjustedWeight));
        menu.insert(string.Format("BonusMultiplier: {0}", item.BonusMultiplier));
        // Weight changes go through the current machine's selector with this item as argument; the
        // Weight and AdjustedWeight rows above keep their old numbers until a rebuild.
        menu.insert("Increase Weight", () => MachineProxy.CurrentMachine.RandomCoinSelector.increase_weight(item));
        menu.insert("Decrease Weight", () => MachineProxy.CurrentMachine.RandomCoinSelector.decrease_weight(item));

        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }
	
	/// <summary>
	/// The selection handed from bonus_system_menu to bonus_id_menu. It is static because
	/// bonus_id_menu takes no parameters and is its own rebuild callback, so re-running it shows
	/// the same bonus.
	/// </summary>
	private static string s_current_bonus_id = null;
	private static string s_current_prize_id = null;
	/// <summary>
	/// Lists one row per collection, pairing its prize line id with its bonus id; choosing a row
	/// stores both in the static fields and only then opens bonus_id_menu, which reads them.
	/// </summary>
	private static void bonus_system_menu()
	{
		DebugMenuFunction bonus_menu = new DebugMenuFunction(bonus_system_menu);
		// Select is lazy, so the Collections sequence is enumerated by the foreach below; two
		// collections with the same pair produce two identical rows.
		var prize_and_bonus_ids = MonoBehaviourSingleton<CollectionsManager>.Instance.Collections.Select(x => new KeyValuePair<string, string>(x.PrizeLineIdentifier, x.BonusIdentifier));
		foreach (var entry in prize_and_bonus_ids)
		{
            string prize = entry.Key;
            string bonus_id = entry.Value;
			// Row text is "[prize: bonus]"; the two fields must be assigned before bonus_id_menu
			// runs because that method takes its input only from them.
			bonus_menu.insert("[" + prize + ": " + bonus_id + "]", () =>
			{
                s_current_prize_id = prize;
				s_current_bonus_id = bonus_id;
				bonus_id_menu();
			});
		}
		
		DebugMenuDisplay.Instance.open_sub_menu(bonus_menu);
	}
	
	private static void bonus_id_menu()
	{
		DebugMenuFunction bonus_menu = new DebugMenuFunction(bonus_id_menu);
		// Looks the bonus up by the stored id; a null result gives the single "Invalid Bonus" row
		// instead of any details.
		var bonus = MonoBehaviourSingleton<BonusSystem>.Instance.get_bonus(s_current_bonus_id);
		if (bonus != null)
		{
            bonus_menu.insert("Prizeline: " + s_current_prize_id);
			// CombinedBonusInt is tested before the generic bonus types and shown as name, value
			// and level rows; any other bonus falls through to the debug_string_data branch.
			if (bonus is CombinedBonusInt)
			{
                bonus_menu.insert((bonus as CombinedBonusInt).Name);
				bonus_menu.insert("Value=" + (bonus as CombinedBonusInt).Value);
				bonus_menu.insert("Level=" + (bonus as CombinedBonusInt).Level);
			}
			else
			{
				// Starts empty so a bonus that is neither Bonus<int> nor Bonus<float> adds no rows
				// beyond the prize line.
				List<string> raw_items = new List<string>();
				if (bonus is Bonus<int>)
				{
					raw_items = (bonus as Bonus<int>).debug_string_data();
				}
				else if (bonus is Bonus<float>)
				{
					raw_items = (bonus as Bonus<float>).debug_string_data();
				}
				
				foreach (var item in raw_items)
				{
					bonus_menu.insert(item);
				}
			}
		}
		else
		{
			bonus_menu.insert("Invalid Bonus");
		}
		DebugMenuDisplay.Instance.open_sub_menu(bonus_menu);
	}

    private static void mystery_box_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(mystery_box_menu);
        // Status is read from MysteryBoxManager at build time and shown in the label.
        menu.insert("Status: " + MonoBehaviourSingleton<MysteryBoxManager>.Instance.SystemStatus, () => { });
        menu.insert("Spawn", () => { });
        menu.insert("Collect", () => { });
        menu.insert("Gutter", () => { });
        menu.insert("Reset", () => { });
        menu.insert("[Rewards]", mystery_box_rewards_menu);
        menu.insert("[Simulate]", mystery_box_simulate_menu);

        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    private static void mystery_box_rewards_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(mystery_box_rewards_menu, 0.5f);
        // One read-only row per reward, formatted "NamePlural: Weight"; an empty list leaves the
        // menu empty.
        var rewards = MonoBehaviourSingleton<MysteryBoxManager>.Instance.Rewards;
        foreach (var reward in rewards)
        {
            menu.insert(string.Format("{0}: {1}", reward.NamePlural, reward.Weight));
        }

        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    private static void mystery_box_simulate_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(mystery_box_simulate_menu, 0.5f);
        menu.insert("Simulate 1000x", () => { });
        // Each simulated result is listed as "key: value" under the simulate row; an empty
        // collection leaves only that row.
        foreach (var kvp in MonoBehaviourSingleton<MysteryBoxManager>.Instance.SimulatedSpins)
        {
            menu.insert(string.Format("{0}: {1}", kvp.Key, kvp.Value));
        }
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    private static void seasonal_content_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(seasonal_content_menu);

        // Default text when the life-cycle flag is off; has_pre_loaded_event_completed is queried
        // only when the flag is on.
        string life_cycle_completed_state = "LC Not Enabled";
        if (ABVariables.LIFE_CYCLE_EVENT_ENABLED.Value)
        {
            life_cycle_completed_state = SeasonalContentManager.Instance.has_pre_loaded_event_completed(AssetBundleType.LifeCycleEvent) ?
                "LC Completed" :
                "LC Incomplete";
        } 
        menu.insert(life_cycle_completed_state);

        menu.insert("LC Unlock Level: " + ABVariables.LIFE_CYCLE_EVENT_UNLOCK.Value);
        // The action flips IsEnabled and then calls update_active_asset_bundle, keeping the update
        // after the assignment so it runs with the new flag.
        menu.insert("Enabled: " + SeasonalContentManager.Instance.IsEnabled, () =>
        {
            SeasonalContentManager.Instance.IsEnabled = !SeasonalContentManager.Instance.IsEnabled;
            SeasonalContentManager.Instance.update_active_asset_bundle();
        });
        menu.insert("Unlock Level: " + ABVariables.SEASONAL_CONTENT_UNLOCK_LEVEL.Value);
        menu.insert("Theme: " + SeasonalContentManager.Instance.AssetBundle.ToString(), () =>
        {
            // Moves AssetBundle to the value returned by get_next(true), then updates the active
            // bundle so the theme change is applied in the same action.
            SeasonalContentManager.Instance.AssetBundle = SeasonalContentManager.Instance.AssetBundle.get_next(true);
            SeasonalContentManager.Instance.update_active_asset_bundle();
        });
        menu.insert("Phase: " + SeasonalContentManager.Instance.CurrentPhase.ToString());
        menu.insert("Preview Date: " + SeasonalContentManager.Instance.PreviewStartDate.ToString());
        menu.insert("Start Date: " + SeasonalContentManager.Instance.StartDate.ToString());
        menu.insert("End Date: " + SeasonalContentManager.Instance.EndDate.ToString());
        menu.insert("Claim Date: " + SeasonalContentManager.Instance.ClaimEndDate.ToString());
        // With GCDateTime.Today at midnight and Now at 14:00:00, preview starts at midnight, start
        // is 14:00:30, end is 23:59:59 today and claim end is 23:59:59 tomorrow. ClaimEndDate is
        // derived from EndDate, so EndDate must be assigned first, and the bundle update runs
        // after all four assignments.
        menu.insert("Set Date Range to Today", () =>
        {
            SeasonalContentManager.Instance.PreviewStartDate = GCDateTime.Today;
            SeasonalContentManager.Instance.StartDate = GCDateTime.Now.AddMinutes(0.5);
            SeasonalContentManager.Instance.EndDate = GCDateTime.Today.Add(new TimeSpan(23, 59, 59));
            SeasonalContentManager.Instance.ClaimEndDate = SeasonalContentManager.Instance.EndDate.AddDays(1);
            SeasonalContentManager.Instance.update_active_asset_bundle();
        });
        menu.insert("IsPrizeSpawnVideoEnabled: " + SeasonalContentManager.Instance.IsSeasonalPrizeVideoEnabled.ToString(), () =>
        {
            SeasonalContentManager.Instance.IsSeasonalPrizeVideoEnabled = !SeasonalContentManager.Instance.IsSeasonalPrizeVideoEnabled;
        });
        menu.insert("IsMiniGameReplayVideoEnabled: " + SeasonalContentManager.Instance.IsSeasonalMiniGamePlayOnIvdeoEnabled, () =>
        {
            SeasonalContentManager.Instance.IsSeasonalMiniGamePlayOnIvdeoEnabled = !SeasonalContentManager.Instance.IsSeasonalMiniGamePlayOnIvdeoEnabled;
        });
        menu.insert("IsFakeDownloadErrorEnabled: " + SeasonalContentManager.Instance.IsFakeDownloadErrorEnabled.ToString(), () =>
        {
        });

        menu.insert("Last Spawn Date: " + SeasonalContentManager.Instance.LastSpawnDate.ToString());
        menu.insert("Reset Spawn", () =>
        {
            SeasonalContentManager.Instance.reset_spawn();
            // default(DateTime) is the DateTime minimum value, written after reset_spawn so the
            // stored last spawn is cleared as well.
            SeasonalContentManager.Instance.LastSpawnDate = default(DateTime); // Clear out spawn info for reset testing.
        });

        // Read-only count taken from the manager at build time.
        menu.insert("CoinDropTransformationCount: " + SeasonalContentManager.Instance.CoinDropTransformationCount);
        menu.insert("[Seasonal Points]", seasonal_points_menu);
        menu.insert("Set phase timer change in 1 minute", () => {
        });
        menu.insert("Set phase timer change in 6 seconds", () => {
        });
        menu.insert("Unclaim all rewards", () => {
        });
        menu.insert("Force claim all rewards", () => {
        });
        menu.insert("[Seasonal Downloads]", seasonal_downloads_menu);

        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    private static void seasonal_downloads_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(seasonal_downloads_menu);
        // Download state shown as T or F flags read at build time.
        menu.insert("Skip AutoDownload: " + ABVariables.DLC_DEBUG_SKIP_AUTO_DOWNLOAD.Value);
        menu.insert("CurrentThemeDownloaded: " + (SeasonalContentManager.Instance.IsCurrentAssetBundleDownloaded ? "T" : "F"));
        menu.insert("CurrentThemeDownloadInProgress: " + (SeasonalContentManager.Instance.IsCurrentAssetBundleDownloadInProgress ? "T" : "F"));
        // Progress is scaled by 100 and rounded by Mathf.RoundToInt, so 0.456 shows 46 and 1.0
        // shows 100; exact halves go to the even integer, so 0.125 shows 12.
        menu.insert(string.Format("% Complete: {0}", Mathf.RoundToInt(AssetBundleManager.get_download_progress(SeasonalContentManager.Instance.AssetBundle) * 100f)));
        menu.insert("Clear All Downloads", () => { DownloadManager.Instance.clear_cache(true); });
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    private static void seasonal_points_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(seasonal_points_menu);
        // Balance read once at build time; the add rows below do not refresh it.
        menu.insert("Seasonal Points: " + MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.SeasonalPoints));
        menu.insert("+1 Seasonal Points", () => { MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.SeasonalPoints, 1, PlayerResourceChangeType.Debug); });
        menu.insert("+10 Seasonal Points", () => { MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.SeasonalPoints, 10, PlayerResourceChangeType.Debug); });
        menu.insert("+100 Seasonal Points", () => { MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.SeasonalPoints, 100, PlayerResourceChangeType.Debug); });
        menu.insert("+1000 Seasonal Points", () => { MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.SeasonalPoints, 1000, PlayerResourceChangeType.Debug); });
        menu.insert("+15000 Seasonal Points", () => { MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.SeasonalPoints, 15000, PlayerResourceChangeType.Debug); });
        // "Set 0" removes whatever get_amount returns at the moment the row is chosen, so it
        // clears the current balance even if it changed after the menu was built; the change is
        // tagged Debug like the additions.
        menu.insert("Set 0 Seasonal Points", () => { MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.SeasonalPoints, MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.SeasonalPoints), PlayerResourceChangeType.Debug); });

        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    private static void spin_wheel_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(spin_wheel_menu);
        // Opens the spin wheel screen through the manager's receiver, passing 0 as given.
        menu.insert("Show Screen", () => MonoBehaviourSingleton<SpinWheelManager>.Instance.on_show_spin_wheel_screen_receiver(0));
        menu.insert("+1 Spin", () => { MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.SpinWheelSpins, 1, PlayerResourceChangeType.Debug); });
        menu.insert("+10 Spins", () => { MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.SpinWheelSpins, 10, PlayerResourceChangeType.Debug); });
        menu.insert("Set 0 Spins", () => { MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.SpinWheelSpins, MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.SpinWheelSpins), PlayerResourceChangeType.Debug); });
        menu.insert("[Simulate Spins]", simulate_spins_menu);
        menu.insert("[Force Spin]", force_spin_menu);
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    private static void simulate_spins_menu()
    {
        DebugMenuFunction debug_menu = new DebugMenuFunction(simulate_spins_menu, 0.25f);
        debug_menu.insert("Spin 10000x", () => { });
        // The null and empty checks keep the loop from touching a missing table; then only the
        // spin row is shown.
        if (MonoBehaviourSingleton<SpinWheelManager>.Instance.SimulatedSpins != null && MonoBehaviourSingleton<SpinWheelManager>.Instance.SimulatedSpins.Count > 0)
        {
            foreach (var kvp in MonoBehaviourSingleton<SpinWheelManager>.Instance.SimulatedSpins)
            {
                // One row per simulated outcome, showing a property of the key and its count.
                debug_menu.insert(string.Format("{0}: {1}", kvp.Key.LeanplumID, kvp.Value));
            }
        }
        DebugMenuDisplay.Instance.open_sub_menu(debug_menu);
    }

    private static void force_spin_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(force_spin_menu);
        // Indexes the SpinRewards array so there is one row per reward in array order.
        for (int i = 0; i < MonoBehaviourSingleton<SpinWheelManager>.Instance.SpinRewards.Length; i++)
        {
            SpinWheelReward reward = MonoBehaviourSingleton<SpinWheelManager>.Instance.SpinRewards[i];
            menu.insert(string.Format("{0}: {1}", reward.LeanplumID, reward.RewardName), () => { });
        }
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    private static void daily_quests_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(daily_quests_menu);
        // Opens the daily quest screen through the manager's receiver, passing 0 as given.
        menu.insert("Show Screen", () => MonoBehaviourSingleton<DailyQuestManager>.Instance.on_show_daily_quest_screen_receiver(0));
        menu.insert("Current Tokens: " + MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.QuestTokens));
        menu.insert("+1 Token", () => { MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.QuestTokens, 1, PlayerResourceChangeType.Debug); });
        menu.insert("+3 Tokens", () => { MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.QuestTokens, 3, PlayerResourceChangeType.Debug); });
        menu.insert("Set 0 Tokens", () => { MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.QuestTokens, MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.QuestTokens), PlayerResourceChangeType.Debug); });
        menu.insert("Skip FTUE rewards", () => { });
        menu.insert("Set Expire Timer to 1 min", () => { });
        menu.insert("Set Expire Timer to 5 min", () => { });
        menu.insert("Set Active Day to 1", () => { });
        
        // Flips UseDebugQuests on the DailyQuestManager; the label shows the old value until the
        // menu is rebuilt.
        menu.insert("UseDebugQuests: " + MonoBehaviourSingleton<DailyQuestManager>.Instance.UseDebugQuests, () => MonoBehaviourSingleton<DailyQuestManager>.Instance.UseDebugQuests = !MonoBehaviourSingleton<DailyQuestManager>.Instance.UseDebugQuests);
        // This row and the next two replace each debug quest value with the value returned by its
        // get_next(true).
        menu.insert("DebugQuestEasy: " + MonoBehaviourSingleton<DailyQuestManager>.Instance.DebugQuestEasy, () => { MonoBehaviourSingleton<DailyQuestManager>.Instance.DebugQuestEasy = MonoBehaviourSingleton<DailyQuestManager>.Instance.DebugQuestEasy.get_next(true); });
        menu.insert("DebugQuestMed: " + MonoBehaviourSingleton<DailyQuestManager>.Instance.DebugQuestMed, () => { MonoBehaviourSingleton<DailyQuestManager>.Instance.DebugQuestMed = MonoBehaviourSingleton<DailyQuestManager>.Instance.DebugQuestMed.get_next(true); });
        menu.insert("DebugQuestHard: " + MonoBehaviourSingleton<DailyQuestManager>.Instance.DebugQuestHard, () => { MonoBehaviourSingleton<DailyQuestManager>.Instance.DebugQuestHard = MonoBehaviourSingleton<DailyQuestManager>.Instance.DebugQuestHard.get_next(true); });
        
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    private static void scratch_off_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(scratch_off_menu);

        // Guard order matters: an uninitialized manager gets one notice and the method returns
        // before reading SystemForceDisabled or SystemEnabled. Every early exit still opens the
        // menu so the notice is visible.
        if (!ScratchOffManager.Initialized)
        {
            menu.insert("System is not loaded.");
            DebugMenuDisplay.Instance.open_sub_menu(menu);
            return;
        }

        // When the system is force-disabled, the enabled flag is shown as fixed text and cannot be
        // toggled from here.
        if (!ScratchOffManager.SystemForceDisabled)
        {
            menu.insert("System Enabled: " + ScratchOffManager.SystemEnabled, () => ScratchOffManager.SystemEnabled = !ScratchOffManager.SystemEnabled);
        }
        else
        {
            menu.insert("System Force Disabled");
        }

        // With the system off, whether toggled off or force-disabled, the menu ends after the
        // status row; the separator, token and tier rows appear only when it is enabled.
        if (!ScratchOffManager.SystemEnabled)
        {
            DebugMenuDisplay.Instance.open_sub_menu(menu);
            return;
        }

        menu.insert(SEPARATOR);

        menu.insert("Skip FTUE Score values", () => { });
        menu.insert("Skip FTUE Chest Rewards", () => { });

        // Adds one scratch-off token through the resource manager, tagged as a Debug change.
        menu.insert("+1 Token", () => { MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.ScratchOffTokens, 1, PlayerResourceChangeType.Debug); });
        menu.insert("Target Tier: " + (MonoBehaviourSingleton<ScratchOffManager>.Instance.DebugTargetTier + 2), () => { });
        menu.insert("Activate Tier", () => { });

        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    private static void crafting_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(crafting_menu);
        
        // Read-only unlock level from the A/B variable at build time.
        menu.insert("Unlock Level: " + ABVariables.CRAFTING_SYSTEM_UNLOCK_LEVEL.Value);

        // Three toggles flip their flag in place: BoostManager.OptimizationTimedBoostHUD is static
        // on the type, while the other two live on the CraftingManager instance.
        menu.insert("BoostReadyToastEnabled: " + MonoBehaviourSingleton<CraftingManager>.Instance.OptimizationBoostReady, () => { MonoBehaviourSingleton<CraftingManager>.Instance.OptimizationBoostReady = !MonoBehaviourSingleton<CraftingManager>.Instance.OptimizationBoostReady; });
        menu.insert("TimedBoostHUD: " + BoostManager.OptimizationTimedBoostHUD, () => { BoostManager.OptimizationTimedBoostHUD = !BoostManager.OptimizationTimedBoostHUD; });
        menu.insert("VideoOffersEnabled: " + MonoBehaviourSingleton<CraftingManager>.Instance.VideoOffersEnabled, () => { MonoBehaviourSingleton<CraftingManager>.Instance.VideoOffersEnabled = !MonoBehaviourSingleton<CraftingManager>.Instance.VideoOffersEnabled; });

        menu.insert("[Keys]", crafting_keys_menu);
        menu.insert("[Goblets]", treasure_menu);
        menu.insert("[Boosts]", crafting_boosts_menu);
        menu.insert("[Special Offers]", crafting_special_offers_menu);
        menu.insert("[Crafting Event]", crafting_event_menu);

        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    /// <summary>
    /// Each key row maps a KeySpawnManager.KeyType name to its crafting item resource and hands
    /// both to crafting_item_menu, which uses the name as label and as the spawn id.
    /// </summary>
    public static void crafting_keys_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(crafting_keys_menu);

        menu.insert(string.Format("Super Rare Unlocked: {0}", MonoBehaviourSingleton<CraftingManager>.Instance.SuperRareUnlocked), () => { });

        menu.insert("[Common Key]", () => crafting_item_menu(KeySpawnManager.KeyType.Common.ToString(), PlayerResourceType.CraftingItemCommon));
        menu.insert("[Uncommon Key]", () => crafting_item_menu(KeySpawnManager.KeyType.Uncommon.ToString(), PlayerResourceType.CraftingItemUncommon));
        menu.insert("[Rare Key]",  () => crafting_item_menu(KeySpawnManager.KeyType.Rare.ToString(), PlayerResourceType.CraftingItemRare));
        menu.insert("[Super Rare Key]", () => crafting_item_menu(KeySpawnManager.KeyType.SuperRare.ToString(), PlayerResourceType.CraftingItemSuperRare));
        // The special event row exists only if CraftingEventManager reports an active phase when
        // the menu is built.
        if (CraftingEventManager.Instance.IsPhaseActive)
        {
            menu.insert("[Special Event Key]", () => crafting_item_menu(KeySpawnManager.KeyType.SpecialEvent.ToString(), PlayerResourceType.CraftingItemSpecialEvent));
        }
        // Adds 100 to each of the four regular key resources; the special event key gets 100 as
        // well if the phase is active when the row is chosen, which can differ from when the menu
        // was built.
        menu.insert("+100 All Keys", () =>
        {
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.CraftingItemCommon, 100, PlayerResourceChangeType.Debug);
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.CraftingItemUncommon, 100, PlayerResourceChangeType.Debug);
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.CraftingItemRare, 100, PlayerResourceChangeType.Debug);
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.CraftingItemSuperRare, 100, PlayerResourceChangeType.Debug);
            if (CraftingEventManager.Instance.IsPhaseActive)
            {
                MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.CraftingItemSpecialEvent, 100, PlayerResourceChangeType.Debug);
            }
        });

        // Asks KeySpawnManager to spawn a key chosen by its weighted random selection.
        menu.insert("Spawn Random Key", () => { MonoBehaviourSingleton<KeySpawnManager>.Instance.spawn_random_weighted_key(); });
        menu.insert("Collect Keys", () => { });
        menu.insert("Gutter Keys", () => { });
        menu.insert("Discard Keys", () => { });

        menu.insert("[Key Spawn Weights]", () => crafting_key_spawn_weights());

        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    private static void crafting_item_menu(string label, PlayerResourceType type)
    {
        // The lambda re-calls this builder with the captured label and resource type so a rebuild
        // shows the same item.
        DebugMenuFunction menu = new DebugMenuFunction(() => crafting_item_menu(label, type), -1f, "crafting_item_menu");
        // The balance is read once here and used by both the header row and the Clear action.
        int total = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(type);

        menu.insert(string.Format("{0} Crafting Item: {1}", label, total));
        // One "+N" row per step size; each lambda captures its own increment, so the "+25" row
        // adds 25.
        foreach (int increment in CRAFTING_ITEM_INCREMENTS)
        {
            menu.insert(string.Format("+{0}", increment), () => { MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(type, increment, PlayerResourceChangeType.Debug); });
        }
        // Clear removes the total read when the menu was built; for example, a balance of 40 at
        // build time means Clear removes 40 even if more were added since.
        menu.insert("Clear", () => { MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(type, total, PlayerResourceChangeType.Debug); });
        // Spawns a key using the KeyType name as its id and "Debug" as the second argument.
        menu.insert("Spawn", () => { MonoBehaviourSingleton<KeySpawnManager>.Instance.spawn_key(label, "Debug"); });

        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    /// <summary>
    /// Ordered step sizes for the crafting item rows; adding a value here adds one more "+N" row in
    /// that position.
    /// </summary>
    private static readonly int[] CRAFTING_ITEM_INCREMENTS = new int[] { 1, 5, 10, 25, 100 };

    private static void crafting_key_spawn_weights()
    {
        var menu = new DebugMenuFunction(crafting_key_spawn_weights);
        menu.insert("Current Weights: ");
        // One row per entry in WeightedKeyData using its ToString text, followed by the simulated
        // spawn counts indented by two spaces.
        for (int i = 0; i < MonoBehaviourSingleton<KeySpawnManager>.Instance.WeightedKeyData.Count; i++)
        {
            var data = MonoBehaviourSingleton<KeySpawnManager>.Instance.WeightedKeyData[i];
            menu.insert(data.ToString());
        }
        menu.insert("Simulate Spawn 1000x", () => { });
        foreach(var kvp in MonoBehaviourSingleton<KeySpawnManager>.Instance.SimulatedSpawns)
        {
            menu.insert(string.Format("  {0}: {1}", kvp.Key, kvp.Value));
        }
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    private static void crafting_boosts_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(crafting_boosts_menu);
        
        menu.insert("[Weights]", crafting_boosts_weights);

        // Reads the current boost of the day once at build time; its DisplayName labels the row
        // below.
        var current_boost = CraftingManager.BoostOfTheDay.CurrentBoost;
        menu.insert(string.Format("Boost of the Day: {0}", current_boost.DisplayName), () => { });
        menu.insert(string.Format("Set expiration: 30 sec", current_boost.DisplayName), () => { });
        menu.insert(string.Format("Set expiration: 5 min", current_boost.DisplayName), () => { });
        // The timed and instant boost submenus are built by DebugMenuOptionsEffects.
        menu.insert("[Timed Boosts]", DebugMenuOptionsEffects.timed_boosts_menu);
        menu.insert("[Instant Boosts]", DebugMenuOptionsEffects.instant_boosts_menu);

        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }
    
        private static void crafting_boosts_weights()
        {
            DebugMenuFunction menu = new DebugMenuFunction(crafting_boosts_weights);

            // One read-only row per entry in the boost weight table, formatted "Type: Weight".
            foreach (var boost in CraftingManager.BoostOfTheDay.BoostWeightTable)
            {
                menu.insert(string.Format("{0}: {1}", boost.Boost.Type.ToString(), boost.Weight));
            }

            DebugMenuDisplay.Instance.open_sub_menu(menu);
        }

    private static void crafting_special_offers_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(crafting_special_offers_menu);

        // Flips SpecialOffersEnabled on the CraftingManager instance.
        menu.insert("SpecialOffersEnabled: " + MonoBehaviourSingleton<CraftingManager>.Instance.SpecialOffersEnabled, () => { MonoBehaviourSingleton<CraftingManager>.Instance.SpecialOffersEnabled = !MonoBehaviourSingleton<CraftingManager>.Instance.SpecialOffersEnabled; });

        var current_boost = CraftingManager.BoostOfTheDay.CurrentBoost;
        menu.insert(string.Format("Set expiration: 30 sec", current_boost.DisplayName), () => { });
        // Shows the special offer cooldown expiry as read at build time.
        menu.insert("Cooldown Expire Date: " + MonoBehaviourSingleton<CraftingManager>.Instance.SpecialOfferCooldownExpireDate);
        menu.insert("Force Expire Cooldown", () => { });

        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    private static void crafting_event_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(crafting_event_menu);
        menu.insert("Unlock Level: " + CraftingEventManager.Instance.UnlockLevel);
        menu.insert("Theme: " + CraftingEventManager.Instance.AssetBundle.ToString(), () =>
        {
            CraftingEventManager.Instance.AssetBundle = CraftingEventManager.Instance.AssetBundle.get_next(true);
            CraftingEventManager.Instance.update_active_asset_bundle();
        });
        menu.insert("Phase: " + CraftingEventManager.Instance.CurrentPhase.ToString());
        menu.insert("CurrentTier: " + CraftingEventManager.Instance.CurrentTierChestType);
        // Does nothing without current event content. If every tier is purchased, the grand prize
        // for the content's GrandPrizeIdentifier is marked unlocked. With content present, the key
        // requirement visuals are updated in either case.
        menu.insert("IncrementTier", () =>
        {
            if (CraftingEventManager.Instance.CurrentCraftingEventContent != null)
            {
                if (CraftingEventManager.Instance.CurrentCraftingEventContent.HasPurchasedAllTiers)
                {
                    CraftingEventManager.Instance.set_crafting_event_grand_prize_unlock(CraftingEventManager.Instance.CurrentCraftingEventContent.GrandPrizeIdentifier, true);
                }
                CraftingEventManager.Instance.update_key_requirements_visuals();
            }
        });

        menu.insert("Preview Date: " + CraftingEventManager.Instance.PreviewStartDate.ToString());
        menu.insert("Start Date: " + CraftingEventManager.Instance.StartDate.ToString());
        menu.insert("End Date: " + CraftingEventManager.Instance.EndDate.ToString());
        menu.insert("Claim Date: " + CraftingEventManager.Instance.ClaimEndDate.ToString());
        // Same date scheme as the seasonal menu: preview today, start 30 seconds from now, end
        // today at 23:59:59, claim end one day later, then the bundle update runs after all four
        // assignments.
        menu.insert("Set Date Range to Today", () =>
        {
            CraftingEventManager.Instance.PreviewStartDate = GCDateTime.Today;
            CraftingEventManager.Instance.StartDate = GCDateTime.Now.AddMinutes(0.5);
            CraftingEventManager.Instance.EndDate = GCDateTime.Today.Add(new TimeSpan(23, 59, 59));
            CraftingEventManager.Instance.ClaimEndDate = CraftingEventManager.Instance.EndDate.AddDays(1);
            CraftingEventManager.Instance.update_active_asset_bundle();
        });

        menu.insert("IsFakeDownloadErrorEnabled: " + CraftingEventManager.Instance.IsFakeDownloadErrorEnabled, () =>
        {
        });

        menu.insert("Set phase timer change in 1 minute", () => {
        });
        menu.insert("Set phase timer change in 6 seconds", () => {
        });
        // Clearing purchases is followed by activate_crafting_event_values so the event values are
        // re-run after the clear; both are skipped when no content is loaded.
        menu.insert("Clear All ChestPurchases", () =>
        {
            if (CraftingEventManager.Instance.CurrentCraftingEventContent != null)
            {
                CraftingEventManager.Instance.CurrentCraftingEventContent.clear_all_purchases();
                CraftingEventManager.Instance.activate_crafting_event_values();
            }
        });
        menu.insert("[Grand Prize Locks]", on_crafting_event_grand_prize_locks_menu);
        
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    private static void on_crafting_event_grand_prize_locks_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(on_crafting_event_grand_prize_locks_menu);
        menu.insert("Toggle Permanent Unlock States:");

        // One row per group id in GroupIDToAssetBundleType, showing whether its grand prize is
        // unlocked; the bundle type half of each pair is not read.
        foreach (KeyValuePair<string, AssetBundleType> kvp in CraftingEventManager.Instance.GroupIDToAssetBundleType)
        {
            var group_id = kvp.Key;
            var unlocked_state = CraftingEventManager.Instance.is_crafting_event_grand_prize_unlocked(group_id);
            menu.insert(string.Format("{0}: {1}", group_id, unlocked_state), () => { });
        }

        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }
    
	public static void treasure_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(treasure_menu);
        // The three free coin rows go through award_offerwall_coins with their amount.
        menu.insert("Award Free Coins (10)", () => award_offerwall_coins(10));
        menu.insert("Award Free Coins (50)", () => award_offerwall_coins(50));
        menu.insert("Award Free Coins (100)", () => award_offerwall_coins(100));

        menu.insert("Common Treasure +1", () => { });
        menu.insert("Common Treasure +5", () => { });
        menu.insert("Common Treasure +10", () => { });

        menu.insert("Uncommon Treasure +1", () => { });
        menu.insert("Uncommon Treasure +5", () => { });
        menu.insert("Uncommon Treasure +10", () => { });
        
        menu.insert("Rare Treasure +1", () => { });
        menu.insert("Rare Treasure +5", () => { });
        menu.insert("Rare Treasure +10", () => { });

        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

	/// <summary>
	/// Simulates a rewarded-offer grant by sending a JSON payload to the object named "AdSystem".
	/// </summary>
	public static void award_offerwall_coins(int amount)
	{
		// GameObject.Find looks only at active objects; if none named "AdSystem" is found, the
		// method returns without sending anything.
		var ad_system = GameObject.Find("AdSystem");
        if (ad_system != null)
        {
            // Payload keys are the provider name, placement alias, reward amount as text and an
            // empty additional-data field; for example, amount 50 gives REWARD_AMOUNT "50".
            Dictionary<string, string> val_coin_data_json = new Dictionary<string, string>();
			val_coin_data_json.Add("GC_PROVIDER_NAME", "Tapjoy");
			val_coin_data_json.Add("GC_PLACEMENT_ALIAS", "offer_wall_debug");
			val_coin_data_json.Add("REWARD_AMOUNT", amount.ToString());
			val_coin_data_json.Add("ADDITIONAL_DATA", string.Empty);
            // SendMessage calls the named method on every script on that object;
            // DontRequireReceiver avoids an error when none defines it. The dictionary is
            // serialized with MiniJsonExtensions.to_json first.
            ad_system.SendMessage("incentivized_reward_granted_listener", MiniJsonExtensions.to_json(val_coin_data_json), SendMessageOptions.DontRequireReceiver);
        }
	}
    
	private static void rewarded_chests_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(rewarded_chests_menu);

        // The debug data is nested as source, then chest type, then reward list; this level adds
        // one row per source.
        var debug_rewards_info = MonoBehaviourSingleton<RewardedChestManager>.Instance.debug_get_all_rewards();
        foreach(KeyValuePair<RewardedChestSource, Dictionary<string, List<ChestReward>>> kvp in debug_rewards_info)
        {
            var reward_info = kvp.Value;
            // Source and its chest map are copied into locals so each row's lambda opens its own
            // source.
            var source = kvp.Key;
            menu.insert(kvp.Key.ToString(), () => rewarded_chests_source_sub_menu(source, reward_info));
        }

        menu.insert("Clear all enabled Guarantees", () => { });

        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }
    
    static void rewarded_chests_source_sub_menu(RewardedChestSource source, Dictionary<string, List<ChestReward>> info)
    {
        // The lambda re-calls this builder with the captured source and chest map so a rebuild
        // shows the same source.
        DebugMenuFunction menu = new DebugMenuFunction(() => rewarded_chests_source_sub_menu(source, info), -1f, "rewarded_chests_source_sub_menu");

        foreach(KeyValuePair<string, List<ChestReward>> kvp in info)
        {
            var rewards = kvp.Value;
            var chest_type = kvp.Key;
            // One row per chest type, passing source, chest type and that type's reward list to
            // the chest submenu.
            menu.insert(kvp.Key, () => rewarded_chests_chest_sub_menu(source, chest_type, rewards));
        }

        menu.insert("Skip FTUE Rewards", () => { });

        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    static void rewarded_chests_chest_sub_menu(RewardedChestSource source, string chest_type, List<ChestReward> rewards)
    {
        // The lambda captures the rewards parameter itself, so the reassignment below means a
        // rebuild works on the sorted list.
        DebugMenuFunction menu = new DebugMenuFunction(() => rewarded_chests_chest_sub_menu(source, chest_type, rewards), -1f, "rewarded_chests_chest_sub_menu");

        // Shows a rewarded chest for this source and chest type through the manager.
        menu.insert("Reward Chest", () => MonoBehaviourSingleton<RewardedChestManager>.Instance.show_rewarded_chest(source, chest_type));

        // Sorts by full runtime type name, then by Identifier, so rewards of one type sit together
        // and the loop below emits one header per type.
        rewards = rewards.OrderBy(x => x.GetType().ToString()).ThenBy(x => x.Identifier).ToList();
        // Starting from an empty string guarantees a header before the first reward, since a
        // runtime type name is never empty.
        string lastType = string.Empty;
        foreach (var reward in rewards)
        {
            if (reward.GetType().ToString() != lastType)
            {
                lastType = reward.GetType().ToString();
                // The header strips "ChestReward" from the type name, so a type named
                // FooChestReward shows "---Foo---".
                menu.insert("---" + lastType.Replace("ChestReward", string.Empty) + "---");
            }
            // Each row shows the identifier and whether guaranteed spawning is enabled for it, as
            // reported by the reward itself.
            menu.insert(reward.Identifier + " Enabled: " + reward.debug_is_reward_type_guaranteed_spawn_enabled(reward.Identifier), () => { });
        }
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    private static void sweepstakes_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(sweepstakes_menu);
        
        // While DebugLocked is set, the menu holds only the lock row and returns. Choosing that
        // row sets DebugLocked to false, and its label always reads "DebugLocked: True" because it
        // is built only in this branch.
        if (MonoBehaviourSingleton<SweepstakesClientManager>.Instance.DebugLocked)
        {
            menu.insert("DebugLocked: " + true, () => MonoBehaviourSingleton<SweepstakesClientManager>.Instance.DebugLocked = !true);
            DebugMenuDisplay.Instance.open_sub_menu(menu);
            return;
        }

        // The system and client flags are read-only rows; PromotionType is cycled by the client
        // manager's debug_set_next_promotion_type.
        menu.insert("SystemEnabled: " + Singleton<SweepstakesManager>.Instance.SystemEnabled);
        menu.insert("ClientEnabled: " + MonoBehaviourSingleton<SweepstakesClientManager>.Instance.Enabled);
        menu.insert("PromotionType: " + MonoBehaviourSingleton<SweepstakesClientManager>.Instance.PromotionType, () => MonoBehaviourSingleton<SweepstakesClientManager>.Instance.debug_set_next_promotion_type());
        menu.insert("[Client Only]", sweepstakes_client_menu);
        menu.insert("[Server]", sweepstakes_server_menu);
        // "Show Sweepstakes Dialog" is offered only when ActiveSweepstakes is non-null and
        // non-empty.
        if (MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveSweepstakes != null && MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveSweepstakes.Count > 0)
        {
            menu.insert("Show Sweepstakes Dialog", () => MonoBehaviourSingleton<SweepstakesClientManager>.Instance.show_sweepstakes_dialog());
        }
        menu.insert("Submit Name Dialog", () => MonoBehaviourSingleton<SweepstakesClientManager>.Instance.show_submit_name_dialog());
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

#region Client Only
    #region Sweepstakes Client Menu
    private static void sweepstakes_client_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(sweepstakes_client_menu);

        menu.insert("[Results Debug Data]", sweepstakes_client_results_menu);
        
        // The response table is assigned before get_user_history is called, the same order every
        // request-issuing action in these menus keeps.
        menu.insert("Set UserHistory Debug Data", () =>
        {
            SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_CLIENT_GET_USER_HISTORY_SUCCESS_CLAIM_STATES_HASHTABLE;
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_user_history();
        });
        menu.insert("Clear UserHistory Debug Data", () =>
        {
            SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_GET_USER_HISTORY_NO_DATA_HASHTABLE;
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_user_history();
        });
        // Records the tested type, replaces unit_test_keys and unit_test_names with single pairs
        // built from the affidavit dialog's current email and full name at click time, then sets
        // the verify response table; no request is issued here.
        menu.insert("Set Verify Info Response: VerifyEmail", () =>
        {
            m_tested_type = SweepstakesTestedType.VerifyEmail;
            SweepstakesManager.unit_test_keys = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("hash_1", DialogSweepstakesWinnerAffidavit.CurrentEmail) };
            SweepstakesManager.unit_test_names = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("name_1", DialogSweepstakesWinnerAffidavit.CurrentFullName) };
            SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_VERIFY_PERSONAL_INFO_NOT_VERIFIED_EMAIL_HASHTABLE;
        });
        // Same sequence as the VerifyEmail row, with ClaimPrize recorded and the
        // verified-under-limit table.
        menu.insert("Set Verify Info Response: ClaimPrize", () =>
        {
            m_tested_type = SweepstakesTestedType.ClaimPrize;
            SweepstakesManager.unit_test_keys = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("hash_1", DialogSweepstakesWinnerAffidavit.CurrentEmail) };
            SweepstakesManager.unit_test_names = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("name_1", DialogSweepstakesWinnerAffidavit.CurrentFullName) };
            SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_VERIFY_PERSONAL_INFO_VERIFIED_UNDER_LIMIT_HASHTABLE;
        });
        // Same sequence again, with NeedsW9 recorded and the table for verified over the limit
        // with tax info needed.
        menu.insert("Set Verify Info Response: Needs W9", () =>
        {
            m_tested_type = SweepstakesTestedType.NeedsW9;
            SweepstakesManager.unit_test_keys = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("hash_1", DialogSweepstakesWinnerAffidavit.CurrentEmail) };
            SweepstakesManager.unit_test_names = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("name_1", DialogSweepstakesWinnerAffidavit.CurrentFullName) };
            SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_VERIFY_PERSONAL_INFO_VERIFIED_OVER_LIMIT_NEEDS_TAX_INFO_HASHTABLE;
        });
        // Chooses the success table that matches m_tested_type: VerifyEmail gives submit personal
        // info, ClaimPrize gives claim reward, NeedsW9 gives request tax info. With None nothing
        // is assigned.
        menu.insert("Set Submit Info Response: Success", () =>
        {
            if (m_tested_type == SweepstakesTestedType.VerifyEmail)
            {
                SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_SUBMIT_PERSONAL_INFO_SUCCESS_HASHTABLE;
            }
            else if (m_tested_type == SweepstakesTestedType.ClaimPrize)
            {
                SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_CLAIM_REWARD_SUCCESS_HASHTABLE;
            }
            else if (m_tested_type == SweepstakesTestedType.NeedsW9)
            {
                SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_REQUEST_TAX_INFO_SUCCESS_HASHTABLE;
            }
        });
        
        // With active sweepstakes the menu lists each one plus the claim-entry data row; otherwise
        // it offers loading the debug list of active sweepstakes instead.
        if (MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveSweepstakes != null && MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveSweepstakes.Count > 0)
        {
            for(int i = 0; i < MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveSweepstakes.Count; ++i)
            {
                // Copied into a loop-local so each lambda keeps its own element; capturing i
                // instead would see its final value when the row is chosen.
                var sweepstake = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveSweepstakes[i];
                menu.insert(string.Format("[{0}|{1}]", sweepstake.Type, sweepstake.Name), () => specific_sweepstakes_menu(sweepstake));
            }
            menu.insert("Set Claim Entry Debug Data", () =>
            {
                SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_CLAIM_ENTRY_MULTIPLE_HASHTABLE;
            });
        }
        else
        {
            // Sets the active sweepstakes table, attaches the first listener of the Give Entries
            // chain, then makes the request, so the first message after this starts the sequence
            // of table swaps.
            menu.insert("Set Sweepstakes Debug Data", () =>
            {
                SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_GET_ACTIVE_SWEEPSTAKES_HASHTABLE;
                SweepstakesApiRelay.on_message_received_event += on_message_received_first_success_listener;
                Singleton<SweepstakesManager>.Instance.get_active_sweepstakes();
            });
        }
        // Switches to the none-available table and refetches through the client manager, which
        // empties the list under this setup.
        menu.insert("Clear Sweepstakes Debug Data", () =>
        {
            SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_GET_ACTIVE_SWEEPSTAKES_NONE_AVAILABLE_HASHTABLE;
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_sweepstakes();
        });
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }
    
    private static void sweepstakes_client_results_menu()
    {
		DebugMenuFunction menu = new DebugMenuFunction(sweepstakes_client_results_menu);
        
        // ActiveResults is only checked for null; an empty list simply adds no result rows.
        if (MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveResults != null)
        {
            for(int i = 0; i < MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveResults.Count; ++i)
            {
                var results = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveResults[i];
                menu.insert(string.Format("[Results: {0}]", results.Type), () => specific_sweepstakes_results_menu(results));
            }
        }
        
        // Each results preset sets its table, deletes the viewed-result keys for the GUIDs in that
        // table, sets the forced win tier (null here, a tier name in the others), then requests
        // results. delete_viewed_results_keys reads UnitTestResponseData, so the assignment must
        // come first.
        menu.insert("Set Results Data (Not Winner)", () =>
        {
            SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_CLIENT_GET_RESULTS_NOT_WINNER_HASHTABLE;
            delete_viewed_results_keys();
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.debug_set_forced_win_tier_identifier(null);
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_sweepstakes_results();
        });
        menu.insert("Set Results Data (1st Winner)", () =>
        {
            SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_CLIENT_GET_RESULTS_1ST_WINNER_HASHTABLE;
            delete_viewed_results_keys();
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.debug_set_forced_win_tier_identifier("Grand Prize");
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_sweepstakes_results();
        });
        menu.insert("Set Results Data (2nd Winner)", () =>
        {
            SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_CLIENT_GET_RESULTS_2ND_WINNER_HASHTABLE;
            delete_viewed_results_keys();
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.debug_set_forced_win_tier_identifier("2nd Place");
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_sweepstakes_results();
        });
        menu.insert("Set Results Data (3rd Winner)", () =>
        {
            SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_CLIENT_GET_RESULTS_3RD_WINNER_HASHTABLE;
            delete_viewed_results_keys();
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.debug_set_forced_win_tier_identifier("3rd Place");
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_sweepstakes_results();
        });
        menu.insert("Set Results Data (Honorable Mention)", () =>
        {
            SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_CLIENT_GET_RESULTS_HM_WINNER_HASHTABLE;
            delete_viewed_results_keys();
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.debug_set_forced_win_tier_identifier("Honorable Mention");
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_sweepstakes_results();
        });
        menu.insert("Set Results Data (Consolation)", () =>
        {
            SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_CLIENT_GET_RESULTS_CON_WINNER_HASHTABLE;
            delete_viewed_results_keys();
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.debug_set_forced_win_tier_identifier("Consolation");
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_sweepstakes_results();
        });
        // Switches to the no-data table and refetches; the forced win tier and the viewed-result
        // keys are left as they are.
        menu.insert("Clear Results Debug Data", () =>
        {
            SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_GET_PENDING_RESULTS_NO_DATA_HASHTABLE;
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_sweepstakes_results();
        });
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }

    /// <summary>
    /// Clears the saved "viewed" marker for every result in the current response table.
    /// </summary>
    private static void delete_viewed_results_keys()
    {
        // Expects UnitTestResponseData to be a Dictionary<string, object> whose "data" dictionary
        // holds a "results" list of dictionaries, each with "sweepstakes_guid". The cast throws
        // InvalidCastException and a missing key throws KeyNotFoundException if the table has
        // another shape.
        var data = ((Dictionary<string, object>)SweepstakesApiRelay.UnitTestResponseData)["data"] as Dictionary<string, object>;
        var results_data = data["results"] as List<object>;
        for (int i = 0; i < results_data.Count; i++)
        {
            var sweepstake_data = results_data[i] as Dictionary<string, object>;
            var sweepstake_guid = sweepstake_data["sweepstakes_guid"] as string;
            // A GUID "abc" gives the save key "Sweepstakes.ViewedResult.abc".
            SaveSystemHelper.delete_key(string.Format("Sweepstakes.ViewedResult.{0}", sweepstake_guid));
        }
    }

    #endregion
#endregion

#region Server Only
    #region Sweepstakes Server Menu
    private static void sweepstakes_server_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(sweepstakes_server_menu);
        
        menu.insert("[Create Sweepstakes]", sweepstakes_create_menu);

        // Results are listed first, then active sweepstakes, each opened with use_server set so
        // the server-side rows appear.
        if (MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveResults != null)
        {
            for(int i = 0; i < MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveResults.Count; ++i)
            {
                var results = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveResults[i];
                // Result rows are numbered from 0 using i at build time, for example "[0 Results:
                // type]"; the lambda captures results, not i.
                menu.insert(string.Format("[{0} Results: {1}]", i, results.Type), () => specific_sweepstakes_results_menu(results, use_server: true));
            }
        }
        
        if (MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveSweepstakes != null && MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveSweepstakes.Count > 0)
        {
            for(int i = 0; i < MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveSweepstakes.Count; ++i)
            {
                var sweepstake = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveSweepstakes[i];
                // Sweepstake rows are numbered from 1, so the first reads "[1 type|name]".
                menu.insert(string.Format("[{0} {1}|{2}]", i + 1, sweepstake.Type, sweepstake.Name), () => specific_sweepstakes_menu(sweepstake, use_server: true));
            }
        }
        
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }
    
    private static void sweepstakes_create_menu()
    {
        DebugMenuFunction menu = new DebugMenuFunction(sweepstakes_create_menu);
        menu.insert("Daily", () => { });
        menu.insert("Weekly", () => { });
        menu.insert("Fast Daily", () => { });
        menu.insert("Fast Weekly", () => { });
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }
    #endregion
    
    #region Give Entries
    /// <summary>
    /// First link of the chain started by "Set Sweepstakes Debug Data": it detaches itself, sets
    /// the promotion info table and attaches the second link. Detaching before attaching the next
    /// means each link handles exactly one message; the message itself is not read.
    /// </summary>
    static void on_message_received_first_success_listener(NetworkMessage message)
    {
        SweepstakesApiRelay.on_message_received_event -= on_message_received_first_success_listener;
        SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_CLIENT_GET_PROMOTION_INFO_HASHTABLE;
        SweepstakesApiRelay.on_message_received_event += on_message_received_second_success_listener;
    }

    /// <summary>
    /// Second link: detaches itself, sets the user info table and attaches the third.
    /// </summary>
    static void on_message_received_second_success_listener(NetworkMessage message)
    {
        SweepstakesApiRelay.on_message_received_event -= on_message_received_second_success_listener;
        SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_GET_USER_INFO_HASHTABLE;
        SweepstakesApiRelay.on_message_received_event += on_message_received_third_success_listener;
    }

    /// <summary>
    /// Last link: detaches itself and sets the available entries table without attaching anything,
    /// so the chain ends and that table stays set for later requests.
    /// </summary>
    static void on_message_received_third_success_listener(NetworkMessage message)
    {
        SweepstakesApiRelay.on_message_received_event -= on_message_received_third_success_listener;
        SweepstakesApiRelay.UnitTestResponseData = CyleBex.Sweepstakes.SweepstakesUnitTestTables.TEST_CLIENT_GET_AVAILABLE_ENTRIES_HASHTABLE;
    }
    #endregion
    
    private static void specific_sweepstakes_menu(CyleBex.Sweepstakes.Sweepstake sweepstake, bool use_server = false)
    {   
		// The lambda re-calls this builder with the captured sweepstake and flag so a rebuild
		// keeps the same view and mode.
		DebugMenuFunction menu = new DebugMenuFunction(() => specific_sweepstakes_menu(sweepstake, use_server), -1f, "specific_sweepstakes_menu");
        menu.insert("Title: " + sweepstake.Name);
        menu.insert("SWGUID: " + sweepstake.SweepstakeGUID);
        menu.insert("StartDate: " + sweepstake.StartDate);
        menu.insert("EndDate: " + sweepstake.EndDate);
        menu.insert("Type: " + sweepstake.Type);
        menu.insert("EntryCount: " + sweepstake.CurrentEntryCount);
        menu.insert("MaxEntries: " + sweepstake.MaxEntries);
        if (use_server)
        {
            menu.insert(SEPARATOR);
            // Uses the first available entry's award count, or 10 if AvailableEntries is null or
            // empty; for example, a first entry awarding 25 shows "Award 25 Entries".
            int entries_to_award = sweepstake.AvailableEntries != null && sweepstake.AvailableEntries.Count > 0 ? sweepstake.AvailableEntries[0].NumEntriesAwarded : 10;
            menu.insert(string.Format("Award {0} Entries", entries_to_award), () => { });
            menu.insert("Award Max Entries", () => { });
            // Attaches the finish listener to DebugCalculateResults, so results are refetched when
            // the calculation reports it has ended.
            menu.insert("Calculate Results", () => { CyleBex.Sweepstakes.DebugCalculateResults.on_end_sweepstakes_finished_event += on_end_sweepstakes_finished_listener; });
            menu.insert("Remove Sweepstakes", () => { });
        }
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }
    
    /// <summary>
    /// Detaches itself first so it runs once per attachment, then refetches results whatever
    /// error_code was reported.
    /// </summary>
    private static void on_end_sweepstakes_finished_listener(SweepstakesApiRelay.ErrorCode error_code)
    {
        CyleBex.Sweepstakes.DebugCalculateResults.on_end_sweepstakes_finished_event -= on_end_sweepstakes_finished_listener;
        MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_sweepstakes_results();
    }
    
    private static void specific_sweepstakes_results_menu(CyleBex.Sweepstakes.SweepstakesResultInfo results, bool use_server = false)
    {
		// The lambda re-calls this builder with the captured results and flag so a rebuild keeps
		// the same results and mode.
		DebugMenuFunction menu = new DebugMenuFunction(() => specific_sweepstakes_results_menu(results, use_server), -1f, "specific_sweepstakes_results_menu");
        menu.insert("Type: " + results.Type);
        menu.insert("SWGuid: " + results.SweepstakeGUID);
        menu.insert("DrawingDate: " + results.EndDate);
        
        // One row per reward tier; the tier is copied into a loop-local so each row opens its own
        // tier.
        for (int i = 0; i < results.RewardTiers.Count; ++i)
        {
            CyleBex.Sweepstakes.RewardTierInfo tier = results.RewardTiers[i];
            menu.insert("[Tier: " + tier.TierIdentifier + "]", () => specific_sweepstakes_reward_tier(tier));
        }
        if (use_server)
        {
            // Looks for the active sweepstake with the same GUID; when none matches, the results'
            // own reward tiers are used instead.
            var matching_sweepstake = Singleton<SweepstakesManager>.Instance.CurrentActiveSweepstakes.FirstOrDefault(x => x.SweepstakeGUID == results.SweepstakeGUID);
            List<CyleBex.Sweepstakes.RewardTierInfo> tiers = matching_sweepstake != null ? matching_sweepstake.RewardTiers : results.RewardTiers;
            foreach(CyleBex.Sweepstakes.RewardTierInfo tier in tiers)
            {
                menu.insert("Force " + tier.TierIdentifier, () => { });
            }
        }
        menu.insert("End Sweepstakes", () => { });
        // Opens the results dialog for this result entry through the client manager.
        menu.insert("Show Results Dialog", () => MonoBehaviourSingleton<SweepstakesClientManager>.Instance.show_results_dialog(results));
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }
    
    static void specific_sweepstakes_reward_tier(CyleBex.Sweepstakes.RewardTierInfo tier)
    {
		DebugMenuFunction menu = new DebugMenuFunction(() => specific_sweepstakes_reward_tier(tier), -1f, "specific_sweepstakes_reward_tier");
        // Shows the tier number, identifier and winner count, then one row per reward and one per
        // winner name; empty lists add no rows.
        menu.insert("Tier: " + tier.Tier);
        menu.insert("TierID: " + tier.TierIdentifier);
        menu.insert("#Winners: " + tier.NumWinners);
        
        for (int i = 0; i < tier.Rewards.Count; ++i)
        {
            CyleBex.Sweepstakes.RewardInfo rewardInfo = tier.Rewards[i];
            menu.insert("Reward: " + rewardInfo.RewardType + " " + rewardInfo.RewardAmount);
        }
        
        for (int i = 0; i < tier.Winners.Count; ++i)
        {
            string winner_name = tier.Winners[i];
            menu.insert("Winner: " + winner_name);
        }
        DebugMenuDisplay.Instance.open_sub_menu(menu);
    }
#endregion
}
