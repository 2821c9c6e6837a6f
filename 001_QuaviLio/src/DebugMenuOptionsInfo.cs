/*
 * Builds a tree of debug menu pages for viewing gameplay statistics and A/B test variables. Each
 * page method creates a DebugMenuFunction from itself, inserts labels and actions, then passes it
 * to DebugMenuDisplay.Instance.open_sub_menu. Statistic labels are concatenated from Statistics
 * values when the page is built, so they show the values at that moment. The variables page groups
 * all A/B variable data by the part of the Leanplum name before the first dot, and caches those
 * groups in a static dictionary the first time it is built. From there, a group list page leads to
 * a per-variable page that shows the variable's dashboard value and current value.
 */
using UnityEngine;

using System.Collections.Generic;

[DebugMenuMainFunctionClass]
public static class DebugMenuOptionsInfo 
{
	/// <summary>
	/// Inserted as a label with no action, so it shows as a plain divider between groups of items.
	/// </summary>
	private const string SEPARATOR = "-----";

	/// <summary>
	/// Used only together with the override format, to color the value when a variable's override
	/// is enabled.
	/// </summary>
	private const string COLOR_ACTIVE = "#92CD00";
	/// <summary>
	/// Both formats have two slots so the same argument list fits either one: {0} gets the color,
	/// or an empty string in the plain format. For example, an int 1200 with no override prints as
	/// "Current Value = 1,200" in a culture that groups with commas.
	/// </summary>
	private const string VARIABLE_VALUE_OVERRIDE_FORMAT = "Current Value = <color={0}>{1}</color>";
	private const string VARIABLE_VALUE_FORMAT = "Current Value = {0}{1}";

	/// <summary>
	/// The attribute gives this root page its "[Info]" label and DebugSortOrder.Info; the page only
	/// links to the two submenus below.
	/// </summary>
	[DebugMenuMainFunction("[Info]", DebugSortOrder.Info, new string[]{})]
	private static void debug_menu_items()
	{
		DebugMenuFunction my_menu = new DebugMenuFunction(debug_menu_items);

		my_menu.insert("[Stats]", stats_menu);
		my_menu.insert("[AB Tests]", ab_test_menu);

		DebugMenuDisplay.Instance.open_sub_menu(my_menu);
	}


	static private void stats_menu()
	{
		DebugMenuFunction my_menu = new DebugMenuFunction(stats_menu);
		
		my_menu.insert("[Coin Drops]", stats_coin_drop_menu);
		my_menu.insert("[Video Ads]", stats_video_ads_menu);
		my_menu.insert("[XP]", stats_xp_menu);
		my_menu.insert("[Primary Currency]",stats_primary_currency_menu);
		my_menu.insert("[Premium Currency]", stats_premium_currency_menu);
		my_menu.insert("[Offerwall]", stats_offerwall_menu);
		my_menu.insert("[Prizes]", stats_prizes_menu);
		my_menu.insert("[Puzzle]", stats_puzzle_menu);
		my_menu.insert("[Coin Drop]", stats_coin_drop_menu);
		my_menu.insert("[IAP]", stats_iap_menu);
		
		DebugMenuDisplay.Instance.open_sub_menu(my_menu);

	}

	static private void stats_coin_drop_menu()
	{
		// Each label is built by string concatenation here, so the counts are read once when this
		// page is built, not on every frame.
		DebugMenuFunction my_menu = new DebugMenuFunction( stats_coin_drop_menu, 0.25f);

		// A line inserted with no action only shows text; the leading '>' marks it as a heading
		// for the lines that follow.
		my_menu.insert(">Coins Dropped");
		my_menu.insert("Session: " + Statistics.CoinsDroppedThisSession);
		my_menu.insert("Level: " + Statistics.CoinsDroppedThisLevel);
		my_menu.insert("Version: " + Statistics.CoinsDroppedThisVersion);
		my_menu.insert("Lifetime: " + Statistics.CoinsDroppedLifetime);

		DebugMenuDisplay.Instance.open_sub_menu(my_menu);
	}

