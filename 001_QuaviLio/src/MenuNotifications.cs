/*
 * Keeps registry-backed flags and counters for the menu's notification badges and sums most of
 * them into one menu total. init reads the cooldown lengths, registers each value under a string
 * key in NamedValueRegistry.Root, creates one timer per cooldown, subscribes to events from many
 * managers, and then seeds most values from current game state. Later, each event handler
 * recomputes one notification, mostly through private properties whose setters store the value and
 * recompute the total. When a feature is opened or clicked, its flag is cleared and a one-shot
 * timer, ticked from Update, re-evaluates it afterwards; for several features an expired flag
 * blocks showing it again until then.
 */
using UnityEngine;

/**
Handler to determine if a menu notification needs to be displayed
*/

public class MenuNotifications : MonoBehaviourSingleton<MenuNotifications>
{
	/// <summary>
	/// Cooldown lengths in seconds, filled by init: four come from ABVariables and the daily quest
	/// and crafting chest ones are fixed at 30. There is no premium currency length; that timer
	/// reuses the free coins length.
	/// </summary>
	private float m_spin_wheel_notification_cooldown_in_seconds;
	private float m_shop_notification_cooldown_in_seconds;
	private float m_free_coins_notification_cooldown_in_seconds;
	private float m_boosts_notification_cooldown_in_seconds;
	private float m_daily_quest_notification_cooldown_in_seconds;
	private float m_crafting_chest_notification_cooldown_in_seconds;

	/// <summary>
	/// One timer per cooldown, created in init and ticked only from Update; each one is re-armed
	/// with its own cooldown listener whenever the matching feature is dismissed, opened or
	/// clicked.
	/// </summary>
	private Timer m_spin_wheel_notification_cooldown_timer;
	private Timer m_shop_notification_cooldown_timer;
	private Timer m_free_coins_notification_cooldown_timer;
	private Timer m_free_premium_currency_notification_cooldown_timer;
	private Timer m_boosts_notification_cooldown_timer;
	private Timer m_daily_quest_notification_cooldown_timer;
	private Timer m_crafting_chest_notification_cooldown_timer;

	/// <summary>
	/// Holds the sum written by refresh_menu_button_notification_counter; the other registry values
	/// feed into it.
	/// </summary>
	private NamedValueInt		m_menu_notifications_counter;
	/// <summary>
	/// Machine one and two are always written together with the same value and add at most 1 to the
	/// total.
	/// </summary>
	private NamedValueBool 		m_is_machine_two_notification_visible;
	private NamedValueBool 		m_is_machine_one_notification_visible;
	private NamedValueBool      m_is_treasure_notification_visible;

	/// <summary>
	/// Ranges from 0 to 2: one for an enabled sale plus one for an active offer pack, and it is
	/// added to the total as is.
	/// </summary>
	private NamedValueInt		m_shop_notification_counter;

	/// <summary>
	/// Not part of the menu total, and its setter does not call refresh, so writing it changes only
	/// this registry value.
	/// </summary>
	private NamedValueInt		m_prize_puzzle_notification_counter;

	private NamedValueBool      m_is_spin_wheel_notification_visible;
	private NamedValueBool      m_is_slot_machine_notification_visible;
	private NamedValueBool      m_is_free_coins_notification_visible;
	private NamedValueBool      m_is_free_premium_currency_notification_visible;
	private NamedValueBool      m_is_boosts_notification_visible;
	private NamedValueBool      m_is_daily_quest_notification_visible;
	private NamedValueBool      m_is_puzzle_system_unlocked_notification_visible;
	private NamedValueBool		m_is_menu_new_badge_active;
    private NamedValueBool      m_is_sweepstakes_prize_notification_visible;
	/// <summary>
	/// Stays false until init has created every registry value; refresh returns early before then,
	/// because the handles it reads are still unset.
	/// </summary>
	private bool				m_is_initialized = false;
	/// <summary>
	/// Set once the lifetime winnings dialog opens; no code in this class sets it back to false, so
	/// later history updates keep the sweepstakes flag off.
	/// </summary>
	private bool				m_is_sweepstakes_prize_notification_suppressed = false;
	/// <summary>
	/// Each is true while no cooldown runs. The free coins and premium currency setters drop every
	/// write while it is false, even false, whereas the boosts, daily quest and treasure setters
	/// still let false through.
	/// </summary>
	private bool				m_free_coins_cooldown_expired = true;
	private bool				m_free_premium_currency_cooldown_expired = true;
	private bool				m_boosts_cooldown_expired = true;
	private bool				m_daily_quest_cooldown_expired = true;
	private bool				m_crafting_chest_cooldown_expired = true;

