/*
 * Builds the "[UI]" section of the debug menu as a tree of sub-menus that inspect and trigger UI
 * features. Each menu method creates a DebugMenuFunction, passing itself (or a lambda that calls
 * it again with the same arguments) to the constructor. It then inserts labeled rows and hands the
 * menu to DebugMenuDisplay.Instance.open_sub_menu. Rows inserted without an action act as
 * read-only status lines, so every menu shows a snapshot of live state taken when it was built,
 * such as toast timers, welcome-back placements and the not-enough-currency dialog. Colored labels
 * mark conditions that currently pass, fail or are not met.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[DebugMenuMainFunctionClass]
public static class DebugMenuOptionsUI
{
    /// <summary>
    /// Prefix for heading rows that split a menu into sections.
    /// </summary>
    private const string SEPARATOR = "-----";
    private const string COLOR_ACTIVE = "#92CD00";
    private const string COLOR_INACTIVE = "#CD2900";
    /// <summary>
    /// Wraps labels of bonus tests and welcome-back placements whose show conditions currently
    /// fail.
    /// </summary>
    private const string COLOR_GREYED_OUT = "#b4b4b4";

    [DebugMenuMainFunction("[UI]", 5)]
    private static void debug_menu_items()
    {
        // The menu is given this method itself, the same pattern every sub-menu below follows.
        var debug_menu = new DebugMenuFunction(debug_menu_items);
        debug_menu.insert("[Jackpot Plaque]", jackpot_plaque_menu, -1, new List<string> { "Machine,Jackpot" });
        debug_menu.insert("[Toasts]", ui_toasts_menu);
        debug_menu.insert("[Welcome Back]", welcome_back_menu);
        debug_menu.insert("[Not Enough Currency]", not_enough_currency_menu);

        // Pulse Coin Counter
        debug_menu.insert("Pulse Coin Counter", () => DisplayValueManager.pulse_coin_counter());

        // Internal Banner
        debug_menu.insert("Draw Internal Banner", () => CoroutineManager.Instance.start_coroutine(new object(), "show_debug_internal_banner", InternalBanner.debug_display_placeholder_banner(Resources.Load("AdBanners/BannerAtlas1", typeof(Texture)) as Texture)));
        debug_menu.insert("Rate Us", () =>
        {
        });

        // NEW PRIZELINE DIALOG
        debug_menu.insert("New Prize Line Dialog", () =>
        {
            // Set all collection's FeaturedNewPrizeLineDialogEnabled to true.
            System.Array.ForEach(MonoBehaviourSingleton<CollectionsManager>.Instance.Collections, x => x.FeaturedNewPrizeLineDialogEnabled = true);

            // Runs after the flag has been set on every collection, so the attempt sees all of
            // them enabled.
            MonoBehaviourSingleton<CollectionsManagerUI>.Instance.try_show_new_prizeline_dialog();
        });

        // Opening happens last, after all rows are inserted, so the displayed menu contains every
        // entry.
        DebugMenuDisplay.Instance.open_sub_menu(debug_menu);
    }

    #region Jackpot Plaque

    private static void jackpot_plaque_menu()
    {
        var debug_menu = new DebugMenuFunction(jackpot_plaque_menu);

        // One row per index 0 through 6; the single-letter labels are just row names passed to
        // insert.
        debug_menu.insert("J", () => MonoBehaviourSingleton<JackpotPlaque>.Instance.show(0));
        debug_menu.insert("A", () => MonoBehaviourSingleton<JackpotPlaque>.Instance.show(1));
        debug_menu.insert("C", () => MonoBehaviourSingleton<JackpotPlaque>.Instance.show(2));
        debug_menu.insert("K", () => MonoBehaviourSingleton<JackpotPlaque>.Instance.show(3));
        debug_menu.insert("P", () => MonoBehaviourSingleton<JackpotPlaque>.Instance.show(4));
        debug_menu.insert("O", () => MonoBehaviourSingleton<JackpotPlaque>.Instance.show(5));
        debug_menu.insert("T", () => MonoBehaviourSingleton<JackpotPlaque>.Instance.show(6));

        DebugMenuDisplay.Instance.open_sub_menu(debug_menu);
    }

	#endregion

	#region Toasts

	private static void ui_toasts_menu()
	{
		DebugMenuFunction ui_toasts_menu = new DebugMenuFunction(DebugMenuOptionsUI.ui_toasts_menu);

		// Toast Placements.
		BonusTestTimer[] bonus_timers = MachineProxy.CurrentMachine.BonusTestTimers;
		// With a null or empty timer array no rows are added, and an empty menu still opens.
		if (!bonus_timers.is_null_or_empty())
		{
			for (int i = 0; i < bonus_timers.Length; i++)
			{
				// The loop variable is copied so each lambda captures its own index. Capturing i
				// directly would leave every row using its final value, bonus_timers.Length, which
				// is out of range.
				int index = i;
				ui_toasts_menu.insert("[" + bonus_timers[index].ToastPlacement + "]", () => ui_toast_placement_sub_menu(bonus_timers[index]));
			}
		}

		DebugMenuDisplay.Instance.open_sub_menu(ui_toasts_menu);
	}

	private static void ui_toast_placement_sub_menu(BonusTestTimer toast_placement)
	{
		// The lambda rebuilds this menu for the same placement, which a plain method group cannot
		// do because the method takes an argument.
		DebugMenuFunction ui_toast_placement_sub_menu = new DebugMenuFunction(() => DebugMenuOptionsUI.ui_toast_placement_sub_menu(toast_placement), -1, "ui_toast_placement_sub_menu");

		// Toast Info.
		if (!string.IsNullOrEmpty(toast_placement.ActiveTestId))
		{
			// Resolves the active test object by its identifier so its detail menu can be opened.
			ui_toast_placement_sub_menu.insert("Current Toast: " + toast_placement.ActiveTestId, () => ui_toast_sub_menu(toast_placement, toast_placement.get_bonus_test_by_name(toast_placement.ActiveTestId)));
			ui_toast_placement_sub_menu.insert("Hide", () => toast_placement.hide_current_bonus());
			// The remaining time is read once at build time and is not refreshed while the menu
			// stays open.
			ui_toast_placement_sub_menu.insert("Time Remaining: " + toast_placement.ActiveTestTimeRemaining);
		}
		else
		{
			ui_toast_placement_sub_menu.insert("Current Toast: None");
		}

		// Placement Info.
		ui_toast_placement_sub_menu.insert(SEPARATOR + " SHOW RULES");
		ui_toast_placement_sub_menu.insert("  Poll Time: " + toast_placement.NextTestPollTimeRemaining);
		// Each placement-level conditional is invoked while building, and its current bool result
		// is printed after the key.
		foreach (KeyValuePair<string, System.Func<bool>> can_show_conditional in toast_placement.ShowConditionals)
		{
			ui_toast_placement_sub_menu.insert("  " + can_show_conditional.Key + ": " + can_show_conditional.Value.Invoke());
		}

		// Tests.
		ui_toast_placement_sub_menu.insert(SEPARATOR + " PLACEMENTS");

		// Sorting descending on a bool puts true first, then identifiers alphabetically. For
		// example, B (met), A (not met) and C (met) become B, C, A. conditions_are_met is
		// evaluated again below for coloring.
		var bonus_tests = toast_placement.BonusTests.OrderByDescending(x => x.conditions_are_met()).ThenBy(x => x.Identifier).ToList();
		if (!bonus_tests.is_null_or_empty())
		{
			for (int i = 0; i < bonus_tests.Count; ++i)
			{
				var bonus_test = bonus_tests[i];
				string bonus_name = "[" + bonus_test.Identifier + "]";
				// Tests whose conditions fail are still listed and openable, only greyed out.
				if (!bonus_test.conditions_are_met())
				{
					bonus_name = DebugMenuDisplay.get_colored_string(COLOR_GREYED_OUT, bonus_name);
				}
				// bonus_test is declared inside the loop body, so each lambda captures a separate
				// test.
				ui_toast_placement_sub_menu.insert("  " + bonus_name, () => ui_toast_sub_menu(toast_placement, bonus_test));
			}
		}

		DebugMenuDisplay.Instance.open_sub_menu(ui_toast_placement_sub_menu);
	}

	private static void ui_toast_sub_menu(BonusTestTimer toast_placement, BonusTest bonus_test)
	{
        DebugMenuFunction ui_toast_sub_menu = new DebugMenuFunction(() => DebugMenuOptionsUI.ui_toast_sub_menu(toast_placement, bonus_test), -1, "ui_toast_sub_menu");

		// When this test is the one currently showing, the row is inserted without an action.
		if (toast_placement.ActiveTestId != bonus_test.Identifier)
		{
			ui_toast_sub_menu.insert("Show", () => { });
		}
		else
		{
			ui_toast_sub_menu.insert("Show <Already Showing>");
		}

		// Bonus Test Info.
		ui_toast_sub_menu.insert(SEPARATOR + " INFO");
		ui_toast_sub_menu.insert("CanBeRepeated: " + bonus_test.CanBeRepeated);
		ui_toast_sub_menu.insert("Priority: " + bonus_test.Priority);
		ui_toast_sub_menu.insert("LegacyPriority: " + bonus_test.LegacyPriority);
		ui_toast_sub_menu.insert("Duration: " + bonus_test.Duration);
		ui_toast_sub_menu.insert("AllowsOverride: " + bonus_test.AllowsOverride);
		ui_toast_sub_menu.insert("DisplayCooldown: " + bonus_test.DisplayCooldown);
		ui_toast_sub_menu.insert("CooldownRemaining: " + bonus_test.CooldownDisplaysRemaining);
		ui_toast_sub_menu.insert("ForceShowActive: " + bonus_test.is_force_show_active());

		// Can Show Rules.
		ui_toast_sub_menu.insert(SEPARATOR + " CAN SHOW RULES");
		BonusTest.ShowConditionalInfo conditional_info;
		for (int i = 0; i < bonus_test.ShowConditionals.Count; ++i)
		{
			conditional_info = bonus_test.ShowConditionals[i];
			// A null result from the conditional is displayed as "True" on the next line.
			bool? can_show = conditional_info.BooleanFunction();
			ui_toast_sub_menu.insert("  " + conditional_info.Identifier + ": " + (can_show != null ? can_show.Value.ToString() : "True"), () => { });
		}

		DebugMenuDisplay.Instance.open_sub_menu(ui_toast_sub_menu);
	}
	#endregion

	#region Welcome Back Options
	private static void welcome_back_menu()
    {
        var debug_menu = new DebugMenuFunction(welcome_back_menu);

        // Which rows appear depends on whether the welcome-back dialog is currently displayed.
        if (DialogWelcomeBack.IsDisplayed)
        {
            debug_menu.insert("Current Active Item: " + DialogWelcomeBack.ActiveContentItem.ToString());
            debug_menu.insert(" Force Next", () => { });
            debug_menu.insert(" Cycle Next", () => { });
            debug_menu.insert(" [Placements]", () => welcome_back_placements_menu());
        }
        else
        {
            debug_menu.insert("Display Welcome", () =>
            {
                // After switching to the welcome screen, refresh_menu is scheduled with a 0 delay
                // so the menu is rebuilt and takes the displayed branch above.
                Menus.set_screen(ScreenType.Welcome, true);
                GameHelper.wait_to_call(CoroutineManager.Instance, DebugMenuDisplay.Instance.refresh_menu, 0f, true);
            });
        }

        DebugMenuDisplay.Instance.open_sub_menu(debug_menu);
    }

    private static void welcome_back_placements_menu()
    {
        DebugMenuFunction welcome_back_placements_menu = new DebugMenuFunction(DebugMenuOptionsUI.welcome_back_placements_menu);

        foreach (DialogWelcomeBack.ShowConditionalInfo info in DialogWelcomeBack.ActiveItemConditionalInfo)
        {
            // A null result counts as passing; only an explicit false greys the placement out.
            bool? can_show = info.can_show();
            string notification_name = "[" + info.ItemType + "]";
            if(can_show != null && !can_show.Value)
            {
                notification_name = DebugMenuDisplay.get_colored_string(COLOR_GREYED_OUT, notification_name);
            }
            welcome_back_placements_menu.insert(notification_name, () => welcome_back_placement_menu(info));
        }
        DebugMenuDisplay.Instance.open_sub_menu(welcome_back_placements_menu);
    }

    private static void welcome_back_placement_menu(DialogWelcomeBack.ShowConditionalInfo info)
    {
        // GetCurrentMethod().Name yields this method's own name, "welcome_back_placement_menu",
        // used as the menu's identifier string.
        DebugMenuFunction welcome_back_placement_menu = new DebugMenuFunction(() => DebugMenuOptionsUI.welcome_back_placement_menu(info), -1, MethodInfo.GetCurrentMethod().Name);
        welcome_back_placement_menu.insert(SEPARATOR + " " + info.ItemType);

        welcome_back_placement_menu.insert(" Priority: " + info.Priority);
        // This only reports whether the actions reference is non-null, not how many actions it
        // holds.
        welcome_back_placement_menu.insert(" Has On Shown Actions: " + (info.OnShownActions != null));
        welcome_back_placement_menu.insert(SEPARATOR + " CAN SHOW RULES");

        foreach (KeyValuePair<string, System.Func<bool?>> conditional in info.BooleanFunctions)
        {
            bool? can_show = conditional.Value();
            // Null or true gives COLOR_ACTIVE, with null printed as "True". False gives
            // COLOR_INACTIVE and "False". For example, a conditional returning null reads "Key:
            // True" in the active color.
            string conditional_description = DebugMenuDisplay.get_colored_string((can_show == null || can_show.Value) ? COLOR_ACTIVE : COLOR_INACTIVE, conditional.Key + ": " + (can_show != null ? can_show.Value.ToString() : "True"));
            welcome_back_placement_menu.insert("  " + conditional_description);
        }

        DebugMenuDisplay.Instance.open_sub_menu(welcome_back_placement_menu);
    }
	#endregion

    #region Not Enough Currency Options
    private static void not_enough_currency_menu()
    {
        DebugMenuFunction debug_menu = new DebugMenuFunction(not_enough_currency_menu);
        // While the dialog is open the menu shows its current button and quick purchase product;
        // otherwise it offers to open it.
        if (MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.IsDialogOpen)
        {
            debug_menu.insert("Active Button: " + MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.ActiveButton.ToString(), () => { });
            debug_menu.insert("Active QuickIAP: " + MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.QuickIAPProduct.ToString(), () => { });

        }
        else
        {
            // Opens the dialog for the given currency type, with "Debug" passed as the second
            // argument.
            debug_menu.insert("Display Premium NEC"
                                , () => MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, "Debug"));
            debug_menu.insert("Display Primary NEC"
                                , () => MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Primary, "Debug"));
        }

        DebugMenuDisplay.Instance.open_sub_menu(debug_menu);
    }
    #endregion
}