	static private void stats_video_ads_menu()
	{
		DebugMenuFunction my_menu = new DebugMenuFunction( stats_video_ads_menu, 0.25f);

		my_menu.insert(">Video Ads Completed");
		my_menu.insert("Session: " + Statistics.VideoAdsCompletedThisSession);
		my_menu.insert("Level: " + Statistics.VideoAdsCompletedThisLevel);
		my_menu.insert("Lifetime: " + Statistics.VideoAdsCompletedLifetime);

		my_menu.insert("Force Fail Videos: " + AdSystem.DebugFailIncentivized, () => {});

		DebugMenuDisplay.Instance.open_sub_menu(my_menu);
	}
	static private void stats_xp_menu()
	{
		DebugMenuFunction my_menu = new DebugMenuFunction( stats_xp_menu, 0.25f);
		
		my_menu.insert(">XP Earned");
		my_menu.insert("Session: " + Statistics.XpEarnedThisSession);
		my_menu.insert("Level: " + Statistics.XpEarnedThisLevel);
		my_menu.insert("Lifetime: " + Statistics.XpEarnedLifetime);
		
		DebugMenuDisplay.Instance.open_sub_menu(my_menu);
	}
	static private void stats_primary_currency_menu()
	{
		DebugMenuFunction my_menu = new DebugMenuFunction( stats_primary_currency_menu, 0.25f);

		my_menu.insert(">Primary Currency");
		my_menu.insert(">Earned");
		my_menu.insert("Session: " + Statistics.CoinsEarnedThisSession);
		my_menu.insert("Level: " + Statistics.CoinsEarnedThisLevel);
		my_menu.insert("Lifetime: " + Statistics.CoinsEarnedLifetime);

		DebugMenuDisplay.Instance.open_sub_menu(my_menu);
	}
	static private void stats_offerwall_menu()
	{
		DebugMenuFunction my_menu = new DebugMenuFunction( stats_offerwall_menu, 0.25f);

		my_menu.insert(">Completed");
		my_menu.insert("Session: " + Statistics.TotalOfferwallsCompletedThisSession);
		my_menu.insert("Level: " + Statistics.TotalOfferwallsCompletedThisLevel);
		my_menu.insert("Lifetime: " + Statistics.TotalOfferwallsCompletedLifetime);
		// Leading spaces in these labels indent the coin and premium breakdowns under the overall
		// completion counts.
		my_menu.insert(" >Coins");
		my_menu.insert("   Session: " + Statistics.CoinOfferwallsCompletedThisSession);
		my_menu.insert("   Level: " + Statistics.CoinOfferwallsCompletedThisLevel);
		my_menu.insert("   Lifetime: " + Statistics.CoinOfferwallsCompletedLifetime);
		my_menu.insert(" >Premium");
		my_menu.insert("    Session: " + Statistics.PremiumOfferwallsCompletedThisSession);
		my_menu.insert("    Level: " + Statistics.PremiumOfferwallsCompletedThisLevel);
		my_menu.insert("    Lifetime: " + Statistics.PremiumOfferwallsCompletedLifetime);
		my_menu.insert("Session: " + Statistics.TotalOfferwallsCompletedThisSession);
		my_menu.insert("Level: " + Statistics.TotalOfferwallsCompletedThisLevel);
		my_menu.insert("Lifetime: " + Statistics.TotalOfferwallsCompletedLifetime);
		my_menu.insert(">Coins Earned");
		my_menu.insert(" Session:  " + Statistics.CoinsEarnedOfferwallThisSession);
		my_menu.insert(" Level:  " + Statistics.CoinsEarnedOfferwallThisLevel);
		my_menu.insert(" Lifetime:  " + Statistics.CoinsEarnedOfferwallLifetime);
		my_menu.insert(">Premium Earned");
		my_menu.insert("  Session:  " + Statistics.PremiumEarnedOfferwallThisSession);
		my_menu.insert("  Level:  " + Statistics.PremiumEarnedOfferwallThisLevel);
		my_menu.insert("  Lifetime:  " + Statistics.PremiumEarnedOfferwallLifetime);

		DebugMenuDisplay.Instance.open_sub_menu(my_menu);
	}
	static private void stats_premium_currency_menu()
	{
		DebugMenuFunction my_menu = new DebugMenuFunction( stats_premium_currency_menu, 0.25f);
		
		my_menu.insert(">Premium Currency");
		my_menu.insert(">Earned");
		my_menu.insert("Session: " + Statistics.DozerDollarsEarnedThisSession);
		my_menu.insert("Level: " + Statistics.DozerDollarsEarnedThisLevel);
		my_menu.insert("Lifetime: " + Statistics.DozerDollarsEarnedLifetime);
		my_menu.insert(">Spent");
		my_menu.insert("Session:  " + Statistics.DozerDollarsSpentThisSession);
		my_menu.insert("Level:  " + Statistics.DozerDollarsSpentThisLevel);
		my_menu.insert("Lifetime:  " + Statistics.DozerDollarsSpentLifetime);
		
		DebugMenuDisplay.Instance.open_sub_menu(my_menu);
	}
	static private void stats_prizes_menu()
	{
		DebugMenuFunction my_menu = new DebugMenuFunction( stats_prizes_menu, 0.25f);
		
		my_menu.insert(">Prizes Collected");
		my_menu.insert("Session: " + Statistics.PrizesCollectedThisSession);
		my_menu.insert("Level: " + Statistics.PrizesCollectedThisLevel);
		my_menu.insert("Lifetime: " + Statistics.PrizesCollectedLifetime);
		my_menu.insert(">Prize Lines Completed");
		my_menu.insert("Session:  " + Statistics.PrizeLinesCompletedThisSession);
		my_menu.insert("Level:  " + Statistics.PrizeLinesCompletedThisLevel);
		my_menu.insert("Lifetime:  " + Statistics.PrizeLinesCompletedLifetime);
		
		DebugMenuDisplay.Instance.open_sub_menu(my_menu);
	}
	static private void stats_puzzle_menu()
	{
		DebugMenuFunction my_menu = new DebugMenuFunction( stats_puzzle_menu, 0.25f);
		
		my_menu.insert(">Puzzles Completed");
		my_menu.insert("Lifetime: " + Statistics.PuzzleBoardsCompletedLifetime);
		
		DebugMenuDisplay.Instance.open_sub_menu(my_menu);
	}