	public bool IsMachineTwoNotificationVisible
	{
		get { return m_is_machine_two_notification_visible.get_value(); }
	}
	
	/// <summary>
	/// No expired flag gates this property, so any write, including one from the video status
	/// handler during a cooldown, takes effect at once.
	/// </summary>
	private bool IsSpinWheelNotificationVisible
	{
		get { return m_is_spin_wheel_notification_visible.get_value(); }
		set { m_is_spin_wheel_notification_visible.set_value( value );
			  refresh_menu_button_notification_counter();
		}
	}
	
	/// <summary>
	/// Written only by the jackpot spins handler, which passes true while the machine has more than
	/// zero spins.
	/// </summary>
	private bool IsSlotMachineNotificationVisible
	{
		get { return m_is_slot_machine_notification_visible.get_value(); }
		set { m_is_slot_machine_notification_visible.set_value( value );
			refresh_menu_button_notification_counter();
		}
	}

	private bool IsFreeCoinsNotificationVisible
	{
		get { return m_is_free_coins_notification_visible.get_value(); }
		// While the cooldown runs, both true and false are ignored, so the click handler must
		// clear the flag before it marks the cooldown as running.
		set { if(m_free_coins_cooldown_expired)
			{
				m_is_free_coins_notification_visible.set_value( value );
				refresh_menu_button_notification_counter();
			}
		}
	}

	private bool IsFreePremiumCurrencyNotificationVisible
	{
		get { return m_is_free_premium_currency_notification_visible.get_value(); }
		set { if(m_free_premium_currency_cooldown_expired)
			{
				m_is_free_premium_currency_notification_visible.set_value( value );
				refresh_menu_button_notification_counter();
			}
		}
	}

	private bool IsBoostsNotificationVisible
	{
		get { return m_is_boosts_notification_visible.get_value(); }
		// The !value term lets a hide through mid-cooldown: with the cooldown running, true is
		// dropped and false is stored, and refresh runs only when a write is stored.
		set { if(m_boosts_cooldown_expired || !value)
			{
				m_is_boosts_notification_visible.set_value( value );
				refresh_menu_button_notification_counter();
			}
		}
	}
	
	private bool IsTreasureNotificationVisible
	{
		get { return m_is_treasure_notification_visible.get_value(); }
		// Every write, hide included, is dropped while crafting is locked; once unlocked, it
		// follows the same cooldown rule as boosts.
		set { if(MonoBehaviourSingleton<CraftingManager>.Instance.IsUnlocked && (m_crafting_chest_cooldown_expired || !value ))
			{
				m_is_treasure_notification_visible.set_value( value );
				// Rebuilds the prize puzzle counter from both flags: puzzle visible and treasure
				// true gives 1 + 1 = 2, puzzle hidden and treasure false gives 0.
				PrizePuzzleNotificationCounter = (IsPuzzleSystemUnlockedNotificationVisible ? 1 : 0) + (value ? 1 : 0);
				refresh_menu_button_notification_counter();
			}
		}
	}
	
	private bool IsPuzzleSystemUnlockedNotificationVisible
	{
		get { return m_is_puzzle_system_unlocked_notification_visible.get_value(); }
		set { m_is_puzzle_system_unlocked_notification_visible.set_value( value );
			// Sets the prize puzzle counter from this flag alone, 1 or 0, without adding the
			// treasure flag.
			PrizePuzzleNotificationCounter = (value ? 1 : 0);
			refresh_menu_button_notification_counter();
		}
	}
	
	private bool IsDailyQuestNotificationVisible
	{
		get { return m_is_daily_quest_notification_visible.get_value(); }
		set { if(m_daily_quest_cooldown_expired || !value)
			{
				m_is_daily_quest_notification_visible.set_value( value );
				refresh_menu_button_notification_counter();
			}
		}
	}
	
	private int ShopNotificationCounter
	{
		get { return m_shop_notification_counter.get_value(); }
		set { m_shop_notification_counter.set_value( value );
			refresh_menu_button_notification_counter();
		}
	}

