using UnityEngine;
using System.Collections.Generic;

// MachineJackpot are used in the Jackpot game mode where the goal is hitting jackpots for lots of coins
public class MachineJackpot : Machine
{
	private const int MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY = 4;
	private const int TRINKET_DROP_INTERVAL = 3; // every third special coin drop
	private const int COIN_TOTAL_THRESHOLD_FOR_RED_COIN = 60;
	private const string SPECIAL_DROP_COUNTER_SAVE_KEY = "special_drop_counter";

	#region Serialized Member Variables
	// Serialized Members.
	[SerializeField] Coin m_dozer_dollar_coin_prefab = null;
	[SerializeField] Coin m_wall_coin_prefab         = null;
	[SerializeField] Coin m_red_coin_prefab          = null;
	[SerializeField] Coin m_blue_coin_prefab         = null;
	[SerializeField] Coin m_gift_coin_prefab         = null; // Orange Gift
	[SerializeField] Coin m_giant_coin_prefab        = null;
	[SerializeField] Coin m_slot_chip_prefab         = null;
	[SerializeField] Coin m_daily_quest_coin_prefab  = null;
	[SerializeField] Coin m_spin_wheel_coin_prefab   = null;
	[SerializeField] Coin m_scratch_off_coin_prefab  = null;
	[SerializeField] Coin m_xp_15_prefab             = null;
	[SerializeField] Coin m_xp_30_prefab             = null;
	[SerializeField] Coin m_xp_50_prefab             = null;
	[SerializeField] Coin m_xp_75_prefab             = null;
	[SerializeField] Coin m_xp_100_prefab            = null;
	[SerializeField] Coin m_xp_125_prefab            = null;
	[SerializeField] Coin m_xp_150_prefab            = null;
	[SerializeField] Coin m_xp_200_prefab            = null;
	[SerializeField] Coin m_chip_stack_2_prefab      = null;
	[SerializeField] Coin m_chip_stack_3_prefab      = null;
	[SerializeField] Coin m_chip_stack_4_prefab      = null;
	[SerializeField] Coin m_chip_stack_burst_prefab  = null;
	[SerializeField] Coin m_gem_10k_prefab           = null;
	[SerializeField] Coin m_gold_10k_prefab          = null;
	[SerializeField] Coin m_seasonal_coin_prefab     = null;
	[SerializeField] Coin m_timed_boost_multiplier_shake_points_prefab                   = null;
	[SerializeField] Coin m_timed_boost_multiplier_crafting_item_spawn_rate_prefab       = null;
	[SerializeField] Coin m_timed_boost_multiplier_crafting_item_rare_spawn_weight_prefab= null;
	[SerializeField] Coin m_timed_boost_bonus_mode_prefab                                = null;
	[SerializeField] Coin m_instant_boost_speed_dozer_prefab             = null;
	[SerializeField] Coin m_instant_boost_giant_coin_shower_prefab       = null;
	[SerializeField] Coin m_instant_boost_mega_push_with_coin_wave_prefab= null;
	[SerializeField] Coin m_instant_boost_jackpot_sequence_prefab        = null;
	[SerializeField] ResourceID m_scratch_off_mini_game_resource_id 	 = null;
	#endregion
	
	// A flag that indicates the original FTUE in this machine has already been run.
	private static bool m_has_original_ftue_been_activated = false;