	static private void stats_iap_menu()
	{
		DebugMenuFunction my_menu = new DebugMenuFunction( stats_iap_menu, 0.25f);

		my_menu.insert(">IAP");
		my_menu.insert("Session: " + Statistics.PurchasesCompletedThisSession);
		my_menu.insert("Level: " + Statistics.PurchasesCompletedThisLevel);
		my_menu.insert("Lifetime: " + Statistics.PurchasesCompletedLifetime); 
		
		DebugMenuDisplay.Instance.open_sub_menu(my_menu);
	}

	static private void ab_test_menu()
	{
		DebugMenuFunction my_menu = new DebugMenuFunction(ab_test_menu);
		// This item only calls ABTestManager.debug_log_variable_values; it does not read the
		// cached groups used by the Variables page.
		my_menu.insert("Log Leanplum Variables", () =>
		{
			ABTestManager.debug_log_variable_values();
		});
		my_menu.insert(SEPARATOR);
		my_menu.insert("[Leanplum]", () =>
		{
			on_leanplum_menu();
		});
		DebugMenuDisplay.Instance.open_sub_menu(my_menu);
	}

	static private void on_leanplum_menu()
	{
		DebugMenuFunction my_menu = new DebugMenuFunction(on_leanplum_menu);
		my_menu.insert("Variables...", debug_menu_variables_info_menu);
		// The two export items both pass string.Empty and differ only in the VariableValueType:
		// dashboard values here, local values in the next item.
		my_menu.insert("Export Dashboard Variable State", () =>
		{
			Singleton<ABVariableFileOverrides>.Instance.export_variable_state(string.Empty, ABTestManager.VariableValueType.DashboardValue);
		});
		my_menu.insert("Export Local Variable State", () =>
		{
			Singleton<ABVariableFileOverrides>.Instance.export_variable_state(string.Empty, ABTestManager.VariableValueType.LocalValue);
		});
		DebugMenuDisplay.Instance.open_sub_menu(my_menu);
	}

