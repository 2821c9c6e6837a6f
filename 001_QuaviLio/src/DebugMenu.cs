/*
 * Builds a nested debug menu on a popup list, where each screen is a dictionary from an item label
 * to the action it runs. Picking an item reaches OnSelectionChange, which looks the label up in
 * the current dictionary and invokes its action. Submenu actions build a new dictionary and pass
 * it to open_menu, which pushes the current dictionary onto a stack before showing the new one;
 * the back entry pops it again. The game systems those actions drive come in through init and the
 * set_ methods, which must run before a menu that uses them is built or picked, and set_main_menu
 * installs the root screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using P31RestKit;

// Debug options menu
public class DebugMenu : MonoBehaviourSingleton<DebugMenu>
{
	#region Constants, enums, delegates, events

	/// <summary>
	/// Label of the entry that set_menu adds to every screen, the root included, and binds to
	/// navigate_back.
	/// </summary>
	private const string BACK_SELECTION = "[BACK]";

	#endregion

	#region Unity inspector variables

	[SerializeField] private UIMultiPopupList m_popup_list;

	#endregion

	#region Members

	/// <summary>
	/// Parent screens, most recent on top, so back returns one level at a time. It is a non-generic
	/// stack, so navigate_back casts each popped object back to a dictionary with as.
	/// </summary>
	private System.Collections.Stack m_table_stack = new System.Collections.Stack();
	/// <summary>
	/// The screen now shown; OnSelectionChange looks each picked label up here.
	/// </summary>
	private Dictionary<string, Action> m_function_dictionary;
	/// <summary>
	/// Label of a placeholder entry that set_menu adds with a null action. The popup is reset to it
	/// after every pick, so it is what shows when nothing is chosen.
	/// </summary>
	private string m_default_selection = string.Empty;
	/// <summary>
	/// Cleared by the first OnSelectionChange call, which runs no action.
	/// </summary>
	private bool m_first_selection_change = true;
	private OfferWallManager m_offerwall_manager;
	private FlurryWrapper m_flurry_wrapper;
	private ProductSaleManager m_product_sale_manager;
	private AdSystemCoinDozer m_ad_system;
	private MiniGameManager m_mini_game_manager;
	private Progression m_progression;
	private CoinDropLimiter m_coin_drop_limiter;
	private BonusSystem m_bonus_system;
	private DozerDollarManager m_dozer_dollar_manager;
	private IAPHelper m_iap_helper;
	private ItemHandler m_item_handler;
	private CoinManager m_coin_manager;
	private Machine m_machine;
	private PuzzleManager m_puzzle_manager;
	private CollectionsManager m_collections_manager;
	private ShakeSystem m_shake_system;
	private EarthquakeSystem m_earthquake_system;
	private BonusItemSlideInButtonsManager m_bonus_item_slide_in_buttons;

	#endregion

	#region Unity methods

	/// <summary>
	/// Calls to this method are compiled away unless UNITY_EDITOR is defined. It only logs errors,
	/// for a missing popup reference or for no screen set up yet.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void validity_checks()
	{
		if (m_popup_list == null)
		{
			Debug.LogError("m_popup_list is null!", this);
		}

		if (m_function_dictionary == null ||
		    m_function_dictionary.Count <= 0)
		{
			Debug.LogError("m_function_dictionary has not been set up!", this);
		}
	}
	#endregion

	#region Public interface

	/// <summary>
	/// Stores the systems the menu actions call, then deactivates this object so the menu starts
	/// hidden. The systems set through the separate set_ methods are not covered here and must also
	/// be supplied before their menus are used.
	/// </summary>
	public void init(Progression progression, CoinDropLimiter coin_drop_limiter, BonusSystem bonus_system, ItemHandler item_handler, CoinManager coin_manager, Machine machine, DozerDollarManager dozer_dollar_manager, IAPHelper iap_helper, PuzzleManager puzzle_manager, CollectionsManager collections_manager, ShakeSystem shake_system, EarthquakeSystem earthquake_system, BonusItemSlideInButtonsManager bonus_item_slide_in_buttons)
	{
		m_progression = progression;
		m_coin_drop_limiter = coin_drop_limiter;
		m_bonus_system = bonus_system;
		m_item_handler = item_handler;
		m_coin_manager = coin_manager;
		m_machine = machine;
		m_dozer_dollar_manager = dozer_dollar_manager;
		m_iap_helper = iap_helper;
		m_puzzle_manager = puzzle_manager;
		m_collections_manager = collections_manager;
		m_shake_system = shake_system;
		m_earthquake_system = earthquake_system;
		m_bonus_item_slide_in_buttons = bonus_item_slide_in_buttons;

		gameObject.SetActive(false);
	}

	public void set_product_sale_manager(ProductSaleManager product_sale_manager)
	{
		m_product_sale_manager = product_sale_manager;
	}

	public void set_offerwall_manager(OfferWallManager offerwall_manager)
	{
		m_offerwall_manager = offerwall_manager;
	}

	public void set_flurry_wrapper(FlurryWrapper flurry_wrapper)
	{
		m_flurry_wrapper = flurry_wrapper;
	}

	public void set_ad_system(AdSystemCoinDozer ad_system)
	{
		m_ad_system = ad_system;
	}

	public void set_mini_game_manager(MiniGameManager mini_game_manager)
	{
		m_mini_game_manager = mini_game_manager;
	}

	/// <summary>
	/// Installs the root screen through set_menu rather than open_menu, so nothing is pushed. Back
	/// on the root pops nothing, or whatever is left on the stack, and with an empty stack it just
	/// closes the popup.
	/// </summary>
	public void set_main_menu()
	{
		Dictionary<string, Action> options = new Dictionary<string, Action>();

		options.Add("[RESOURCES]", resources_menu);
		options.Add("[EFFECTS]", effects_menu);
		options.Add("[PRIZE]", prize_menu);
		options.Add("[PUZZLE]", puzzle_menu);
		options.Add("[GIFTS]", gifts_menu);
		options.Add("[PREMIUM]", premium_items_menu);
		options.Add("[MINIGAMES]", mini_game_menu);
		options.Add("[IAP]", iap_menu);
		options.Add("[PLUGINS]", plugins_menu);
		options.Add("[SYSTEM]", system_menu);
		options.Add("[SETTINGS]", settings_menu);
		options.Add("[AB TESTS]", ab_test_menu);

		set_menu(options);
	}

	/// <summary>
	/// The popup reports the selected label here.
	/// </summary>
	public void OnSelectionChange(string selected_item_name)
	{
		// The first notification runs no action: it only resets the selection to the placeholder
		// and returns.
		if (m_first_selection_change)
		{
			m_first_selection_change = false;
			m_popup_list.selection = m_default_selection;
			return;
		}

		// Labels not in the current screen are ignored, and so is the placeholder, whose action is
		// null.
		if (m_function_dictionary.ContainsKey(selected_item_name) && m_function_dictionary[selected_item_name] != null)
		{
			// This may replace m_function_dictionary, for example when the action opens a submenu,
			// before the next line runs.
			m_function_dictionary[selected_item_name]();
		}
		// Resetting to the placeholder after every pick means the next pick, even of the same
		// item, is again a change from the placeholder.
		m_popup_list.selection = m_default_selection;
	}

	#endregion

	#region Helpers
	/// <summary>
	/// Closes the popup, then reshows the parent screen if there is one. With an empty stack, as on
	/// the root, the popup just stays closed. The pushed dictionary already holds its placeholder
	/// and back entries from its earlier set_menu call, so set_menu adds nothing to it the second
	/// time.
	/// </summary>
	private void navigate_back()
	{
		close_menu();
			
		if (m_table_stack.Count > 0)
		{
			Dictionary<string, Action> menu = m_table_stack.Pop() as Dictionary<string, Action>;
			
			if (menu != null)
			{
				set_menu(menu);
				open_menu();
			}
		}
	}
	
	/// <summary>
	/// Order matters: the current screen must be pushed before set_menu replaces
	/// m_function_dictionary, or back would have nothing to return to. Example: root, then
	/// [RESOURCES], then [Shake] leaves the stack holding root under resources.
	/// </summary>
	private void open_menu(Dictionary<string, Action> function_dictionary)
	{
		close_menu();
		
		m_table_stack.Push(m_function_dictionary);
		
		set_menu(function_dictionary);
		
		open_menu();
	}
	
	/// <summary>
	/// Mutates the dictionary it is given by adding the placeholder and back entries. The
	/// ContainsKey checks matter because Dictionary.Add throws on a duplicate key, and a screen
	/// popped by navigate_back comes back already holding both entries.
	/// </summary>
	private void set_menu(Dictionary<string, Action> function_dictionary)
	{
		m_function_dictionary = function_dictionary;
		
		if (!m_function_dictionary.ContainsKey(m_default_selection))
		{
			function_dictionary.Add(m_default_selection, null);
		}
		
		if (!m_function_dictionary.ContainsKey(BACK_SELECTION))
		{
			function_dictionary.Add(BACK_SELECTION, navigate_back);
		}
		
		// The popup's items are rebuilt from the dictionary's keys, so labels must be unique
		// within a screen; a repeated label would already have thrown in Add.
		m_popup_list.items.Clear();
		
		foreach (string key in function_dictionary.Keys)
		{
			m_popup_list.items.Add(key);
		}
		m_popup_list.selection = m_default_selection;
	}
	
	private void open_menu()
	{
		m_popup_list.Open();
	}
	
	public void close_menu()
	{
		m_popup_list.Close();
	}
	
	/// <summary>
	/// The log entry's action is empty, so picking it runs nothing.
	/// </summary>
	private void ab_test_menu()
	{
		Dictionary<string, Action> function_dictionary = new Dictionary<string, Action>();
		function_dictionary.Add("Bonus System: Version 1", () => set_bonus_system_version(1));
		function_dictionary.Add("Bonus System: Version 2", () => set_bonus_system_version(2));
		function_dictionary.Add("Log Bonus System Values", () => {});

		open_menu(function_dictionary);
	}

	/// <summary>
	/// Sets the same version on the bonus system and on progression, so both always carry the same
	/// value.
	/// </summary>
	private void set_bonus_system_version(int version)
	{
		m_bonus_system.Version = version;
		m_progression.Version = version;
	}

	private void settings_menu()
	{
		Dictionary<string, Action> function_dictionary = new Dictionary<string, Action>();
		function_dictionary.Add("Toggle FPS Counter", toggle_fps_counter);
		// Levels 0 to 5 are indexes into the project's quality list; the labels assume the default
		// list order. The true argument applies expensive changes as well.
		function_dictionary.Add("Quality: Fastest", () => QualitySettings.SetQualityLevel(0, true));
		function_dictionary.Add("Quality: Fast", () => QualitySettings.SetQualityLevel(1, true));
		function_dictionary.Add("Quality: Simple", () => QualitySettings.SetQualityLevel(2, true));
		function_dictionary.Add("Quality: Good", () => QualitySettings.SetQualityLevel(3, true));
		function_dictionary.Add("Quality: Beautiful", () => QualitySettings.SetQualityLevel(4, true));
		function_dictionary.Add("Quality: Fantastic!", () => QualitySettings.SetQualityLevel(5, true));

		open_menu(function_dictionary);
	}

	/// <summary>
	/// Flips the counter's visibility, then copies the new value into the tracker, so tracking runs
	/// only while the counter is shown.
	/// </summary>
	private void toggle_fps_counter()
	{
		MonoBehaviourSingleton<FpsTrackerUI>.Instance.IsFPSCounterVisible = !MonoBehaviourSingleton<FpsTrackerUI>.Instance.IsFPSCounterVisible;
		MonoBehaviourSingleton<FpsTracker>.Instance.IsTrackingFPS = MonoBehaviourSingleton<FpsTrackerUI>.Instance.IsFPSCounterVisible;
	}
	
	private void resources_menu()
	{
		Dictionary<string, Action> options = new Dictionary<string, Action>();
		// This submenu is built inside the lambda, so it is created anew each time the entry is
		// picked.
		options.Add("[Prizes]", () =>
		{
			Dictionary<string, Action> prize_options = new Dictionary<string, Action>();
			prize_options.Add("+1 All Prizes", () => {});
			prize_options.Add("+1 RedBrick Prizes", () => {});
			prize_options.Add("+1 Casino Prizes", () => {});
			
			open_menu(prize_options);
		});
		options.Add("Unlock All Prize Tiers", unlock_all_prize_tiers);
		options.Add("Toggle Machines Unlocked", toggle_machine_unlock);
		options.Add("+100 XP", add_100_xp);
		options.Add("+1 Level", increase_level_by_1);
		options.Add("+10 Levels", increase_level_by_10);
		// Lambdas read the field only when picked; the named methods here also read their fields
		// only when run.
		options.Add("+1 Dozer $", () => add_dozer_dollars_debug(1));
		options.Add("+50 Dozer $", () => add_dozer_dollars_debug(50));
		options.Add("+1 Coin", add_1_coin);
		options.Add("+10 Coin", add_10_coins);
		options.Add("+100 Coin", add_100_coins);
		options.Add("+10000 Coin", add_10000_coins);
		options.Add("Force 1 Coin", force_1_coin);
		options.Add("Force 0 Dozer $", () => {});
		options.Add("[Shake]", shake_menu);
		options.Add("[Coin Dropping]", coin_dropping_menu);
		options.Add("Pulse Coin Counter", pulse_coin_counter);

		open_menu(options);
	}
	
	/// <summary>
	/// All four entries have empty actions, so picking them runs nothing.
	/// </summary>
	private void shake_menu()
	{
		Dictionary<string, Action> function_dictionary = new Dictionary<string, Action>();
		function_dictionary.Add("+50 Shake Points", () => {});
		function_dictionary.Add("+Up to Small Shake", () => {});
		function_dictionary.Add("+Up to Medium Shake", () => {});
		function_dictionary.Add("+Up to Large Shake", () => {});
		
		open_menu(function_dictionary);
	}

	private void coin_dropping_menu()
	{
		Dictionary<string, Action> function_dictionary = new Dictionary<string, Action>();
		// These three actions go back one level and then close the popup before they act, so the
		// next time the menu opens it shows the resources screen.
		function_dictionary.Add("Enable random auto coin drop", enable_random_auto_coin_drop);
		function_dictionary.Add("Enable intelligent auto coin drop", enable_intelligent_auto_coin_drop);
		function_dictionary.Add("Disable auto coin drop", disable_auto_coin_drop);
		function_dictionary.Add("Toggle instant coin regen", () => {});

		open_menu(function_dictionary);
	}
	
	private void effects_menu()
	{
		Dictionary<string, Action> options = new Dictionary<string, Action>();
		options.Add("Collect Field", () => {});
		options.Add("Gutter Field", () => {});
		options.Add("Random Coin", random_coin);
		options.Add("Coin Shower", coin_shower);
		options.Add("Spawn Giant Coin", spawn_giant_coin);
		// This delegate is bound when the screen is built, unlike a lambda, so m_earthquake_system
		// must already be set when EFFECTS is chosen.
		options.Add("Earthquake", m_earthquake_system.do_earthquake_effect);
		options.Add("Coin Walls", coin_walls);
		options.Add("Gift Coin Effect", gift_coin_effect);
		options.Add("Silver Burst Effect", silver_burst_effect);
		options.Add("Dozer Dollar Coin", dozer_dollar_coin);
		options.Add("Speed Coin", speed_coin);
		options.Add("Speed Up Plow", speed_up_plow);

		open_menu(options);
	}
	
	private void prize_menu()
	{
		Dictionary<string, Action> function_dictionary = new Dictionary<string, Action>();
		function_dictionary.Add("Collect Prizes", () => {});
		function_dictionary.Add("Gutter Prizes", () => {});
		function_dictionary.Add("Discard Prizes", () => {});
		function_dictionary.Add("Random Prize", random_prize);
		function_dictionary.Add("[RedBrick Prize]", redbrick_prize_menu);
		function_dictionary.Add("[Casino Prize]", casino_prize_menu);
		open_menu(function_dictionary);
	}
	
	private void redbrick_prize_menu()
	{
		Dictionary<string, Action> function_dictionary = new Dictionary<string, Action>();
		// Four colors, one for each color index 0 to 3 that specific_prize_menu turns into spawn
		// buttons.
		string[] prize_colors = new string[]{"Blue", "Pink", "Yellow", "Red"};
		
		// Each call adds one entry, such as [Watch], that opens that line's color menu. The lambda
		// captures its own prize_line_type, so every entry keeps its own line name.
		Action<string> add_prize_line = (prize_line_type) => 
		{
			function_dictionary.Add(string.Format("[{0}]", prize_line_type), () => 
			{
				specific_prize_menu(prize_line_type, prize_colors);
			});
		};
		
		add_prize_line("Watch");
		add_prize_line("Car");
		add_prize_line("Bear");
		add_prize_line("Die");
		add_prize_line("Fish");
		add_prize_line("Gem");
		add_prize_line("Heart");
		add_prize_line("Puppy");
		add_prize_line("Sunglasses");
		add_prize_line("Umbrella");
		add_prize_line("Whistle");
		add_prize_line("YoYo");
		add_prize_line("ToyTop");
		
		open_menu(function_dictionary);
	}
	
	private void casino_prize_menu()
	{
		Dictionary<string, Action> function_dictionary = new Dictionary<string, Action>();
		// Same layout as the RedBrick colors, with Purple in the third slot, index 2.
		string[] prize_colors = new string[]{"Blue", "Pink", "Purple", "Red"};
		
		Action<string> add_prize_line = (prize_line_type) => 
		{
			function_dictionary.Add(string.Format("[{0}]", prize_line_type), () => 
			{
				specific_prize_menu(prize_line_type, prize_colors);
			});
		};
		
		add_prize_line("Train");
		add_prize_line("FancyBear");
		add_prize_line("Horseshoe");
		add_prize_line("Crown");
		add_prize_line("Tiger");
		add_prize_line("PiggyBank");
		add_prize_line("SportsCar");
		add_prize_line("Rabbit");
		
		open_menu(function_dictionary);
	}
	
	/// <summary>
	/// Builds one spawn entry per color index. Example: for Car with the RedBrick colors, the
	/// entries read Blue Car for index 0 through Red Car for index 3, and Random Car passes null.
	/// prize_colors must hold at least four names or the indexing throws.
	/// </summary>
	private void specific_prize_menu(string prize_line_type, string[] prize_colors)
	{
		Dictionary<string, Action> function_dictionary = new Dictionary<string, Action>();
		
		function_dictionary.Add("Collect Prizes", () => {});
		function_dictionary.Add("Gutter Prizes", () => {});
		function_dictionary.Add("Discard Prizes", () => {});
		function_dictionary.Add("Random " + prize_line_type, () => m_collections_manager.spawn_specific_prize(prize_line_type, null));
		
		function_dictionary.Add(string.Format("{0} {1}", prize_colors[0], prize_line_type), () => m_collections_manager.spawn_specific_prize(prize_line_type, 0));
		function_dictionary.Add(string.Format("{0} {1}", prize_colors[1], prize_line_type), () => m_collections_manager.spawn_specific_prize(prize_line_type, 1));
		function_dictionary.Add(string.Format("{0} {1}", prize_colors[2], prize_line_type), () => m_collections_manager.spawn_specific_prize(prize_line_type, 2));
		function_dictionary.Add(string.Format("{0} {1}", prize_colors[3], prize_line_type), () => m_collections_manager.spawn_specific_prize(prize_line_type, 3));

		open_menu(function_dictionary);
	}

	private void mini_game_menu()
	{
		Dictionary<string, Action> function_dictionary = new Dictionary<string, Action>();
		function_dictionary.Add("[Slots]", () => 
		                                  {
			Dictionary<string, Action> options = new Dictionary<string, Action>();
			options.Add("[Slot Winnings]", () => slots_winnings_menu());
			options.Add("Force 0 Spins", () => {});
			// Awards spins of the SlotMachine consumable by the given count; the name must match
			// what the mini game manager registers.
			options.Add("Award 1 Spin", () => m_mini_game_manager.award_mini_game_consumable("SlotMachine", 1));
			options.Add("Award 5 Spins", () => m_mini_game_manager.award_mini_game_consumable("SlotMachine", 5));
			options.Add("Award 10 Spins", () => m_mini_game_manager.award_mini_game_consumable("SlotMachine", 10));
			options.Add("Hide Current Game", () => m_mini_game_manager.hide_game());
			
			open_menu(options);
		});
		
		function_dictionary.Add("[Chance Chip]", () => 
		                         {
			Dictionary<string, Action> options = new Dictionary<string, Action>();
			options.Add("Force 0 Chips", () => {});
			options.Add("Award 1 Chip", () => m_mini_game_manager.award_mini_game_consumable("ChanceChip", 1));
			options.Add("Award 5 Chips", () => m_mini_game_manager.award_mini_game_consumable("ChanceChip", 5));
			options.Add("Award 10 Chips", () => m_mini_game_manager.award_mini_game_consumable("ChanceChip", 10));
			// Queues the CoinShowerJackpot result as a forced reward, then awards one chip to play
			// it.
			options.Add("Award Jackpot", () => award_chance_chip_reward("CoinShowerJackpot"));
			options.Add("Hide Current Game", () => m_mini_game_manager.hide_game());
			
			open_menu(options);
		});
		// Available at this level as well as inside each game's submenu.
		function_dictionary.Add("Hide Current Game", () => m_mini_game_manager.hide_game());
		
		open_menu(function_dictionary);
	}

	/// <summary>
	/// Lists one entry per reward the slot game offers. If the game is not found, no submenu opens
	/// and the current screen stays.
	/// </summary>
	private void slots_winnings_menu()
	{
		MiniGame mini_game = m_mini_game_manager.get_mini_game_by_name("SlotMachine");

		if (mini_game != null)
		{
			Dictionary<string, Action> options = new Dictionary<string, Action>();

			foreach (MiniGameReward reward in mini_game.AvailableRewards)
			{
				// Rewards without a Reward object get no entry.
				if (reward.Reward != null)
				{
					// Copied into a local so each lambda captures its own identifier rather than
					// the loop variable. Two rewards with the same identifier would make Add
					// throw.
					string reward_identifier = reward.Reward.Identifier;
					options.Add("Award Slots " + reward_identifier, () => award_slot_machine_prize(reward_identifier));
				}
			}

			open_menu(options);
		}
	}

	private void puzzle_menu()
	{
		Dictionary<string, Action> function_dictionary = new Dictionary<string, Action>();
		function_dictionary.Add("Collect Puzzle Items", () => {});
		function_dictionary.Add("Gutter Puzzle Items", () => {});
		function_dictionary.Add("Discard Puzzle Items", () => {});
		// The only entry here with an action, and the manager decides which item comes next.
		function_dictionary.Add("Spawn Puzzle Item", () => m_puzzle_manager.spawn_next_puzzle_item());
		function_dictionary.Add("Spawn Ride Puzzle Item", () => {});
		function_dictionary.Add("Try To Increase Counters", () => {});
		function_dictionary.Add("Unlock Puzzle System", () => {});

		open_menu(function_dictionary);
	}
	
	private void gifts_menu()
	{
		Dictionary<string, Action> options = new Dictionary<string, Action>();
		// General Tab
		options.Add("+1 Inbox Gift", add_gift);
		options.Add("Unlimited Gifting", unlimited_gifting);
		
		// Coin Gifts
		options.Add("+1 Gift Coin", add_1_gift_coin);
		options.Add("Force 1 Gift Coin", force_1_gift_coin);
		options.Add("+10 Gift Coins", add_10_gift_coins);
		
		open_menu(options);
	}

	private void premium_items_menu()
	{
		Dictionary<string, Action> function_dictionary = new Dictionary<string, Action>();

		// The first argument names the slide-in button and the second the premium item it shows;
		// they differ only for coin walls.
		function_dictionary.Add("Gift Coins Button", () => show_bonus_button("GiftCoins", "GiftCoins"));
		function_dictionary.Add("Coin Shower Button", () => show_bonus_button("CoinShower", "CoinShower"));
		function_dictionary.Add("Giant Coin Button", () => show_bonus_button("GiantCoin", "GiantCoin"));
		function_dictionary.Add("Coin Walls Button", () => show_bonus_button("CoinWallsExtension", "CoinWalls"));
		function_dictionary.Add("Prize Box Button", () => show_bonus_button("PrizeBox", "PrizeBox"));
		function_dictionary.Add("Impulse Save Button", () => show_bonus_button("ImpulseSave", "ImpulseSave"));
		function_dictionary.Add("Speed Coin Button", () => show_bonus_button("SpeedCoin", "SpeedCoin"));

		open_menu(function_dictionary);
	}
	
	private void iap_menu()
	{
		Dictionary<string, Action> options = new Dictionary<string, Action>();
		// Both entries below go through helpers that return at once in a non-debug build.
		options.Add("Purchase Remove Ads", purchase_remove_ads);
		options.Add("Reset Remove Ads PPref", reset_remove_ads_player_pref);
		options.Add("Activate Sale Now", () => {});
		options.Add("Deactivate All Sales", () => {});
		options.Add("Force 1 Minute Sale", () => {});

		open_menu(options);
	}
	
	private void plugins_menu()
	{
		Dictionary<string, Action> options = new Dictionary<string, Action>();
		options.Add("Idle Interstitial", idle_interstitial);
		// Bound to m_ad_system when the screen is built, so set_ad_system must have run before
		// PLUGINS is chosen.
		options.Add("Show Banner", m_ad_system.show_banner);
		options.Add("Hide Banner", m_ad_system.hide_banner);
		options.Add("Next Banner", m_ad_system.next_banner);
		options.Add("Rate Us", rate_us);
		options.Add("Show OfferWall(Aarki)", show_offerwall_aarki);
		options.Add("Show OfferWall(TapJoy)", show_offerwall_tapjoy);
		options.Add("Show Flurry Video (coins)", show_video_ad_flurry_coins);
		options.Add("Show Flurry Video (DD)", show_video_ad_flurry_dozer_dollars);
		
		open_menu(options);
	}

	private void system_menu()
	{
		Dictionary<string, Action> options = new Dictionary<string, Action>();
		// Asks the resource manager to unload on the next frame, not now.
		options.Add("Unload Unused Resources", () => MonoBehaviourSingleton<ResourceManager>.Instance.unload_unused_assets_next_frame());
		options.Add("Load All Resources", () => ResourceManager.load_all_resources_debug());
		options.Add("Begin Input Logging", begin_input_logging);
		options.Add("End Input Logging", end_input_logging);

		open_menu(options);
	}
	#endregion

	#region Helper Methods

	private void idle_interstitial()
	{
		// The first argument names the interstitial to show; the two flags are passed straight
		// through.
		m_ad_system.show_interstitial("interstitial_ad_02", true, false);
	}

	private void add_1_coin()
	{
		add_coins_debug(1);
	}

	private void add_10_coins()
	{
		add_coins_debug(10);
	}

	private void add_100_coins()
	{
		add_coins_debug(100);
	}

	private void add_10000_coins()
	{
		add_coins_debug(10000);
	}

	private void add_100_xp()
	{
		// The false flag is passed straight through to add_xp.
		m_progression.add_xp(100, false);
	}

	private void increase_level_by_1()
	{
	}

	private void increase_level_by_10()
	{
	}

	private void add_dozer_dollar()
	{
		add_dozer_dollars_debug(1);
	}

	private void add_50_dozer_dollars()
	{
		add_dozer_dollars_debug(50);
	}

	private void pulse_coin_counter()
	{
		DisplayValueManager.pulse_coin_counter();
	}

	private void random_prize()
	{
		// The prize is spawned for the current machine and tagged as a debug cheat spawn.
		m_collections_manager.spawn_random_prize(m_machine.Identifier, CollectionsManager.PrizeSpawnType.DebugCheat);
	}

	private void random_coin()
	{
		// Turns a random coin already on the table into a special coin, chosen at random by the
		// machine, tagged as a debug spawn.
		CoinConverter.convert_random_coin_to_specific_special(m_machine.get_random_special_coin_prefab(), true, Coin.CoinSpawnType.DEBUG);
	}

	private void spawn_giant_coin()
	{
		CoinEffectDropGiant.Instance.apply_immediately();
	}

	private void dozer_dollar_coin()
	{
		// Looks up the prefab by type and subtype, here the dozer dollar coin.
		CoinConverter.convert_random_coin_to_specific_special(m_machine.get_coin_prefab_from_type("Dollar", "DozerDollar"), true, Coin.CoinSpawnType.DEBUG);
	}

	private void speed_up_plow()
	{
		m_machine.speed_up_plow();
	}

	private void speed_coin()
	{
		CoinConverter.convert_random_coin_to_specific_special(m_machine.get_coin_prefab_from_type("Speed"), true, Coin.CoinSpawnType.DEBUG);
	}

	private void coin_shower()
	{
		CoinEffectShower.Instance.apply();
	}

	private void force_1_coin()
	{
	}

	/// <summary>
	/// Going back first leaves the coin dropping screen; the close then hides the parent that
	/// navigate_back reopened.
	/// </summary>
	private void enable_random_auto_coin_drop()
	{
		navigate_back();
		close_menu();
		m_machine.AutodropMode = AutoCoinDropper.DropMode.Random;
	}

	private void enable_intelligent_auto_coin_drop()
	{
		navigate_back();
		close_menu();
		m_machine.AutodropMode = AutoCoinDropper.DropMode.Intelligent;
	}

	private void disable_auto_coin_drop()
	{
		navigate_back();
		close_menu();
		m_machine.AutodropMode = AutoCoinDropper.DropMode.Off;
	}

	private void unlock_all_prize_tiers()
	{
	}

	private void toggle_machine_unlock()
	{
		// A static flag, so it affects every machine select button and not only one instance.
		MachineSelectButton.ForceUnlockedMachines = !MachineSelectButton.ForceUnlockedMachines;
	}

	private void rate_us()
	{
		MonoBehaviourSingleton<RateApp>.Instance.show_rate_us_dialog();
	}

	private void coin_walls()
	{
		m_machine.raise_walls();
	}

	private void silver_burst_effect()
	{
		CoinEffectSilverBurst.Instance.apply();
	}

	private void gift_coin_effect()
	{
		CoinEffectGift.Instance.apply();
	}

	private void add_gift()
	{
		GiftManager.get_instance().add_gift_debug();
	}

	private void unlimited_gifting()
	{
		GiftManager.get_instance().enable_unlimited_gifting_debug();
	}

	private void force_1_gift_coin()
	{
		// Passes the gift type and amount to update_gift_amount, unlike the + entries, which
		// record received gifts.
		GiftManager.get_instance().update_gift_amount(GiftManager.GiftType.FriendCoin, 1);
	}

	private void add_1_gift_coin()
	{
		GiftManager.get_instance().record_gift_received(GiftManager.GiftType.FriendCoin, 1);
	}

	private void add_10_gift_coins()
	{
		GiftManager.get_instance().record_gift_received(GiftManager.GiftType.FriendCoin, 10);
	}

	/// <summary>
	/// The forced reward is queued before the single spin is awarded, so it is already waiting when
	/// that spin is granted.
	/// </summary>
	private void award_slot_machine_prize(string reward)
	{
		m_mini_game_manager.enqueue_forced_reward("SlotMachine", 1, reward);
		m_mini_game_manager.award_mini_game_consumable("SlotMachine", 1);
	}

	private void award_chance_chip_reward(string reward)
	{
		m_mini_game_manager.enqueue_forced_reward("ChanceChip", 1, reward);
		m_mini_game_manager.award_mini_game_consumable("ChanceChip", 1);
	}

	private void purchase_remove_ads()
	{
		apply_remove_ads_effect_debug();
	}

	private void reset_remove_ads_player_pref()
	{
		reset_remove_ads_player_pref_debug();
	}
	
	/// <summary>
	/// The provider is set as the default first, because show_offerwall takes no provider argument.
	/// </summary>
	private void show_offerwall_aarki()
	{
		m_offerwall_manager.set_default_provider(OfferWallProviders.Aarki);
		m_offerwall_manager.show_offerwall();
	}
	
	private void show_offerwall_tapjoy()
	{
		m_offerwall_manager.set_default_provider(OfferWallProviders.TapJoy);
		m_offerwall_manager.show_offerwall();
	}
	
	private void show_video_ad_flurry_coins()
	{
		// The current incentive is set before the video is requested, so the incentive already
		// names the coin reward when the ad is shown.
		MonoBehaviourSingleton<IncentiveManager>.Instance.set_current_incentive(IncentiveRewardCoins.Instance.Identifier);
		m_ad_system.show_interstitial("FlurryVideo", false, true);
	}

	private void show_video_ad_flurry_dozer_dollars()
	{
		// Same order as the coin video, with the dozer dollar incentive instead.
		MonoBehaviourSingleton<IncentiveManager>.Instance.set_current_incentive(IncentiveRewardDozerDollars.Instance.Identifier);
		m_ad_system.show_interstitial("FlurryVideo", false, true);
	}

	/// <summary>
	/// Leaves the system screen and closes the popup before input logging starts.
	/// </summary>
	private void begin_input_logging()
	{
		navigate_back();
		close_menu();
		MonoBehaviourSingleton<AutomationSetup>.Instance.start_input_logging();
	}

	private void end_input_logging()
	{
		navigate_back();
		close_menu();
		InputLogger.end_logging();
	}

	/// <summary>
	/// Shows a status message for 3 seconds, for example +50 Dozer Dollars! (Cheat) when given 50,
	/// then credits the amount as a debug cheat earning.
	/// </summary>
	private void add_dozer_dollars_debug(int dozer_dollars)
	{
		StatusMessage.show_message("+" + dozer_dollars.ToString() + " Dozer Dollars! (Cheat)", 3.0f);
		m_dozer_dollar_manager.add_dozer_dollars(dozer_dollars, DozerDollarManager.EarnType.DebugCheat, "Debug");
	}

	/// <summary>
	/// Public, so other code can call it. It does nothing in a non-debug build.
	/// </summary>
	public void add_coins_debug(int coins)
	{
		if (Debug.isDebugBuild == false)
		{
			return;
		}
		
		m_coin_manager.add_coin_to_player(coins, PlayerResourceChangeSource.Debug); // the HUD shows "+N Free Coins!(DEBUG)"
	}
	
	/// <summary>
	/// Unlocks the remove ads offer only in a debug build.
	/// </summary>
	private void apply_remove_ads_effect_debug()
	{
		if (Debug.isDebugBuild == false)
		{
			return;
		}
		
		IAPOfferActionRemoveAds.unlock();
	}

	private void reset_remove_ads_player_pref_debug()
	{
		if (Debug.isDebugBuild == false)
		{
			return;
		}
	}

	/// <summary>
	/// Hides every bonus button at once first, so only the requested one is shown. Example: the
	/// coin walls entry shows the CoinWallsExtension button for the CoinWalls item.
	/// </summary>
	private void show_bonus_button(string button_identifier, string premium_item_name)
	{
		m_bonus_item_slide_in_buttons.hide_all_bonus_buttons_immediate();
		m_bonus_item_slide_in_buttons.show_bonus_button(button_identifier, MonoBehaviourSingleton<BonusItemsManager>.Instance.get_item(premium_item_name));
	}
	#endregion

	#region Debug Methods

	/// <summary>
	/// Calls to this method are compiled away unless DEBUG is defined. The puzzle manager decides
	/// whether an item spawns from its counters.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	public void increment_puzzle_spawn_counters_debug()
	{
		m_puzzle_manager.try_to_spawn_item_via_counter();
	}

	#endregion
}