	#region Machine Implementation 
	public override void init(NamedValue<float> barrier_duration)
	{
		base.init(barrier_duration);

		// Fill up list of coin prefabs.
		m_coin_list = new List<Coin>();
		// Order matters, because get_coin_prefab_from_type returns the first match per group.
		// Every entry is dereferenced later without a null check, so each serialized prefab must
		// be assigned.
		m_coin_list.Add(m_default_coin_prefab);
		m_coin_list.Add(m_dozer_dollar_coin_prefab);
		m_coin_list.Add(m_wall_coin_prefab);
		m_coin_list.Add(m_red_coin_prefab);
		m_coin_list.Add(m_blue_coin_prefab);
		m_coin_list.Add(m_gift_coin_prefab);
		m_coin_list.Add(m_giant_coin_prefab);
		m_coin_list.Add(m_slot_chip_prefab);
		m_coin_list.Add(m_daily_quest_coin_prefab);
		m_coin_list.Add(m_spin_wheel_coin_prefab);
		m_coin_list.Add(m_xp_15_prefab);
		m_coin_list.Add(m_xp_30_prefab);
		m_coin_list.Add(m_xp_50_prefab);
		m_coin_list.Add(m_xp_75_prefab);
		m_coin_list.Add(m_xp_100_prefab);
		m_coin_list.Add(m_xp_125_prefab);
		m_coin_list.Add(m_xp_150_prefab);
		m_coin_list.Add(m_xp_200_prefab);
		m_coin_list.Add(m_chip_stack_2_prefab);
		m_coin_list.Add(m_chip_stack_3_prefab);
		m_coin_list.Add(m_chip_stack_4_prefab);
		m_coin_list.Add(m_chip_stack_burst_prefab);
		m_coin_list.Add(m_gem_10k_prefab);
		m_coin_list.Add(m_gold_10k_prefab);
		m_coin_list.Add(m_scratch_off_coin_prefab);
		m_coin_list.Add(m_seasonal_coin_prefab);
		m_coin_list.Add(m_timed_boost_multiplier_shake_points_prefab);
		m_coin_list.Add(m_timed_boost_multiplier_crafting_item_spawn_rate_prefab);
		m_coin_list.Add(m_timed_boost_multiplier_crafting_item_rare_spawn_weight_prefab);
		m_coin_list.Add(m_timed_boost_bonus_mode_prefab);
		m_coin_list.Add(m_instant_boost_speed_dozer_prefab);
		m_coin_list.Add(m_instant_boost_giant_coin_shower_prefab);
		m_coin_list.Add(m_instant_boost_mega_push_with_coin_wave_prefab);
		m_coin_list.Add(m_instant_boost_jackpot_sequence_prefab);

		// The jackpot singletons are initialised after the coin list is filled and after
		// base.init.
		MonoBehaviourSingleton<JackpotSlotMachine>.Instance.init();
		MonoBehaviourSingleton<JackpotSlotMachineUI>.Instance.init();
		MonoBehaviourSingleton<JackpotLetterManager>.Instance.init();
		MonoBehaviourSingleton<JackpotTutorialManager>.Instance.init();
		MonoBehaviourSingleton<DiceManager>.Instance.init();

		// The scratch-off resource is loaded before its manager's init. shutdown reverses this,
		// stopping the manager before unloading.
		ResourceLoader.get_loader_from_id(m_scratch_off_mini_game_resource_id).load();
		MonoBehaviourSingleton<ScratchOffManager>.Instance.init();
		
	}
	
	protected override void init_default_rubber_banding_coin_weights()
	{
		string[] weight_item_names = {
			m_blue_coin_prefab.GroupId,
			m_dozer_dollar_coin_prefab.GroupId,
			m_gift_coin_prefab.GroupId,
			m_red_coin_prefab.GroupId,
			m_chip_stack_2_prefab.GroupId,
			m_chip_stack_burst_prefab.GroupId,
			m_wall_coin_prefab.GroupId,
			m_xp_15_prefab.GroupId,
			m_slot_chip_prefab.GroupId,
			m_daily_quest_coin_prefab.GroupId,
			m_spin_wheel_coin_prefab.GroupId,
		};
		
		// assign the weights to the dictionary
		RandomCoinSelector.init_default_weights(weight_item_names, "CoinWeights");
		// A multiplier of 0 for the ChipStack group removes the bonus weighting for silver coins.
		RandomCoinSelector.set_bonus_multiplier(m_chip_stack_2_prefab.GroupId, 0.0f); // Silver coins get detracted if they're on the board.
	}
	