	/// <summary>
	/// Groups keyed by the part of the Leanplum name before the first dot. The dictionary stays
	/// null until the Variables page is first opened and is reused after that, so later changes to
	/// the variable data do not reach that page.
	/// </summary>
	static private Dictionary<string, List<ABTestManager.ABVariableData>> s_ab_variables = null;

	static private void debug_menu_variables_info_menu()
	{
		DebugMenuFunction my_menu = new DebugMenuFunction(debug_menu_variables_info_menu);
		if (s_ab_variables == null)
		{
			// 100 is only the starting capacity; the dictionary grows if there are more groups.
			s_ab_variables = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ABTestManager.ABVariableData>>(100);

			List<ABTestManager.ABVariableData> all = ABTestManager.all_ab_variable_data;
			// Sorting by LeanplumName before grouping means the variables inside each group's list
			// are added in name order.
			all.Sort((ABTestManager.ABVariableData x, ABTestManager.ABVariableData y) =>
			{
				return x.LeanplumName.CompareTo(y.LeanplumName);
			});

			for (int idx = 0; idx < all.Count; ++idx)
			{
				ABTestManager.ABVariableData variable_data = all[idx];
				string key = variable_data.LeanplumName;
				int index_dot = key.IndexOf('.');
				// The check needs a dot after at least one character. "Shop.Price" gives the key
				// "Shop". A name with no dot, or one that starts with a dot such as ".x", keeps
				// the whole name as its key.
				if (index_dot > 0)
				{
					key = key.Substring(0, index_dot);
				}

				List<ABTestManager.ABVariableData> variables_for_group = null;
				// TryGetValue only detects a new key here; the list is then fetched again by the
				// indexer for the Add.
				if (!s_ab_variables.TryGetValue(key, out variables_for_group))
				{
					s_ab_variables[key] = new List<ABTestManager.ABVariableData>(5);
				}
				s_ab_variables[key].Add(all[idx]);
			}
		}

		foreach (var list in s_ab_variables)
		{
			// Each lambda below captures this local, so each menu item opens its own group.
			List<ABTestManager.ABVariableData> variable_data_list = list.Value;
			// A group with a single variable links straight to that variable's page. A larger
			// group gets a "..." suffix and opens a list page instead.
			if (variable_data_list.Count == 1)
			{
				my_menu.insert(list.Key, () =>
				{
					debug_menu_variable(variable_data_list[0]);
				});
			}
			else
			{
				my_menu.insert(list.Key + "...", () =>
				{
					debug_menu_variable_list(variable_data_list);
				});
			}
		}


		DebugMenuDisplay.Instance.open_sub_menu(my_menu);
	}

	static private void debug_menu_variable_list(List<ABTestManager.ABVariableData> list)
	{
		// This builder takes an argument, so the menu is given a lambda that calls it again with
		// the same list, along with an explicit name.
		DebugMenuFunction my_menu = new DebugMenuFunction(() =>
		{
			debug_menu_variable_list(list);
		}, -1f, "on_leanplum_list_menu");
		
		for (int idx = 0; idx < list.Count; ++idx)
		{
			ABTestManager.ABVariableData variable_data = list[idx];
			// Drops everything up to and including the first dot, so "Shop.Price" shows as
			// "Price". With no dot, IndexOf returns -1, +1 gives 0, and the full name is shown.
			string name = variable_data.LeanplumName.Substring(variable_data.LeanplumName.IndexOf('.') + 1);
			my_menu.insert(name, () =>
			{
				debug_menu_variable(variable_data);
			});
		}
		

		DebugMenuDisplay.Instance.open_sub_menu(my_menu);
	}