	private int PrizePuzzleNotificationCounter
	{
		get { return m_prize_puzzle_notification_counter.get_value(); }
		set { m_prize_puzzle_notification_counter.set_value( value ); }
	}

	public void init()
	{

		// Start and Stop bracket the whole of init with an empty label.
		StopwatchHelper.Start( string.Empty );

		// Four cooldown lengths come from ABVariables values read once here, so a later change to
		// them does not reach timers armed afterwards.
		m_spin_wheel_notification_cooldown_in_seconds = ABVariables.TOAST_NOTIFICATION_BADGE_SPIN_WHEEL_COOLDOWN.Value;
		m_shop_notification_cooldown_in_seconds = ABVariables.TOAST_NOTIFICATION_BADGE_SHOP_COOLDOWN.Value;
		m_free_coins_notification_cooldown_in_seconds = ABVariables.TOAST_NOTIFICATION_BADGE_FREE_COINS_COOLDOWN.Value;
		m_boosts_notification_cooldown_in_seconds = ABVariables.TOAST_NOTIFICATION_BADGE_SEASONAL_PRIZE_COOLDOWN.Value;
		m_daily_quest_notification_cooldown_in_seconds = 30f;
		m_crafting_chest_notification_cooldown_in_seconds = 30f;
		
		// Each set_int or set_bool call passes a key and a default and returns the handle kept in
		// the field; every later read and write in this class goes through these handles.
		m_menu_notifications_counter 					= NamedValueRegistry.Root.set_int("HUD.MenuNotifications", 0 );

		m_is_treasure_notification_visible 				= NamedValueRegistry.Root.set_bool("ScreenMenu.IsTreasureNotificationVisible", false );
		m_is_spin_wheel_notification_visible 			= NamedValueRegistry.Root.set_bool("ScreenMenu.IsSpinWheelNotificationVisible", false );
		m_is_slot_machine_notification_visible 			= NamedValueRegistry.Root.set_bool("ScreenMenu.IsSlotMachineNotificationVisible" , false);

		m_is_machine_two_notification_visible 			= NamedValueRegistry.Root.set_bool("ScreenMenu.IsMachineTwoNotificationVisible",	 false );
		m_is_machine_one_notification_visible 			= NamedValueRegistry.Root.set_bool("ScreenMenu.IsMachineOneNotificationVisible" , false );

		m_shop_notification_counter 					= NamedValueRegistry.Root.set_int("ScreenMenu.ShopNotificationCounter", 0 );

		m_is_free_coins_notification_visible 			= NamedValueRegistry.Root.set_bool("ScreenMenu.IsFreeCoinsNotificationVisible", false );
		m_is_free_premium_currency_notification_visible = NamedValueRegistry.Root.set_bool("ScreenMenu.IsFreePremiumCurrencyNotificationVisible", false );
		m_is_boosts_notification_visible 				= NamedValueRegistry.Root.set_bool("ScreenMenu.IsBoostsNotificationVisible" , false );

		m_is_puzzle_system_unlocked_notification_visible= NamedValueRegistry.Root.set_bool("ScreenMenu.IsPuzzleSystemUnlockedNotificationVisible", false );
		m_prize_puzzle_notification_counter 			= NamedValueRegistry.Root.set_int("ScreenMenu.PrizePuzzleNotificationCounter", 0 );

		m_is_daily_quest_notification_visible 			= NamedValueRegistry.Root.set_bool("ScreenMenu.IsDailyQuestsNotificationVisible" , false );

		m_is_menu_new_badge_active						= NamedValueRegistry.Root.set_bool("ScreenMenu.IsMenuNewBadgeActive", false );
		m_is_sweepstakes_prize_notification_visible 	= NamedValueRegistry.Root.set_bool("ScreenMenu.IsSweepstakesPrizeNotificationVisible", false );

		// Timers are created before any handler is subscribed, so no handler subscribed below can
		// reach a null timer.
		m_spin_wheel_notification_cooldown_timer = new Timer();
		m_shop_notification_cooldown_timer = new Timer();
		m_free_coins_notification_cooldown_timer = new Timer();
		m_free_premium_currency_notification_cooldown_timer = new Timer();
		m_boosts_notification_cooldown_timer = new Timer();
		m_daily_quest_notification_cooldown_timer = new Timer();
		m_crafting_chest_notification_cooldown_timer = new Timer();

		// No handler is removed anywhere in this class, and each call to init adds every handler
		// again, so a second call would run each handler twice per event.
		Machine.on_machine_highlight_updated_event += on_machine_highlight_updated_listener;
		ShopManager.on_shop_status_updated_event += on_shop_status_updated_listener;
		SpinWheelManager.on_spin_wheel_screen_dismiss_event += on_spin_wheel_screen_dismiss_listener;
		SpinWheelManager.on_spin_wheel_video_status_changed_event += on_spin_wheel_video_status_changed_listener;
		DialogShop.on_shop_opened_event += on_shop_opened_listener;
		Menus.on_free_coins_button_clicked_event += on_free_coins_button_clicked_listener;
		Menus.on_free_premium_currency_button_clicked_event += on_free_premium_currency_button_clicked_listener;
		Menus.on_after_screen_change_event += on_after_screen_change_listener;
		CoinManagerUI.on_free_coins_button_highlight_updated_event += on_free_coins_button_highlight_updated_listener;
		PremiumCurrencyUI.on_free_premium_currency_button_highlight_updated_event += on_free_premium_currency_button_highlight_updated_listener;

		KompuGacha.on_treasure_highlight_status_updated_event += on_treasure_highlight_status_updated_listener;
		Menus.on_boosts_button_clicked_event += on_boosts_button_clicked_listener;
		BonusItemsSale.on_boost_sale_changed_event += on_boosts_sale_changed_listener;
		SeasonalContentManager.on_availability_updated_event += on_seasonal_prize_availability_updated_listener;
		PuzzleManager.on_puzzle_system_unlocked_event += on_puzzle_system_unlocked_listener;
		
		DailyQuestManager.on_quest_completed_event += on_daily_quest_completed_listener;
		DailyQuestManager.on_quest_rewards_granted_event += on_daily_quest_rewards_granted_listener;
		DailyQuestManager.on_new_quests_available_event += on_new_quests_available_listener;
		DailyQuestManager.on_daily_quest_screen_dismissed_event += on_daily_quest_screen_dismissed_listener;

		JackpotSlotMachine.on_jackpot_slot_machine_spins_changed_event += on_jackpot_slot_machine_spins_changed_listener;
		CraftingChestManager.on_chest_ready_to_claim_event += on_crafting_chest_ready_to_claim_listener;
		ScreenCrafting.on_crafting_screen_closed_event += on_crafting_screen_closed_listener;

		MachineProxy.on_post_machine_set_event += on_post_machine_set_listener;

		CollectionsManagerDialog.on_prizeline_screen_closed += on_prizeline_screen_closed_listener;
		Collection.on_collection_unlocked += on_collection_unlocked_listener;

		SweepstakesClientManager.on_sweepstakes_history_updated_event += on_sweepstakes_history_updated_listener;
		SweepstakesClientManager.on_sweepstakes_lifetime_winnings_dialog_opened_event += on_sweepstakes_lifetime_winnings_dialog_opened_listener;

		// Must be set before the seeding call below, otherwise that call's final refresh would
		// return early and leave the menu total at 0.
		m_is_initialized = true;
		initialize_menu_button_notification_counter();

		StopwatchHelper.Stop( string.Empty);
	}

