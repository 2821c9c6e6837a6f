/*
 * Builds the "[Machine]" debug menu and its nested submenus, which show machine, item,
 * slot-machine and full-moon state and let a tester trigger effects or flip gravity and physics.
 * Every menu method creates a DebugMenuFunction, inserts labelled entries with optional callbacks,
 * and hands it to DebugMenuDisplay.Instance.open_sub_menu; entries that lead further simply name
 * another menu method. Jackpot and Haunted entries appear only when Platforms reports that
 * platform. The gravity and physics toggles share static state: a flag chosen when the menu is
 * built, and a saved value that the matching "Off" entry restores.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[DebugMenuMainFunctionClass]
public static class DebugMenuOptionsMachine
{
	/// <summary>
	/// Holds Physics.gravity from the moment gravity was switched off; it is read back only by the
	/// "Gravity: Off" entry, which appears only after that save.
	/// </summary>
	private static Vector3 s_previous_gravity;
	/// <summary>
	/// Holds Time.fixedDeltaTime from before physics was paused, so that "Physics: Off" puts back
	/// the real timestep rather than a default.
	/// </summary>
	private static float s_previous_fixed_delta_time;

	[DebugMenuMainFunction("[Machine]")]
	private static void debug_menu_items()
	{
		// The menu is given this method as its builder, so reopening it runs this code again and
		// reads the current flag values.
		var menu = new DebugMenuFunction(debug_menu_items);
		menu.insert("[Machine Info]", machine_info_menu);

		// Platform entries are chosen here, at build time, so switching platform needs a rebuild
		// of the menu to change which entries are listed.
		if (Platforms.IsJackpot)
		{
			menu.insert("[Slot Machine]", jackpot_slots_menu);
			menu.insert("[Lights]", jackpot_lights_menu);
			menu.insert("Jackpot Effect", delegate { MonoBehaviourSingleton<JackpotEffect>.Instance.activate(true); });
		}
		else if (Platforms.IsHaunted)
		{
			menu.insert("[Full Moon]", full_moon_menu);
		}

		menu.insert("Coin Wave", delegate { MonoBehaviourSingleton<CoinEffectWave>.Instance.activate(); });
		menu.insert("Activate Flush Walls", delegate { MachineProxy.CurrentMachine.activate_flush_surface(true); });
		menu.insert("Deactivate Flush Walls", delegate { MachineProxy.CurrentMachine.activate_flush_surface(false); });
		menu.insert("Disable Plow", delegate { if (MachineProxy.CurrentMachine != null) MachineProxy.CurrentMachine.Plow.disable(); });
		menu.insert("Enable Plow", delegate { if (MachineProxy.CurrentMachine != null) MachineProxy.CurrentMachine.Plow.enable(); });

		// Labels show the state as of this build: "Gravity: On" means gravity is active now, and
		// picking it turns gravity off.
		if (s_is_gravity_on)
		{
			menu.insert(string.Format("Gravity: On"), delegate
				{
					s_is_gravity_on = false;
					// The current gravity is saved before zeroing, so a custom gravity set
					// elsewhere comes back on re-enable instead of being replaced by Unity's
					// default.
					s_previous_gravity = Physics.gravity;
					Physics.gravity = Vector3.zero;
				});
		}
		else
		{
			menu.insert(string.Format("Gravity: Off"), delegate
				{
					s_is_gravity_on = true;
					Physics.gravity = s_previous_gravity;
				});
		}

		if (s_is_physics_on)
		{
			menu.insert(string.Format("Physics: On"), delegate
				{
					s_is_physics_on = false;
					s_previous_fixed_delta_time = Time.fixedDeltaTime;
					// A fixed timestep of a billion seconds means a fixed update step is in effect
					// never due again, so rigidbody simulation freezes while rendering and Update
					// keep running.
					Time.fixedDeltaTime = 1000000000.0f;
				});
		}
		else
		{
			menu.insert(string.Format("Physics: Off"), delegate
				{
					s_is_physics_on = true;
					// This branch is only built while s_is_physics_on is false, and that happens
					// only after the save above, so the restored timestep is a real earlier value.
					Time.fixedDeltaTime = s_previous_fixed_delta_time;
				});
		}

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}
	
	private static void machine_info_menu()
	{
		var menu = new DebugMenuFunction(machine_info_menu);

		menu.insert("[Current Item Info]", machine_on_field_item_info_menu);

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void machine_on_field_item_info_menu()
	{
		var menu = new DebugMenuFunction(machine_on_field_item_info_menu);
		// Each count below filters this same collection by SystemId and, for coins, by GroupId;
		// "Basic" is the only group that is split into basic and special coins.
		var collectables_on_field = MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField;

		menu.insert("Total Items: " + MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count());
		menu.insert("Total Prizes: " + collectables_on_field.Where(x => x.SystemId == "Prize").Count());
		menu.insert("Total Seasonal Prizes: " + collectables_on_field.Where(x => x.SystemId == "SeasonalPrize").Count());
		menu.insert("Total Puzzles: " + collectables_on_field.Where(x => x.SystemId == "Puzzle").Count());
		menu.insert("Total Special Coins: " + collectables_on_field.Where(x => x.SystemId == "Coin" && x.GroupId != "Basic").Count());
		menu.insert("Total Basic Coins: " + collectables_on_field.Where(x => x.SystemId == "Coin" && x.GroupId == "Basic").Count());

		// Entries with SystemId "Coin" are cast to Coin so that GroupId and ItemId can be read for
		// the per-group breakdown that follows.
		List<Coin> coins = collectables_on_field.Where(x => x.SystemId == "Coin").Select(y => (Coin)y).ToList();
		Dictionary<string, int> coin_count_groups = new Dictionary<string, int>();
		for (int i = 0; i < coins.Count; ++i)
		{
			Coin coin = coins[i];
			if (coin != null)
			{
				string group_id = coin.GroupId;
				// Basic coins are split further by item: GroupId "Basic" with an empty ItemId
				// gives the key "Basic_Mesh", while ItemId "X" gives "Basic_X". Other groups are
				// counted under their GroupId alone.
				if (coin.GroupId == "Basic")
				{
					group_id += "_" + (string.IsNullOrEmpty(coin.ItemId) ? "Mesh" : coin.ItemId);
				}

				// A key is set to 1 when first seen and increased after that; for example, three
				// basic coins with no ItemId give "Total Basic_Mesh: 3".
				if (coin_count_groups.ContainsKey(group_id))
				{
					coin_count_groups[group_id]++;
				}
				else
				{
					coin_count_groups[group_id] = 1;
				}
			}
		}

		// Lines are listed in the dictionary's enumeration order, so their order is not sorted by
		// key or by count.
		foreach (var kvp in coin_count_groups)
		{
			menu.insert("Total " + kvp.Key + ": " + kvp.Value);
		}

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}
	#region Jackpot only
	private static void jackpot_lights_menu()
	{
		var menu = new DebugMenuFunction(jackpot_lights_menu);
		// Each entry plays one light sequence and passes SlotMachineLightsType.Invalid as the
		// second argument.
		menu.insert("Celebration Small", () => MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.CelebrationSmall, SlotMachineLightsType.Invalid));
		menu.insert("Celebration medium", () => MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.CelebrationMedium, SlotMachineLightsType.Invalid));
		menu.insert("Celebration large", () => MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.CelebrationLarge, SlotMachineLightsType.Invalid));
		menu.insert("Idle", () => MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.Idle, SlotMachineLightsType.Invalid));
		menu.insert("Spinning", () => MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.Spinning, SlotMachineLightsType.Invalid));
		menu.insert("Slot Machine In", () => MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.MainToSlotMachine, SlotMachineLightsType.Invalid));
		menu.insert("Slot Machine Out", () => MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.SlotMachineToMain, SlotMachineLightsType.Invalid));

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}
	private static void jackpot_slots_menu()
	{
		var menu = new DebugMenuFunction(jackpot_slots_menu);
		menu.insert("Force Free Spins", () => {});
		menu.insert("Clear Queued Spins", () => {});
		// Adds spins to the slot machine singleton; the two entries differ only in the count
		// passed.
		menu.insert("+1 Spins", () => MonoBehaviourSingleton<JackpotSlotMachine>.Instance.add_spins(1));
		menu.insert("+5 Spins", () => MonoBehaviourSingleton<JackpotSlotMachine>.Instance.add_spins(5));
		// Starts a four-step wizard: zoom-in, zoom-out, end type, then payout. Each step captures
		// the choices made so far and passes them to the next step's method.
		menu.insert("[Spin Custom]", jackpot_camera_zoom_in_type_selection_menu);
		menu.insert("[Values]", jackpot_slot_machine_values_menu);
		menu.insert("[Payouts]", jackpot_slot_machine_payouts_menu);
		menu.insert("[Jackpot Letters]", jackpot_letters_menu);

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}
	private static void jackpot_camera_zoom_in_type_selection_menu()
	{
		var menu = new DebugMenuFunction(jackpot_camera_zoom_in_type_selection_menu);
		menu.insert("Select Zoom In");
		menu.insert("Normal", () => jackpot_camera_zoom_out_type_selection_menu(SlotMachineZoomInType.Default));
		menu.insert("Anticipation", () => jackpot_camera_zoom_out_type_selection_menu(SlotMachineZoomInType.Anticipation));

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void jackpot_camera_zoom_out_type_selection_menu(SlotMachineZoomInType zoom_in_type)
	{
		// The builder lambda captures zoom_in_type, so a rebuild of this step keeps the earlier
		// choice; the string names the menu since a lambda has no method name to show.
		var menu = new DebugMenuFunction(() => jackpot_camera_zoom_out_type_selection_menu(zoom_in_type), -1, "jackpot_camera_zoom_out_type_selection_menu");
		menu.insert("Select Zoom Out");
		menu.insert("Normal", () => jackpot_spin_end_type_selection_menu(zoom_in_type, SlotMachineZoomOutType.Default));
		menu.insert("Snap", () => jackpot_spin_end_type_selection_menu(zoom_in_type, SlotMachineZoomOutType.Snap));

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void jackpot_spin_end_type_selection_menu(SlotMachineZoomInType zoom_in_type, SlotMachineZoomOutType zoom_out_type)
	{
		var menu = new DebugMenuFunction(() => jackpot_spin_end_type_selection_menu(zoom_in_type, zoom_out_type), -1, "jackpot_spin_end_type_selection_menu");
		menu.insert("Select End Type");
		// Only an anticipation zoom-in offers the two anticipation end types; any other zoom-in
		// offers just the default end.
		if (zoom_in_type == SlotMachineZoomInType.Anticipation)
		{
			menu.insert("Anticipation 1", () => jackpot_payout_selection_menu(zoom_in_type, zoom_out_type, SlotMachineAnimationEndType.Anticipation01));
			menu.insert("Anticipation 2", () => jackpot_payout_selection_menu(zoom_in_type, zoom_out_type, SlotMachineAnimationEndType.Anticipation02));
		}
		else
		{
			menu.insert("Normal", () => jackpot_payout_selection_menu(zoom_in_type, zoom_out_type, SlotMachineAnimationEndType.Default));
		}

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void jackpot_payout_selection_menu(SlotMachineZoomInType zoom_in_type, SlotMachineZoomOutType zoom_out_type, SlotMachineAnimationEndType end_type)
	{
		var menu = new DebugMenuFunction(() => jackpot_payout_selection_menu(zoom_in_type, zoom_out_type, end_type), -1, "jackpot_payout_selection_menu");
		menu.insert("Select Payout");
		JackpotSlotMachinePayout[] payouts = MonoBehaviourSingleton<JackpotSlotMachine>.Instance.Payouts;
		// Payouts are walked from the last index to the first, so they are listed in reverse array
		// order; entries with a null or empty ID are left out.
		for (int i =  payouts.Length - 1; i >= 0; --i)
		{
			var payout = payouts[i];
			if (!string.IsNullOrEmpty(payout.LeanplumID))
			{
				menu.insert(payout.LeanplumID, () => {});
			}
		}

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}
	private static void jackpot_slot_machine_values_menu()
	{
		// This menu reads live slot-machine statistics; rates and the win average use two decimal
		// places, and the other values use their default string form.
		var menu = new DebugMenuFunction(jackpot_slot_machine_values_menu, 0.5f);
		menu.insert("Spins: " + MonoBehaviourSingleton<JackpotSlotMachine>.Instance.SpinCount);
		menu.insert("Wins: " + MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinningSpinCount);

		menu.insert("Win%: " + MonoBehaviourSingleton<JackpotSlotMachine>.Instance.LastWinPercentageCalibration.ToString("0.00"));
		menu.insert("DesWin%: " + MonoBehaviourSingleton<JackpotSlotMachine>.Instance.DesiredWinPercentage.ToString("0.00"));
		menu.insert("Actual Win%: " + MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinPercentage.ToString("0.00"));

		menu.insert("WinValAvg: " + MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinValueAverage.ToString("0.00"));
		menu.insert("DesWinValAvg: " + MonoBehaviourSingleton<JackpotSlotMachine>.Instance.DesiredWinValueAverage);
		menu.insert("WinValMod: " + MonoBehaviourSingleton<JackpotSlotMachine>.Instance.LastWinValueModifier);

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void jackpot_slot_machine_payouts_menu()
	{
		var menu = new DebugMenuFunction(jackpot_slot_machine_payouts_menu);
		menu.insert("[Specific Payout]", jackpot_slot_machine_payouts_list_menu);
		menu.insert("[Weights]", jackpot_slot_machine_payout_weights_menu);
		menu.insert("[WinValues]", jackpot_slot_machine_payout_win_values_menu);

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void jackpot_slot_machine_payouts_list_menu()
	{
		var menu = new DebugMenuFunction(jackpot_slot_machine_payouts_list_menu);
		// Only payouts with a non-empty ID are listed, and each entry captures its own payout for
		// the detail menu it opens.
		for (int i = 0; i < MonoBehaviourSingleton<JackpotSlotMachine>.Instance.Payouts.Length; ++i)
		{
			var payout = MonoBehaviourSingleton<JackpotSlotMachine>.Instance.Payouts[i];
			if (!string.IsNullOrEmpty(payout.LeanplumID))
			{
				menu.insert("[" + payout.LeanplumID + "]", () => jackpot_slot_machine_payouts_specifics_menu(payout));
			}
		}

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void jackpot_slot_machine_payouts_specifics_menu(JackpotSlotMachinePayout payout)
	{
		// The builder captures the payout object, so a rebuild shows that payout's WinValue and
		// Weight as they are at that moment.
		var menu = new DebugMenuFunction(() => jackpot_slot_machine_payouts_specifics_menu(payout), -1, "jackpot_slot_machine_payouts_specifics_menu");
		menu.insert(payout.LeanplumID);
		menu.insert("WinValue: " + payout.WinValue);
		menu.insert("Weight: " + payout.Weight);
		
		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void jackpot_slot_machine_payout_weights_menu()
	{
		var menu = new DebugMenuFunction(jackpot_slot_machine_payout_weights_menu);
		// Lists one line per payout with a non-empty ID, in array order, with its weight; the
		// win-values menu below follows the same pattern for WinValue.
		foreach (var payout in MonoBehaviourSingleton<JackpotSlotMachine>.Instance.Payouts)
		{
			if (!string.IsNullOrEmpty(payout.LeanplumID))
			{
				menu.insert(payout.LeanplumID + ": " + payout.Weight);
			}
		}

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void jackpot_slot_machine_payout_win_values_menu()
	{
		var menu = new DebugMenuFunction(jackpot_slot_machine_payout_win_values_menu);
		foreach (var payout in MonoBehaviourSingleton<JackpotSlotMachine>.Instance.Payouts)
		{
			if (!string.IsNullOrEmpty(payout.LeanplumID))
			{
				menu.insert(payout.LeanplumID + ": " + payout.WinValue);
			}
		}

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}
	
	private static void jackpot_letters_menu()
	{
		// Shows the letter manager's next letter, its cooldown, whether a letter is on the field,
		// and whether the slot machine has any letter spin result queued.
		var menu = new DebugMenuFunction(jackpot_letters_menu, 1);
		menu.insert("Next: " + MonoBehaviourSingleton<JackpotLetterManager>.Instance.NextLetter);
		menu.insert("Countdown: " + MonoBehaviourSingleton<JackpotLetterManager>.Instance.Cooldown);
		menu.insert("Field? " + (MonoBehaviourSingleton<JackpotLetterManager>.Instance.IsLetterInField ? "Yes" : "No"));
		menu.insert("Queued? " + (MonoBehaviourSingleton<JackpotSlotMachine>.Instance.is_any_letter_spin_result_queued() ? "Yes" : "No"));
		menu.insert("Skip Cooldown", () => {});

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}
	#endregion
	#region Haunted only
	private static void full_moon_menu()
	{
		var menu = new DebugMenuFunction(full_moon_menu);
		menu.insert("+30 Seconds Full Moon", () => MonoBehaviourSingleton<FullMoonMode>.Instance.add_full_moon_time(30));
		// The label shows the near-miss display flag as it was at build time; the callback inverts
		// the live field and confirms with a status message, and the label only updates once the
		// menu is rebuilt.
		menu.insert("Near Miss Debug Display : " + (MonoBehaviourSingleton<FullMoonMode>.Instance.m_near_miss_display_result ? "On" : "Off"),
			() =>
			{
				MonoBehaviourSingleton<FullMoonMode>.Instance.m_near_miss_display_result = !MonoBehaviourSingleton<FullMoonMode>.Instance.m_near_miss_display_result;
				StatusMessage.show_message("FMNM Debug Messages Toggled", 3.0f, false, false);
			});

		// One entry is added per key in the shared static toggle dictionary; the value change
		// happens later inside the entry's callback, so the dictionary is not written during this
		// loop.
		foreach (var which_toggle in FullMoonMode.NEAR_MISS_DEBUG_TOGGLES)
		{
			full_moon_near_miss_debug_option(menu, which_toggle.Key);
		}

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}
	/// <summary>
	/// Takes the toggle key as a parameter, so each callback captures its own key and flips only
	/// that entry in FullMoonMode.NEAR_MISS_DEBUG_TOGGLES.
	/// </summary>
	private static void full_moon_near_miss_debug_option(DebugMenuFunction menu, string which_toggle)
	{
		menu.insert("Check " + which_toggle + " : " + (FullMoonMode.NEAR_MISS_DEBUG_TOGGLES[which_toggle] ? "On" : "Off"), () =>
		{
			FullMoonMode.NEAR_MISS_DEBUG_TOGGLES[which_toggle] = !FullMoonMode.NEAR_MISS_DEBUG_TOGGLES[which_toggle];
		});
	}
	#endregion

	/// <summary>
	/// Both flags start true, so the first build shows "On" entries whose callbacks save the
	/// current gravity or timestep before changing it.
	/// </summary>
	private static bool s_is_gravity_on = true;
	private static bool s_is_physics_on = true;
}