	static private void debug_menu_variable(ABTestManager.ABVariableData variable_data)
	{
		DebugMenuFunction my_menu = new DebugMenuFunction(() =>
		{
			debug_menu_variable(variable_data);
		}, -1f, "on_leanplum_variable_menu");

		my_menu.insert(variable_data.LocalName);
		my_menu.insert(variable_data.LeanplumName);

		// RawValue goes first, with the "DashboardValue: " prefix on every line or element it
		// produces.
		print_data(my_menu, variable_data.RawValue, "DashboardValue: ");

		ABVariableBase base_variable = ABVariableBase.find(variable_data.LeanplumName);
		// When find returns null, the page opens with only the two names and the dashboard value,
		// and the separator and current value are left out.
		if (base_variable == null)
		{
			DebugMenuDisplay.Instance.open_sub_menu(my_menu);
			return;
		}

		my_menu.insert(SEPARATOR);
		// Each type branch uses the override format and COLOR_ACTIVE when OverrideEnabled is true;
		// otherwise {0} is empty. A base variable of any other type adds only the separator.
		if (base_variable is ABVariableString)
		{
			ABVariableString ab_string = base_variable as ABVariableString;
			my_menu.insert(string.Format(ab_string.OverrideEnabled ? VARIABLE_VALUE_OVERRIDE_FORMAT : VARIABLE_VALUE_FORMAT,
				(ab_string.OverrideEnabled ? COLOR_ACTIVE : string.Empty),
				ab_string.Value.ToString()));
		}
		else if (base_variable is ABVariableBool)
		{
			ABVariableBool ab_bool = base_variable as ABVariableBool;
			// The bool line is the only one with an action, and that action just calls
			// refresh_menu.
			my_menu.insert(string.Format(ab_bool.OverrideEnabled ? VARIABLE_VALUE_OVERRIDE_FORMAT : VARIABLE_VALUE_FORMAT,
				(ab_bool.OverrideEnabled ? COLOR_ACTIVE : string.Empty),
				ab_bool.Value.ToString()), () =>
			{
				DebugMenuDisplay.Instance.refresh_menu();
			});
		}	
		else if (base_variable is ABVariableInt)
		{
			ABVariableInt ab_int = base_variable as ABVariableInt;
			// "N0" adds group separators and shows no decimals, so 1234567 appears as "1,234,567"
			// in a culture that groups with commas.
			my_menu.insert(string.Format(ab_int.OverrideEnabled ? VARIABLE_VALUE_OVERRIDE_FORMAT : VARIABLE_VALUE_FORMAT,
				(ab_int.OverrideEnabled ? COLOR_ACTIVE : string.Empty),
				ab_int.Value.ToString("N0")));
		}
		else if (base_variable is ABVariableFloat)
		{
			ABVariableFloat ab_float = base_variable as ABVariableFloat;
			my_menu.insert(string.Format(ab_float.OverrideEnabled ? VARIABLE_VALUE_OVERRIDE_FORMAT : VARIABLE_VALUE_FORMAT,
				(ab_float.OverrideEnabled ? COLOR_ACTIVE : string.Empty),
				ab_float.Value.ToString()));
		}

		DebugMenuDisplay.Instance.open_sub_menu(my_menu);
	}

	/// <summary>
	/// Adds raw_data as one or more prefixed lines. A string gives one line per '\n' piece, an
	/// object[] gives one line per element, and anything else gives one line from ToString. For
	/// example, "a\nb" with prefix "P: " adds "P: a" and "P: b". A null raw_data fails both type
	/// checks and reaches ToString in the last branch, which throws NullReferenceException.
	/// </summary>
	static private void print_data(DebugMenuFunction menu, object raw_data, string prefix = "")
	{
		if (raw_data is string)
		{
			string str_value = raw_data as string;
			// Text with "\r\n" line endings keeps the '\r' at the end of each piece.
			var lines = str_value.Split('\n');
			for (var i = 0; i < lines.Length; ++i)
			{
				menu.insert(prefix + lines[i]);
			}
		}
		else if (raw_data is object[])
		{
			object[] array = raw_data as object[];
			for (var i = 0; i < array.Length; ++i)
			{
				menu.insert(prefix + array[i].ToString());
			}
		}
		else
		{
			menu.insert(prefix + raw_data.ToString());
		}

	}
}
