/*
 * Builds the "[Resources]" debug page, registered through its attribute with the value 2, plus
 * three nested pages reached from it: prizes, shake and coin dropping. Each page method creates a
 * DebugMenuFunction that is handed the method itself, inserts label-and-action entries in display
 * order, and finally passes the page to DebugMenuDisplay.open_sub_menu. Currency entries change
 * balances through PlayerResourceManager, and every such change is tagged
 * PlayerResourceChangeType.Debug. The auto-drop helpers close the menu and then set the drop mode
 * on whichever machine MachineProxy reports as current at that moment.
 */
using UnityEngine;

[DebugMenuMainFunctionClass]
public static class DebugMenuOptionsResources
{
	[DebugMenuMainFunction("[Resources]", 2, new string[] { })]
	private static void debug_menu_items()
	{
		DebugMenuFunction debugMenuFn = new DebugMenuFunction(debug_menu_items);
		
		debugMenuFn.insert("[Prizes]", resources_prizes_submenu_menu);

		debugMenuFn.insert("Unlock Secondary Prize Tiers", () =>
		{
		});

		debugMenuFn.insert("+100 XP", () =>
		{
			// Goes through Progression rather than PlayerResourceManager, so XP is not tagged with
			// a change type here.
			Progression.Instance.add_xp(100);
		});

		debugMenuFn.insert("+1 Level", () =>
		{
		});

		debugMenuFn.insert("+10 Levels", () =>
		{
		});

		debugMenuFn.insert("+100 Levels", () =>
		{
		});

		debugMenuFn.insert("+1 Dozer $", () =>
		{
            // Each currency entry adds a fixed amount at click time; the balance is read nowhere
            // on this path.
            PlayerResourceManager.Instance.add_amount(PlayerResourceType.PremiumCurrency, 1, PlayerResourceChangeType.Debug);
        });

		debugMenuFn.insert("+50 Dozer $", () =>
		{
            PlayerResourceManager.Instance.add_amount(PlayerResourceType.PremiumCurrency, 50, PlayerResourceChangeType.Debug);
        });

        debugMenuFn.insert("+1 Coin", () =>
		{
            PlayerResourceManager.Instance.add_amount(PlayerResourceType.PrimaryCurrency, 1, PlayerResourceChangeType.Debug);           
        });

		debugMenuFn.insert("+10 Coin", () =>
		{
            PlayerResourceManager.Instance.add_amount(PlayerResourceType.PrimaryCurrency, 10, PlayerResourceChangeType.Debug);
        });

		debugMenuFn.insert("+100 Coin", () =>
		{
            PlayerResourceManager.Instance.add_amount(PlayerResourceType.PrimaryCurrency, 100, PlayerResourceChangeType.Debug);
        });

		debugMenuFn.insert("+1000 Coin", () =>
		{
            PlayerResourceManager.Instance.add_amount(PlayerResourceType.PrimaryCurrency, 1000, PlayerResourceChangeType.Debug);
        });

		debugMenuFn.insert("Force 1 Coin", () =>
        {
            // The current balance is removed in full before one coin is added, so the result is 1
            // whatever the starting value. For example, 250 has 250 removed, leaving 0, and adding
            // 1 gives 1.
            int amountToRemove = PlayerResourceManager.Instance.get_amount(PlayerResourceType.PrimaryCurrency);
            PlayerResourceManager.Instance.remove_amount(PlayerResourceType.PrimaryCurrency, amountToRemove, PlayerResourceChangeType.Debug);
            PlayerResourceManager.Instance.add_amount(PlayerResourceType.PrimaryCurrency, 1, PlayerResourceChangeType.Debug);
			// The displayed coin count is also written straight to 1, so it matches the balance
			// just set.
			DisplayValueManager.DisplayCoins = 1;
        });

        debugMenuFn.insert("Force 0 Dozer $", () =>
		{
            // Removes exactly the balance read one line earlier, so the premium balance ends at 0.
            // For example, 37 has 37 removed.
            int amountToRemove = PlayerResourceManager.Instance.get_amount(PlayerResourceType.PremiumCurrency);
            PlayerResourceManager.Instance.remove_amount(PlayerResourceType.PremiumCurrency, amountToRemove, PlayerResourceChangeType.Debug);
        });

        debugMenuFn.insert("[Shake]", () =>
        {
			shake_menu();
		});

		debugMenuFn.insert("[Coin Dropping]", () =>
		{
			coin_dropping_menu();
		});

		// These two pages are built by DebugMenuOptionsGameSystems; this page only links to them.
		debugMenuFn.insert("[Treasure]", DebugMenuOptionsGameSystems.treasure_menu);
		
		debugMenuFn.insert("[Crafting Keys]", DebugMenuOptionsGameSystems.crafting_keys_menu);

		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFn);
	}

	private static void resources_prizes_submenu_menu()
	{
        DebugMenuFunction debugMenuFn = new DebugMenuFunction(resources_prizes_submenu_menu);

        debugMenuFn.insert("+1 All Prizes", () =>
        {
        });

		// The checks run in order and the first flag that is true wins, so at most one platform
		// group is added. If no flag matches, the page holds only the "+1 All Prizes" entry.
		if (Platforms.IsVanilla)
		{
			// RedBrick
			debugMenuFn.insert("+1 RedBrick Prizes", () =>
			{
			});

			// Casino
			debugMenuFn.insert("+1 Casino Prizes", () =>
			{
			});
		}
        else if (Platforms.IsPirates)
        {
            debugMenuFn.insert("+1 Pirates Prizes", () =>
            {
            });
        }
        else if (Platforms.IsJackpot)
        {
            debugMenuFn.insert("+1 Jackpot Prizes", () =>
            {
            });
        }

        DebugMenuDisplay.Instance.open_sub_menu(debugMenuFn);
    }

	private static void shake_menu()
	{
		DebugMenuFunction debugMenuFn = new DebugMenuFunction(shake_menu);

		debugMenuFn.insert("Small Shake", () =>
		{
			
		});

		debugMenuFn.insert("Medium Shake", () =>
		{
			
		});

		debugMenuFn.insert("Large Shake", () =>
		{
			
		});

		debugMenuFn.insert("+50 Shake Points", () =>
		{
			
		});
		
		debugMenuFn.insert("+Up to Small Shake", () =>
		{
			
		});
		
		debugMenuFn.insert("+Up to Medium Shake", () =>
		{
			
		});

		debugMenuFn.insert("+Up to Large Shake", () =>
		{
			
		});

		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFn);
	}

	private static void coin_dropping_menu()
	{
		DebugMenuFunction debugMenuFn = new DebugMenuFunction(coin_dropping_menu);

		debugMenuFn.insert("Enable random auto coin drop", () =>
		{
			enable_random_auto_coin_drop();
		});

		debugMenuFn.insert("Enable intelligent auto coin drop", () =>
		{
			enable_intelligent_auto_coin_drop();
		});

		debugMenuFn.insert("Disable auto coin drop", () =>
		{
			disable_auto_coin_drop();
		});

		debugMenuFn.insert("Toggle instant coin regen", () =>
		{
		});

		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFn);
	}

	private static void enable_random_auto_coin_drop()
	{
		// The menu is closed before the mode changes; the other two auto-drop helpers follow the
		// same order.
		DebugMenuDisplay.Instance.close_menu();

        // The machine is looked up at click time, so the mode applies to whichever machine is
        // current then.
        MachineProxy.CurrentMachine.AutodropMode = AutoCoinDropper.DropMode.Random;
	}

	private static void enable_intelligent_auto_coin_drop()
	{
		DebugMenuDisplay.Instance.close_menu();

		MachineProxy.CurrentMachine.AutodropMode = AutoCoinDropper.DropMode.Intelligent;
	}

	private static void disable_auto_coin_drop()
	{
		DebugMenuDisplay.Instance.close_menu();

		MachineProxy.CurrentMachine.AutodropMode = AutoCoinDropper.DropMode.Off;
	}
}