	private void on_post_machine_set_listener(Machine machine, string load_type)
	{
		refresh_menu_button_notification_counter();
	}

	private void initialize_menu_button_notification_counter()
	{
		// Seeding writes the handles directly and skips the property setters, so no cooldown or
		// unlock gate applies and the total is computed once at the end.
		m_is_spin_wheel_notification_visible.set_value(MonoBehaviourSingleton<SpinWheelManager>.Instance.IsUnlocked &&
													   (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.SpinWheelSpins, 1)
													   || MonoBehaviourSingleton<SpinWheelManager>.Instance.CanWatchVideoForSpins));
		m_shop_notification_counter.set_value((MonoBehaviourSingleton<ShopManager>.Instance.IsSaleEnabled ? 1 : 0) +
		                                     (MonoBehaviourSingleton<OfferPackManager>.Instance.IsOfferActive ? 1 : 0));
		// Shown once the player's level reaches the unlock level and the "Casino" machine has not
		// yet been entered; machine one copies the same value.
		m_is_machine_two_notification_visible.set_value(MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= ABVariables.CHIP_DOZER_UNLOCK_LEVEL.Value && !Machine.has_machine_been_entered("Casino"));
		m_is_machine_one_notification_visible.set_value(m_is_machine_two_notification_visible.get_value());