	// this function is run by the menu's after screen changed listener event
	// switch which screen we want to open based upon the current states and variables
	// called from the Machine::Menus_on_after_screen_change_listener() listener when menu screen change is completed
	protected override void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed)
	{
		base.on_after_screen_change_listener(old_screen, new_screen, screen_was_forced_to_changed);

		// All routing happens only on arrival at the Main screen.
		if(new_screen != ScreenType.Main)
			return;

		// are we running the show screen?
		if(StateScript.IsNewPlayer &&
		   !m_has_original_ftue_been_activated &&  // we run the original OT only 1x (back from BOT scenes)
		   !TutorialManager.IgnorePlayerRedirects) // dont run the message when the player is skipping levels
		{
			// Only update the coin display here, since the other UI elements are being hidden for the tutorial.
			MonoBehaviourSingleton<CoinManagerUI>.Instance.update_coin_amount();
			
			// The tutorial is registered before it is shown, so the dismiss listener is attached
			// when it appears.
			MonoBehaviourSingleton<HUDManager>.Instance.TapHereHidden = true;
			MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_you_have_coins_ftue, on_tutorial_dismissed_listener);
			MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_you_have_coins_ftue);
			
			// Tell the game we've shown the welcome screen to the user already this session.
			s_welcome_screen_shown_during_session = true;
		}
		else if(!s_welcome_screen_shown_during_session)
		{
			// Offline regen is processed just before the first Welcome screen of the session. This
			// runs only when the new-player tutorial branch did not fire.
			MonoBehaviourSingleton<RegenManager>.Instance.handle_offline_item_regen();
			
			// Force a transition to the Welcome screen.
			Menus.set_screen(ScreenType.Welcome, false);
			
			// Tell the game we've shown the welcome screen to the user already this session.
			s_welcome_screen_shown_during_session = true;
		}
		else if(old_screen == ScreenType.Welcome)
		{
			MonoBehaviourSingleton<CoinManagerUI>.Instance.update_coin_amount(); // make sure we update the coin manager to reflect the current balance

			// Play the scratch-off mini-game upon returning to the main menu scene, if we have points to give.
			// However, don't show the mini-game if we're waiting for reward game confirmation to show
			if (MonoBehaviourSingleton<ScratchOffManager>.Instance.CurrentPointsEarned > 0)
			{
				MonoBehaviourSingleton<ScratchOffManager>.Instance.resume_play_from_quit();
			}
			else if(SeasonalContentManager.Instance.IsWaitingtoShowRewardGame)
			{
				SeasonalContentManager.Instance.show_reward_game();
			}
		}
		
		// Play the reward game, if applicable
		else if(SeasonalContentManager.Instance.IsWaitingtoShowRewardGame)
		{
			SeasonalContentManager.Instance.show_reward_game();
		}
	}

	public override void shutdown()
	{
		base.shutdown();

		// The jackpot singletons undo their init, so that the next load of the machine subscribes them once.
		MonoBehaviourSingleton<JackpotSlotMachine>.Instance.shutdown();
		MonoBehaviourSingleton<JackpotSlotMachineUI>.Instance.shutdown();
		MonoBehaviourSingleton<JackpotLetterManager>.Instance.shutdown();
		MonoBehaviourSingleton<JackpotTutorialManager>.Instance.shutdown();
		MonoBehaviourSingleton<ScratchOffManager>.Instance.shutdown();
		ResourceLoader.get_loader_from_id(m_scratch_off_mini_game_resource_id).unload();
	}

	public override GameObject get_random_special_coin_prefab(bool update_weights)
	{
		if (SpecialCoinRubberBandingEnabled)
		{
			return get_random_special_coin_prefab_rubberbanded(update_weights);
		}
		else
		{
			// Copy the list so that adding XP, wall and dollar coins never mutates
			// m_special_coin_types.
			List<Coin> special_coin_types_for_selection = new List<Coin>(m_special_coin_types);
			special_coin_types_for_selection.AddRange(get_available_xp_coin_types());
			if (FeaturePrerequisite.are_feature_prerequisites_met(m_wall_coin_prefab.gameObject))
				special_coin_types_for_selection.Add(m_wall_coin_prefab);
			if (CanSpawnPremiumCurrencyCoin)
			{
				special_coin_types_for_selection.Add(m_dozer_dollar_coin_prefab);
			}

			Coin selected_coin = Machine.get_random_coin_from_list(special_coin_types_for_selection);

			if (null == selected_coin)
			{
				return null;
			}

			return selected_coin.gameObject;
		}
	}

	private GameObject get_random_special_coin_prefab_rubberbanded(bool update_weights)
	{
		List<Coin> special_coin_types_for_selection = get_available_xp_coin_types();
		// Items are enabled or disabled on every call, so weights follow the current prerequisites
		// and premium-currency state rather than a snapshot.
		RandomCoinSelector.enable_item             (m_dozer_dollar_coin_prefab.GroupId, CanSpawnPremiumCurrencyCoin);
		RandomCoinSelector.enable_item             (m_wall_coin_prefab.GroupId        , FeaturePrerequisite.are_feature_prerequisites_met(m_wall_coin_prefab.gameObject));
		RandomCoinSelector.enable_item             (m_spin_wheel_coin_prefab.GroupId  , FeaturePrerequisite.are_feature_prerequisites_met(m_spin_wheel_coin_prefab.gameObject));
		// The XP15 group id stands for all XP coins. It is enabled only when at least one XP coin
		// is available. Its bonus multiplier is the number available, so with 3 XP coins unlocked
		// the XP slot weighs three times as much.
		RandomCoinSelector.enable_item             (m_xp_15_prefab.GroupId            , special_coin_types_for_selection.Count > 0);
		RandomCoinSelector.enable_item             (m_scratch_off_coin_prefab.GroupId , FeaturePrerequisite.are_feature_prerequisites_met(m_scratch_off_coin_prefab.gameObject));
		RandomCoinSelector.set_bonus_multiplier    (m_xp_15_prefab.GroupId            , special_coin_types_for_selection.Count);

		string selected_coin;
		
		// choose from the current coin weights
		selected_coin = RandomCoinSelector.choose_item(update_weights);
		
		// When the XP slot wins, the concrete XP coin is picked uniformly from the available ones.
		// An empty list returns null.
		if (selected_coin == m_xp_15_prefab.GroupId)
		{
			Coin selected_coin_xp = Machine.get_random_coin_from_list(special_coin_types_for_selection);
			return (null != selected_coin_xp) ? selected_coin_xp.gameObject : null;
		}
		
		// return the coin prefab
		return get_coin_prefab_from_type(selected_coin);
	}

	public override GameObject get_coin_prefab_from_type(string type_id, string item_id = null)
	{			
		// If the coin list is null or empty, there's a problem that needs to be reported.
		if (m_coin_list.is_null_or_empty())
			return null;
		
		string swapped_type_id = type_id;

		// Legacy or colour type names are mapped onto a GroupId plus ItemId. Any type not listed
		// is matched as its own GroupId.
		switch (type_id)
		{
		    case "Gold":
			    swapped_type_id = "Basic";
			    break;
		    case "Orange":
			    swapped_type_id = "Gift";
			    break;
		    case "Teal":
			    swapped_type_id = "Wall";
			    break;
		    case "XP15":
			    swapped_type_id = "XP";
			    item_id = "15";
			    break;
		    case "XP30":
			    swapped_type_id = "XP";
			    item_id = "30";
			    break;
		    case "XP50":
			    swapped_type_id = "XP";
			    item_id = "50";
			    break;
		    case "XP75":
			    swapped_type_id = "XP";
			    item_id = "75";
			    break;
		    case "XP100":
			    swapped_type_id = "XP";
			    item_id = "100";
			    break;
		    case "XP125":
			    swapped_type_id = "XP";
			    item_id = "125";
			    break;
		    case "XP150":
			    swapped_type_id = "XP";
			    item_id = "150";
			    break;
		    case "XP200":
			    swapped_type_id = "XP";
			    item_id = "200";
			    break;
		    case "Silver":
			    swapped_type_id = "ChipStack";
				// "Silver" resolves through get_random_chip_stack_by_weights. That helper looks up
				// "ChipStack2", so this is always ChipStack item "2". If that prefab is missing,
				// GetComponent is called on null.
				GameObject silverCoin = get_random_chip_stack_by_weights();
				item_id = silverCoin.GetComponent<Coin>().ItemId;
			    break;
			case "ChipStack2":
				swapped_type_id = "ChipStack";
			    item_id = "2";
			    break;
		    case "ChipStack3":
			    swapped_type_id = "ChipStack";
			    item_id = "3";
			    break;
		    case "ChipStack4":
			    swapped_type_id = "ChipStack";
			    item_id = "4";
			    break;
		    case "ChipSlots":
			    swapped_type_id = "Slots";
			    break;
		}
		
		if(swapped_type_id=="Basic")
		{
			// Basic coins are matched by group alone. Any item id passed in is dropped, so the
			// first Basic prefab in the list wins.
			item_id = null; // remove the item id
		}
		
		// Gem:
		// becomes 'Gem10k' for item id '10k'
		// becomes a normal 'Dollar' for all other Gem prefab items 
		if(swapped_type_id=="Gem")
		{
			// A Gem item id of "10k" maps to the Gem10k group. Every other Gem id falls back to
			// the Dollar group, and its item id is still applied to that group.
			if(item_id=="10k")
			{
				swapped_type_id = "Gem10k";
			}
			else
			{
				swapped_type_id = "Dollar";
			}
		}
		
		int count = m_coin_list.Count;
		Coin smach = null;

		// A linear scan in m_coin_list order, where the first match wins. With a null or empty
		// item_id, the first prefab of the group is returned. This means list order in init
		// decides which prefab is chosen.
		for (int m = 0; m < count; m++)
		{
			smach = m_coin_list[m];

			if (smach.GroupId == swapped_type_id)  // This is the fundamental core type found in the machine
			{
				// With an item id given, only an exact ItemId match in the group counts. No match
				// anywhere returns null.
				if(string.IsNullOrEmpty(item_id) || smach.ItemId == item_id) //  |OR| This is a Non-Core type where the item_id is found in the machine group
				{
					// return the found prefab
					return smach.gameObject;
				}
			}
		}

		return null;
	}

	private List<Coin> get_available_xp_coin_types()
	{
		// Put all XP coins in available category to the list first that are available to spawn
		List<Coin> special_coin_types_for_selection = new List<Coin>();
		foreach (Coin coin in m_coin_list)
		{
			if (coin.IsCategoryXpCoin && FeaturePrerequisite.are_feature_prerequisites_met(coin.gameObject))
			{
				special_coin_types_for_selection.Add(coin);
			}
		}
		return special_coin_types_for_selection;
	}

	protected override void on_silver_bonus_listener()
	{
		// The bonus converts a random board coin into a ChipStack2 silver coin.
		CoinConverter.convert_random_coin_to_specific_special(get_random_chip_stack_by_weights(), true, Coin.CoinSpawnType.Normal);
	}
	
	protected override void on_spawn_special_listener()
	{
		spawn_special();
	}

	public override void spawn_special()
	{
		int non_silver_special_coins_in_play = 0;
		int num_red_coins_on_field = 0;
		foreach (ItemCollectable coin_item in MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField)
		{
			if (coin_item.SystemId == "Coin")
			{
				if (coin_item.GroupId != "Basic" && coin_item.GroupId != "ChipStack")
				{
					non_silver_special_coins_in_play++;
				}

				if (coin_item.GroupId == "Red")
				{
					num_red_coins_on_field++;
				}
			}
		}

		// The cap scales with the bonus-mode factor. For example, a factor of 2 allows up to 7
		// non-silver specials, and the drop is refused at 8. Basic and ChipStack coins never count
		// toward the cap.
		bool can_drop_more_special_coins = non_silver_special_coins_in_play < MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY * s_timed_boost_bonus_mode.ActiveFactorMaxSpecialCoinsOnField;

		// The default of TRINKET_DROP_INTERVAL - 1 makes the first drop with no saved value a
		// prize attempt. The value is persisted, so the three-drop cycle carries on across
		// sessions.
		int special_drop_counter = SaveSystemHelper.get_int(SPECIAL_DROP_COUNTER_SAVE_KEY, TRINKET_DROP_INTERVAL - 1);

		GameObject selected_special_coin = null;

		// limited number of trinkets - this is only normal cycled drop of trinkets without the boosts - 'Prize Track'
		if (special_drop_counter == TRINKET_DROP_INTERVAL - 1)
		{
			// This can return null when no prize is within limits. The FTUE and normal paths below
			// then run in the same call, so a prize slot is never lost as an empty drop.
			selected_special_coin = MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_random_prize_within_limits(Identifier, CollectionsManager.PrizeSpawnType.Normal);
		}

		// Only spawn FTUE or other special coins if we're not spawning a trinket coin.
		if(selected_special_coin == null)
		{
			// FTUE coins use a special spawn type.
			int coinIndexForFTUESave = MonoBehaviourSingleton<FTUESpawnManager>.Instance.CurrentCoinIndex;
			// CurrentCoinIndex is read before get_next_coin, so the save index belongs to the coin
			// being spawned and not to the next one.
			FTUECoinSpawn ftueSpawn = MonoBehaviourSingleton<FTUESpawnManager>.Instance.get_next_coin();
			if(ftueSpawn != null && ftueSpawn.Coin != null)
			{
				CoinConverter.convert_closest_coin_to_specific_special(ftueSpawn.SpawnPoint, ftueSpawn.Coin, true, Coin.CoinSpawnType.FTUE, coinIndexForFTUESave);
			}
			// Other specials
			else
			{
				// Calculate the special coin for normal cycle or active boost spawns.
				if(can_drop_more_special_coins)
				{
					// Check if there are too many coins sitting on the board ... to avoid overflow.
					int threshold = COIN_TOTAL_THRESHOLD_FOR_RED_COIN;
					// With more than 60 coins on the board, a red coin is forced, but only when
					// none is on the field. Otherwise the normal weighted pick is used.
					if(MonoBehaviourSingleton<ItemStorage>.Instance.NumCoinsOnBoard > threshold)
					{
						// Only drop a red coin if none is on the field yet.
						if(num_red_coins_on_field <= 0)
						{
							selected_special_coin = m_red_coin_prefab.gameObject;
						}
						else
						{
							selected_special_coin = get_random_special_coin_prefab(true);
						}
					}
					else
					{
						selected_special_coin = get_random_special_coin_prefab(true);
					}
				}
				else
				{
					// too many non silver special coins on the field - drop a chip stack instead
					selected_special_coin = get_random_chip_stack_by_weights();
				}

				// This runs even when no prize or FTUE coin was chosen. selected_special_coin may
				// be null here if the random pick returned null.
				CoinConverter.convert_random_coin_to_specific_special(selected_special_coin, true, Coin.CoinSpawnType.Normal);
			}
		}
		
		// Now cycle the special coin drop counter for normal spawns and saved the updated value..
		special_drop_counter++;
		// The counter only reaches TRINKET_DROP_INTERVAL - 1 on every third call, so a prize is
		// tried on calls 1, 4, 7 and so on. With the default of 2, a fresh save tries a prize on
		// its very first special drop. The modulo keeps the stored value in 0..2.
		special_drop_counter %= TRINKET_DROP_INTERVAL;
		
		SaveSystemHelper.set_int(SPECIAL_DROP_COUNTER_SAVE_KEY, special_drop_counter);
	}

	public override Coin handle_basic_coin_landing_conversion(Coin landed_coin)
	{
		Coin converted_coin = landed_coin;
		// The landed coin is returned unchanged when conversion is not allowed.
		if (can_change_basic_to_silver_on_landing())
		{
			converted_coin = CoinConverter.convert_coin_to_special(landed_coin, get_random_chip_stack_by_weights(), true, Coin.CoinSpawnType.SilverBonus, -1);
		}

		return converted_coin;
	}

	#endregion

	#region Helper Functions
	// Get's the random chip stack based on the given weights
	private GameObject get_random_chip_stack_by_weights()
	{
		GameObject new_chip_stack = get_coin_prefab_from_type("ChipStack2");
		return new_chip_stack;
	}
	#endregion
}