		// Free coins show only when the player's primary currency is at or below the threshold and
		// the offer wall has free coins; premium currency uses the same test with its own values.
		m_is_free_coins_notification_visible.set_value(MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency) <= ABVariables.FREE_COINS_HIGHLIGHT_THRESHOLD.Value && MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance.IsFreePrimaryAvailable);
		m_is_free_premium_currency_notification_visible.set_value(MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PremiumCurrency) <= ABVariables.FREE_PREMIUM_CURRENCY_HIGHLIGHT_THRESHOLD.Value && MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance.IsFreePremiumAvailable);

		// Unlike the property setter, this does not check whether crafting is unlocked.
		m_is_treasure_notification_visible.set_value(MonoBehaviourSingleton<CraftingChestManager>.Instance.IsPurchaseAvailable);

		m_is_boosts_notification_visible.set_value(SeasonalContentManager.Instance.CanAcquireViaBoosts || MonoBehaviourSingleton<BonusItemsSale>.Instance.IsBoostSaleActive);

		m_is_puzzle_system_unlocked_notification_visible.set_value(!MonoBehaviourSingleton<PuzzleManager>.Instance.IsPuzzleSystemLocked && !PuzzleManagerUI.HasEverOpenedPuzzleScreen);
		// Seeded from the puzzle flag alone, matching what the puzzle setter writes.
		m_prize_puzzle_notification_counter.set_value(m_is_puzzle_system_unlocked_notification_visible.get_value() ? 1 : 0);

		// At start this checks that quests are completed and that rewards are not yet claimed,
		// the same as the event handlers.
		m_is_daily_quest_notification_visible.set_value(MonoBehaviourSingleton<DailyQuestManager>.Instance.AreQuestsCompleted &&
														!MonoBehaviourSingleton<DailyQuestManager>.Instance.AreRewardsClaimed);

		// The one refresh after seeding sets the total from all flags at once.
		refresh_menu_button_notification_counter();
	}

	private void on_crafting_chest_ready_to_claim_listener(CraftingChestManager.CraftingChestType chest_type)
	{
		// Sets the flag from the chest manager's purchase state.
		IsTreasureNotificationVisible = MonoBehaviourSingleton<CraftingChestManager>.Instance.IsPurchaseAvailable;
		
		// Still recomputes the total when the setter drops the write because of its gate.
		refresh_menu_button_notification_counter();
	}

	private void on_treasure_highlight_status_updated_listener(bool value)
	{
		// The flag stays on while a chest purchase is available, even when the highlight event
		// passes false.
		IsTreasureNotificationVisible = value || MonoBehaviourSingleton<CraftingChestManager>.Instance.IsPurchaseAvailable;
		
		refresh_menu_button_notification_counter();
	}

	private void on_crafting_screen_closed_listener()
	{
		// Hiding goes first and passes the setter because of its !value term; then the cooldown
		// stops any show until the timer's listener clears it.
		IsTreasureNotificationVisible = false;
		m_crafting_chest_cooldown_expired = false;
		m_crafting_chest_notification_cooldown_timer.init_one_shot_timer(m_crafting_chest_notification_cooldown_in_seconds, on_crafting_chest_notification_cooldown_listener);
		m_crafting_chest_notification_cooldown_timer.reset(0);
		
		refresh_menu_button_notification_counter();
	}

	private void on_machine_highlight_updated_listener(bool value)
	{
		// Both machine flags follow the highlight state, and the total counts them once.
		m_is_machine_one_notification_visible.set_value(value);
		m_is_machine_two_notification_visible.set_value(value);

		refresh_menu_button_notification_counter();
	}

	private void on_boosts_sale_changed_listener()
	{
		// Shows boosts when a seasonal prize can be acquired via boosts or a boost sale is active;
		// the seasonal and cooldown handlers use the same test.
		IsBoostsNotificationVisible = SeasonalContentManager.Instance.CanAcquireViaBoosts || MonoBehaviourSingleton<BonusItemsSale>.Instance.IsBoostSaleActive;
	}

	private void on_daily_quest_completed_listener(QuestType type, QuestDifficulty difficulty)
	{
		// Shows the notification only when quests are completed and rewards are not yet claimed;
		// the rewards handler and the cooldown use the same test.
		IsDailyQuestNotificationVisible = MonoBehaviourSingleton<DailyQuestManager>.Instance.AreQuestsCompleted &&
												!MonoBehaviourSingleton<DailyQuestManager>.Instance.AreRewardsClaimed;
	}

	private void on_daily_quest_rewards_granted_listener(int tier)
	{
		IsDailyQuestNotificationVisible = MonoBehaviourSingleton<DailyQuestManager>.Instance.AreQuestsCompleted &&
												!MonoBehaviourSingleton<DailyQuestManager>.Instance.AreRewardsClaimed;
	}

	private void on_new_quests_available_listener()
	{
		// Sets true without checking quest state, and the setter drops it while the daily quest
		// cooldown runs.
		IsDailyQuestNotificationVisible = true;
	}

	private void on_seasonal_prize_availability_updated_listener()
	{
		IsBoostsNotificationVisible = SeasonalContentManager.Instance.CanAcquireViaBoosts || MonoBehaviourSingleton<BonusItemsSale>.Instance.IsBoostSaleActive;
	}

	private void on_puzzle_system_unlocked_listener()
	{
		// Shows only when the puzzle system is unlocked and the puzzle screen has never been
		// opened.
		IsPuzzleSystemUnlockedNotificationVisible = !MonoBehaviourSingleton<PuzzleManager>.Instance.IsPuzzleSystemLocked &&	!PuzzleManagerUI.HasEverOpenedPuzzleScreen;
	}

	private void on_free_coins_button_highlight_updated_listener(bool value)
	{
		// Passes the highlight straight through, so a highlight change during the cooldown is lost
		// and only the cooldown listener re-evaluates the flag.
		IsFreeCoinsNotificationVisible = value;
	}

	private void on_free_premium_currency_button_highlight_updated_listener(bool value)
	{
		IsFreePremiumCurrencyNotificationVisible = value;
	}

	/// <summary>
	/// Sums the flags into HUD.MenuNotifications. Example: spin wheel on, a shop counter of 2, both
	/// machine flags on and all else off gives 1 + 2 + 1 = 4.
	/// </summary>
	private void refresh_menu_button_notification_counter()
	{
		if (!m_is_initialized)
			return;

		int counter = 0;
		counter += m_is_spin_wheel_notification_visible.get_value() ? 1 : 0;
		counter += m_shop_notification_counter.get_value();
		// Boosts never count when Platforms.IsVanilla is true, even if the flag is set.
		counter += (m_is_boosts_notification_visible.get_value() && !Platforms.IsVanilla) ? 1 : 0;
		// Either machine flag, or both, adds exactly 1.
		counter += (m_is_machine_two_notification_visible.get_value() || m_is_machine_one_notification_visible.get_value()) ? 1 : 0;
		counter += m_is_free_coins_notification_visible.get_value() ? 1 : 0;
		counter += m_is_free_premium_currency_notification_visible.get_value() ? 1 : 0;
		counter += m_is_treasure_notification_visible.get_value() ? 1 : 0;
		counter += m_is_puzzle_system_unlocked_notification_visible.get_value() ? 1 : 0;
		counter += m_is_daily_quest_notification_visible.get_value() ? 1 : 0;
		counter += m_is_sweepstakes_prize_notification_visible.get_value() ? 1 : 0;

		m_menu_notifications_counter.set_value(counter);
	}

	public void update_menu_new_badge()
	{
		// Separate from the total: it is on when either the crafting manager or the collections UI
		// reports a new badge.
		m_is_menu_new_badge_active.set_value(MonoBehaviourSingleton<CraftingManager>.Instance.IsNewBadgeActive || MonoBehaviourSingleton<CollectionsManagerUI>.Instance.IsMenuScreenNewBadgeActive);
	}

	private void on_shop_status_updated_listener()
	{
		// Example: sale on and offer off gives 1 + 0 = 1.
		ShopNotificationCounter = (MonoBehaviourSingleton<ShopManager>.Instance.IsSaleEnabled ? 1 : 0) + (MonoBehaviourSingleton<OfferPackManager>.Instance.IsOfferActive ? 1 : 0);
	}

	private void on_boosts_button_clicked_listener()
	{
		// Clears boosts first; the flag stays off until the cooldown listener re-evaluates it,
		// because shows are dropped until then.
		IsBoostsNotificationVisible = false;
		m_boosts_cooldown_expired = false;
		m_boosts_notification_cooldown_timer.init_one_shot_timer(m_boosts_notification_cooldown_in_seconds, on_boosts_notification_cooldown_listener);
		m_boosts_notification_cooldown_timer.reset(0);
	}

	private void on_daily_quest_screen_dismissed_listener()
	{
		IsDailyQuestNotificationVisible = false;
		m_daily_quest_cooldown_expired = false;
		m_daily_quest_notification_cooldown_timer.init_one_shot_timer(m_daily_quest_notification_cooldown_in_seconds, on_daily_quest_notification_cooldown_listener);
		m_daily_quest_notification_cooldown_timer.reset(0);
	}

	private void on_boosts_notification_cooldown_listener()
	{
		// The expired flag must be set before the property write, or the setter would drop a true
		// result.
		m_boosts_cooldown_expired = true;
		IsBoostsNotificationVisible = SeasonalContentManager.Instance.CanAcquireViaBoosts || MonoBehaviourSingleton<BonusItemsSale>.Instance.IsBoostSaleActive;
	}

	private void on_spin_wheel_video_status_changed_listener()
	{
		// Shows the spin wheel when it is unlocked and the player has at least one spin or can
		// watch a video for spins.
		IsSpinWheelNotificationVisible = MonoBehaviourSingleton<SpinWheelManager>.Instance.IsUnlocked &&
										 (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.SpinWheelSpins, 1)
										 || MonoBehaviourSingleton<SpinWheelManager>.Instance.CanWatchVideoForSpins);
	}

	private void on_daily_quest_notification_cooldown_listener()
	{
		m_daily_quest_cooldown_expired = true;
		IsDailyQuestNotificationVisible = MonoBehaviourSingleton<DailyQuestManager>.Instance.AreQuestsCompleted &&
												!MonoBehaviourSingleton<DailyQuestManager>.Instance.AreRewardsClaimed;
	}

	private void on_crafting_chest_notification_cooldown_listener()
	{
		m_crafting_chest_cooldown_expired = true;
		IsTreasureNotificationVisible = MonoBehaviourSingleton<CraftingChestManager>.Instance.IsPurchaseAvailable;
	}

	private void on_spin_wheel_screen_dismiss_listener()
	{
		// Only hides the badge; with no expired flag, any video status event before the timer ends
		// can show it again.
		IsSpinWheelNotificationVisible = false;
		m_spin_wheel_notification_cooldown_timer.init_one_shot_timer(m_spin_wheel_notification_cooldown_in_seconds, on_spin_wheel_notification_cooldown_listener);
		m_spin_wheel_notification_cooldown_timer.reset(0);
	}

	private void on_spin_wheel_notification_cooldown_listener()
	{
		IsSpinWheelNotificationVisible = MonoBehaviourSingleton<SpinWheelManager>.Instance.IsUnlocked &&
										 (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.SpinWheelSpins, 1)
										 || MonoBehaviourSingleton<SpinWheelManager>.Instance.CanWatchVideoForSpins);
	}

	private void on_jackpot_slot_machine_spins_changed_listener(int numspins)
	{
		// Ignores the event's argument and reads the spin count from the jackpot machine.
		IsSlotMachineNotificationVisible = MonoBehaviourSingleton<JackpotSlotMachine>.Instance.Spins > 0;
	}

	private void on_shop_opened_listener(ShopDisplaySource display_source)
	{
		// Clears the shop count; nothing gates the counter, so a shop status update before the
		// timer ends sets it again.
		ShopNotificationCounter = 0;
		m_shop_notification_cooldown_timer.init_one_shot_timer(m_shop_notification_cooldown_in_seconds, on_shop_notification_cooldown_listener);
		m_shop_notification_cooldown_timer.reset(0);
	}

	private void on_shop_notification_cooldown_listener()
	{
		// After the cooldown, the counter is rebuilt from the current sale and offer state.
		on_shop_status_updated_listener();
	}

	private void on_free_coins_button_clicked_listener()
	{
		// Must run before the expired flag is cleared: this setter drops every write during the
		// cooldown, so a hide after it would be lost.
		IsFreeCoinsNotificationVisible = false;
		m_free_coins_cooldown_expired = false;
		m_free_coins_notification_cooldown_timer.init_one_shot_timer(m_free_coins_notification_cooldown_in_seconds, on_free_coins_notification_cooldown_listener);
		m_free_coins_notification_cooldown_timer.reset(0);
	}

	private void on_free_coins_notification_cooldown_listener()
	{
		m_free_coins_cooldown_expired = true;
		IsFreeCoinsNotificationVisible = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency) <= ABVariables.FREE_COINS_HIGHLIGHT_THRESHOLD.Value && MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance.IsFreePrimaryAvailable;
	}

	private void on_free_premium_currency_button_clicked_listener()
	{
		IsFreePremiumCurrencyNotificationVisible = false;
		m_free_premium_currency_cooldown_expired = false;
		// Uses the free coins cooldown length, since there is no separate premium currency length.
		m_free_premium_currency_notification_cooldown_timer.init_one_shot_timer(m_free_coins_notification_cooldown_in_seconds, on_free_premium_currency_notification_cooldown_listener);
		m_free_premium_currency_notification_cooldown_timer.reset(0);
	}

	private void on_free_premium_currency_notification_cooldown_listener()
	{
		m_free_premium_currency_cooldown_expired = true;
		IsFreePremiumCurrencyNotificationVisible = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PremiumCurrency) <= ABVariables.FREE_PREMIUM_CURRENCY_HIGHLIGHT_THRESHOLD.Value && MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance.IsFreePremiumAvailable;
	}

	private void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed)
	{
		// Only a change to the puzzle screen clears the puzzle notification, which also sets the
		// prize puzzle counter to 0.
		if (new_screen == ScreenType.Puzzle)
		{
			IsPuzzleSystemUnlockedNotificationVisible = false;
		}
	}

	private void on_sweepstakes_history_updated_listener()
	{
		// Once suppressed, every history update forces the flag off and recomputes the total.
		if ( m_is_sweepstakes_prize_notification_suppressed )
		{
            m_is_sweepstakes_prize_notification_visible.set_value( false );
			refresh_menu_button_notification_counter();
			return;
		}

		// Otherwise the flag follows whether the sweepstakes manager reports pending prizes.
		m_is_sweepstakes_prize_notification_visible.set_value( MonoBehaviourSingleton<SweepstakesClientManager>.Instance.HasPendingPrizes );
		refresh_menu_button_notification_counter();
	}

	private void on_sweepstakes_lifetime_winnings_dialog_opened_listener()
	{
		m_is_sweepstakes_prize_notification_visible.set_value( false );
		// From here on, history updates cannot show the sweepstakes notification again.
		m_is_sweepstakes_prize_notification_suppressed = true;
		refresh_menu_button_notification_counter();
	}

	private void on_prizeline_screen_closed_listener()
	{
		// Both the prizeline and collection events only recompute the menu new badge, not the
		// total.
		update_menu_new_badge();
	}

	private void on_collection_unlocked_listener( string prize_line_identifier)
	{
		update_menu_new_badge();
	}

	private void Update()
	{
		// Timers are null until init runs, and Update can run before that; each update call
		// advances a timer so its one-shot listener can run.
		if (m_spin_wheel_notification_cooldown_timer != null)
			m_spin_wheel_notification_cooldown_timer.update();

        if (m_shop_notification_cooldown_timer != null)
            m_shop_notification_cooldown_timer.update();

        if (m_free_coins_notification_cooldown_timer != null)
            m_free_coins_notification_cooldown_timer.update();

        if (m_free_premium_currency_notification_cooldown_timer != null)
            m_free_premium_currency_notification_cooldown_timer.update();

        if (m_boosts_notification_cooldown_timer != null)
			m_boosts_notification_cooldown_timer.update();
			
		if (m_daily_quest_notification_cooldown_timer != null)
            m_daily_quest_notification_cooldown_timer.update();

        if (m_crafting_chest_notification_cooldown_timer != null)
            m_crafting_chest_notification_cooldown_timer.update();
	}

	private void Awake()
	{
		// Registers this component as the shared instance when it awakes; init must still be
		// called before the notifications work.
		MonoBehaviourSingleton<MenuNotifications>.Instance = this;
	}
}
