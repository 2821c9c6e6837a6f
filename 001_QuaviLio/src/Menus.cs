/*
 * Runs the game's screen and HUD menu flow. It routes button callbacks (registered by name in
 * init) and hardware back and menu keys into dialog opens, shop and offerwall calls, or screen
 * changes. set_screen only queues a target in static fields; LateUpdate commits it, raises the
 * before and after events and switches popups. A press-time cooldown and a lock counter gate HUD
 * input, and a quitting flag blocks the hardware keys. init must run before CurrentScreen is read,
 * because the screen value lives in a registry entry that init creates.
 */
using Com.DortaNix.Integration;
using DataStructures;
using System;
using UnityEngine;

public class Menus : MonoBehaviourSingleton<Menus> {

	const float COOLDOWN_HUD_BUTTON_LIMIT = 0.3f;
	const float QUITTING_INTERSTITIAL_FAILURE_INTERVAL = 7.0f;
	const int NUM_QUITTING_TIMEOUT_CHECKS = 5;
	const int PUZZLE_SCREEN_BACK_RENDER_QUEUE = 9000;
	const int PRIZE_SCREEN_BACK_RENDER_QUEUE = 9000;
	public const string EXIT_PROMPT_DIALOG_NAME = "ExitDialog";
	/// <summary>
	/// Both events receive the previous screen, the new screen and the forced flag passed to
	/// set_screen.
	/// </summary>
	public static event System.Action<ScreenType, ScreenType, bool> on_before_screen_change_event;		//NOTE: These events are only triggered on a delay by the Menus.LateUpdate()
	public static event System.Action<ScreenType, ScreenType, bool> on_after_screen_change_event;			//NOTE: These events are only triggered on a delay by the Menus.LateUpdate()
	public static event System.Action on_puzzle_and_prizes_back_button_clicked_event;
	public static event System.Action on_free_coins_button_clicked_event;
	public static event System.Action on_free_premium_currency_button_clicked_event;
	public static event System.Action on_boosts_button_clicked_event;
	public static event System.Action on_settings_button_clicked_event;

	[SerializeField] GameObject m_puzzle_screen_locked_dialog;

	[SerializeField] ResourceLoader m_shop_screen_loader;
	[SerializeField] ResourceID m_bonus_item_dialog_resource_id;
	[SerializeField] ResourceID m_screen_menu_resource_id;
	[SerializeField] ResourceID m_screen_settings_resource_id;
	[SerializeField] ResourceID m_screen_info_resource_id;
	[SerializeField] ResourceID m_exit_screen_resource_id;
	/// <summary>
	/// Mirrors DisableHUDSparkles into the shared registry entry "Menus.DisableHUDSparkles", which
	/// is created in init.
	/// </summary>
	NamedValueBool m_disable_hud_sparkles;
	[SerializeField] ResourceID m_feedback_screen_resource_id;

	/// <summary>
	/// These three fields hold the pending change between set_screen and LateUpdate; Invalid in
	/// s_next_screen_type means nothing is pending.
	/// </summary>
	static bool s_should_update_screen = false;
	static ScreenType s_next_screen_type = ScreenType.Invalid;
	static bool s_next_screen_was_forced_to_changed = false;

	static float m_last_button_press_time = 0.0f;

	static int m_screen_locked_counter = 0;
	int m_disable_hud_sparkles_counter = 0;

	/// <summary>
	/// CurrentScreen is stored here as an int so other readers of "Menus.CurrentScreen" see the
	/// same value; it stays null until init runs.
	/// </summary>
	static NamedValueInt s_current_screen = null;
	NamedValueBool m_dark_shade = null;

	#region Window Back Buttons
	public static bool IsCurrentlyQuitting { get; private set; }

	public static System.DateTime QuitTime { get; private set; }

	public static bool FreeCoinsButtonClickedThisSession { get; private set; }

	public static bool FreePremiumCurrencyButtonClickedThisSession { get; private set; }

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void validity_checks() {
		if(m_puzzle_screen_locked_dialog == null) {
			Debug.LogError("m_puzzle_screen_locked_dialog not hooked up!", this);
		}
	}

	// Use this for initialization
	void Awake() {
		// Lets code that reaches Menus through MonoBehaviourSingleton find this component as soon
		// as it wakes, before init has run.
		MonoBehaviourSingleton<Menus>.Instance = this;
	}

	/// <summary>
	/// Every callback below is registered under a "Menus." string name with an (int, GameObject)
	/// signature, so UI wired by name can reach it; the registry entries created afterwards back
	/// CurrentScreen, DisableHUDSparkles and DarkShade.
	/// </summary>
	public void init() {
		StopwatchHelper.Start(string.Empty);
		AdSystemCore.on_interstitial_quit_cancelled_event += on_interstitial_quit_cancelled_listener;
		DefaultCallbackRegistry.Instance.register_callback("Menus.prizes_button_pressed", prizes_button_pressed);
		DefaultCallbackRegistry.Instance.register_callback("Menus.prizes_FTUE_button_pressed_receiver", prizes_FTUE_button_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback("Menus.change_machine", change_machine);
		DefaultCallbackRegistry.Instance.register_callback("Menus.coin_counter_button_pressed_receiver", coin_counter_button_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback("Menus.premium_currency_counter_button_pressed_receiver", premium_currency_counter_button_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback("Menus.offer_wall_button_pressed_receiver", offer_wall_button_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback("Menus.bonus_items_button_pressed", bonus_items_button_pressed);
		DefaultCallbackRegistry.Instance.register_callback("Menus.coin_shop_button_pressed_receiver", coin_shop_button_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback("Menus.menu_shop_button_pressed_receiver", menu_shop_button_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback("Menus.settings_button_pressed_receiver", settings_button_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback("Menus.coin_info_button_pressed_receiver", coin_info_button_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback("Menus.menu_button_pressed_receiver", menu_button_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback("Menus.user_is_quitting", user_is_quitting);
		DefaultCallbackRegistry.Instance.register_callback("Menus.puzzle_and_prizes_back_button", puzzle_and_prizes_back_button);
		DefaultCallbackRegistry.Instance.register_callback("Menus.open_puzzles_screen", open_puzzles_screen);
		DefaultCallbackRegistry.Instance.register_callback("Menus.open_prizes_screen", open_prizes_screen);
		DefaultCallbackRegistry.Instance.register_callback("Menus.more_games_button_pressed_receiver", more_games_button_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback("Menus.send_feedback_button_pressed_receiver", send_feedback_button_pressed_receiver);

		s_current_screen = NamedValueRegistry.Root.set_int("Menus.CurrentScreen", 0);

		m_disable_hud_sparkles = NamedValueRegistry.Root.set_bool("Menus.DisableHUDSparkles", false);

		m_dark_shade = NamedValueRegistry.Root.set_bool("Menus.DarkShade", false);

		InputLogger.init(this);
		
		StopwatchHelper.Stop(string.Empty);
	}

	/// <summary>
	/// Undoes what user_is_quitting set, so the hardware keys work again and the shade is lifted.
	/// </summary>
	void on_interstitial_quit_cancelled_listener() {
		IsCurrentlyQuitting = false;
		DarkShade = false;
	}

	public void show_first_player_interaction() {
		StopwatchHelper.Start(string.Empty);

		// Loads the last machine played before queueing Main, so the machine is requested ahead of
		// the screen change that LateUpdate commits.
		MonoBehaviourSingleton<MachineProxy>.Instance.load_machine(MonoBehaviourSingleton<MachineInfo>.Instance.LastMachinePlayed, "Load");
		set_screen(ScreenType.Main, false);
		StopwatchHelper.Stop(string.Empty);
	}

	static ScreenType s_dozer_shop_return_screen = ScreenType.Main;

	public void on_dozer_dollar_shop_back_button_click() {
		// s_dozer_shop_return_screen starts as Main, so this goes to Main unless the field holds
		// something else.
		set_screen(s_dozer_shop_return_screen, false);
	}

	void back_out_dialogs_to_main() {
		// If the dialog that closed was Other, the press is used up; for any other result the
		// screen goes back to Main.
		if(MonoBehaviourSingleton<DialogManager>.Instance.close_up_to_next_back_stop() == DialogManager.ClosedDialog.Other) {
			return;
		}
		set_screen(ScreenType.Main, false);
	}

	void back_out_dialogs_to_menu() {
		DialogManager.ClosedDialog closed_dialog = MonoBehaviourSingleton<DialogManager>.Instance.close_up_to_next_back_stop();
		// A press that closes some other dialog, or the last remaining one, only closes it;
		// otherwise the menu dialog is opened.
		if(closed_dialog == DialogManager.ClosedDialog.Other || closed_dialog == DialogManager.ClosedDialog.LastRemaining) {
			return;
		}
		MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_screen_menu_resource_id);
	}
	#endregion


	#region Menu Button Callbacks
	public static void update_button_press_time() {
		m_last_button_press_time = Time.time;
	}

	public static bool IsHUDButtonReady {
		get {
			// A showing tutorial or any active screen lock blocks every HUD button, whatever the
			// cooldown.
			if(MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing || IsScreenLocked) {
				return(false);
			}
			// The comparison is strict. Example: a press at Time.time 10.0 blocks a press at 10.25
			// (0.25 is not above 0.3) and at exactly 10.3, but allows one at 10.31.
			return((Time.time - m_last_button_press_time) > COOLDOWN_HUD_BUTTON_LIMIT);
		}
	}

	public bool DisableHUDSparkles {
		get {
			return(m_disable_hud_sparkles.get_value());
		}
		// Works as a reference count: each true adds one and each false removes one, never going
		// below zero. Example: true, true, false leaves the counter at 1, so sparkles stay
		// disabled.
		set {
			if(value) {
				m_disable_hud_sparkles_counter++;
			} else if(m_disable_hud_sparkles_counter > 0) {
				m_disable_hud_sparkles_counter--;
			}
			m_disable_hud_sparkles.set_value(m_disable_hud_sparkles_counter > 0);
		}
	}


	public static bool IsScreenLocked {
		get {
			return(m_screen_locked_counter > 0);
		}
		// Same counting rule as DisableHUDSparkles, but static and not mirrored to the registry;
		// extra false sets are ignored.
		set {
			if(value) {
				m_screen_locked_counter++;
			} else if(m_screen_locked_counter > 0) {
				m_screen_locked_counter--;
			}
		}
	}

	public static bool IsScreenChanging {
		get {
			// True from a successful set_screen until the next LateUpdate, which resets the
			// pending type to Invalid.
			return(s_next_screen_type != ScreenType.Invalid);
		}
	}

	public static ScreenType CurrentScreen {
		get {
			// Throws if init has not run, because s_current_screen is still null.
			return((ScreenType)s_current_screen.get_value());
		}
		private set {
			s_current_screen.set_value((int)value);
		}
	}

	public bool DarkShade {
		get {
			return(m_dark_shade.get_value());
		}
		private set {
			m_dark_shade.set_value(value);
		}
	}

	public ResourceLoader ShopScreenLoader {
		get {
			return(m_shop_screen_loader);
		}
	}

	public void change_machine(int index_in, GameObject object_in) {
		if(!IsHUDButtonReady) {
			return;
		}
		// Both checks come before update_button_press_time, so a rejected press does not restart
		// the cooldown.
		if(MonoBehaviourSingleton<RewardedChestManager>.Instance.RewardsAreSpawning) {
			return;
		}
		update_button_press_time();
		MonoBehaviourSingleton<MachineProxy>.Instance.change_machine();
	}

	public void hardware_back_button() {
		int num_dialogs_open;
		DialogManager.ClosedDialog closed_dialog = DialogManager.ClosedDialog.None;

		if(IsCurrentlyQuitting) {
			return;
		}

		switch(CurrentScreen) {
			case ScreenType.Main: {
				num_dialogs_open = MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs;
				// The dialog count is taken first so the code can tell whether this call closed
				// anything.
				closed_dialog = MonoBehaviourSingleton<DialogManager>.Instance.close_up_to_next_back_stop();
				// Only when nothing closed does the key act on the screen itself: it hides a
				// showing mini game, or else toggles the exit dialog.
				if(num_dialogs_open == MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs && closed_dialog == DialogManager.ClosedDialog.None) {
					if(MonoBehaviourSingleton<MiniGameManager>.Instance.IsMiniGameShowing) {
						MonoBehaviourSingleton<MiniGameManager>.Instance.hide_game();
					} else {
						open_exit_dialog();
					}
				}
			} break;
			default: {
				back_out_dialogs_to_main();
			} break;
		}
	}

	public void hardware_menu_button() {
		if(IsCurrentlyQuitting) {
			return;
		}
		if(MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing) {
			return;
		}
		if(SeasonalContentManager.Instance.IsRewardMiniGameActive) {
			return;
		}
		switch(CurrentScreen) {
			// Welcome deliberately ignores the menu key.
			case ScreenType.Welcome: {
			} break;
			default: {
				if(MonoBehaviourSingleton<MiniGameManager>.Instance.IsMiniGameShowing || ScratchOffManager.IsGameShowing) {
					return;
				}
				back_out_dialogs_to_menu();
			} break;
		}
	}

	void open_exit_dialog() {
		// Acts as a toggle: a second back press while the exit dialog is open closes dialogs up to
		// the next back stop instead of opening another.
		if(MonoBehaviourSingleton<DialogManager>.Instance.is_dialog_open(EXIT_PROMPT_DIALOG_NAME)) {
			MonoBehaviourSingleton<DialogManager>.Instance.close_up_to_next_back_stop();
		} else {
			DialogBase dialog_base = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_exit_screen_resource_id).GetComponent<DialogBase>();
			dialog_base.on_hidden_event += on_exit_dialog_closed_listener;
		}
	}

	void on_exit_dialog_closed_listener(DialogBase dialog) {
		// The handler removes itself once the dialog hides, so reopening the dialog does not stack
		// subscriptions on a reused instance.
		dialog.on_hidden_event -= on_exit_dialog_closed_listener;
	}

	public void user_is_quitting(int index_in, GameObject object_in) {
		if(IsCurrentlyQuitting) {
			return;
		}
		GameSpeed.resume_default_game_speed();
		// QuitTime is recorded even when the game quits at once because it is offline.
		QuitTime = GCDateTime.Now;

		if(!NetworkStateManager.isConnected) {
			Main.quit_game();
			return;
		}

		// Online, the quit goes through the ad system, and the flag and shade stay set until that
		// flow quits or on_interstitial_quit_cancelled_listener clears them.
		IsCurrentlyQuitting = true;

		DarkShade = true;

		MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.quit_game();
	}

	/// <summary>
	/// Closes every dialog and goes back to the main screen (the automation resets the UI this way
	/// between its loops). The screen change still waits for LateUpdate.
	/// </summary>
	public void close_all_and_return_to_main_screen() {
		MonoBehaviourSingleton<DialogManager>.Instance.close_all_dialogs();
		// set_screen can still drop this request if autodrop is on, the screen is locked or Main
		// is already current; forced true is passed on to both screen change events.
		set_screen(ScreenType.Main, true);
	}

	public void puzzle_and_prizes_back_button(int index_in, GameObject object_in) {
		// The crafting screen closes before the cooldown check, so it closes even when the press
		// is otherwise rejected.
		if(MonoBehaviourSingleton<CraftingManager>.Instance.CraftingScreenShowing) {
			MonoBehaviourSingleton<CraftingManager>.Instance.close_crafting_screen();
		}

		if(!IsHUDButtonReady) {
			return;
		}

		update_button_press_time();

		if(on_puzzle_and_prizes_back_button_clicked_event != null) {
			on_puzzle_and_prizes_back_button_clicked_event();
		}

		set_screen(ScreenType.Main, false);
	}

	public void force_open_prizes_screen() {
		// Skips the crafting screen check and marks the change as forced for the screen change
		// listeners.
		open_prizes_screen_internal(true);
	}

	public void open_prizes_screen(int index_in = 0, GameObject object_in = null) {
		if(MonoBehaviourSingleton<CraftingManager>.Instance.CraftingScreenShowing) {
			MonoBehaviourSingleton<CraftingManager>.Instance.close_crafting_screen();
		}

		open_prizes_screen_internal(false);
	}

	public void open_puzzles_screen(int index_in, GameObject object_in) {
		try_to_open_puzzle_screen();
	}

	void open_prizes_screen_internal(bool forced_screen_change) {
		// Which prize screen opens depends on the CollectionsManager setting.
		if(MonoBehaviourSingleton<CollectionsManager>.Instance.PrizeLineRefactorEnabled) {
			set_screen(ScreenType.NewPrizeScreen, forced_screen_change);
		} else {
			set_screen(ScreenType.Prize, forced_screen_change);
		}
	}

	public void try_to_open_puzzle_screen() {
		// While puzzles are locked, the locked dialog appears only from a prize screen or the
		// crafting screen; from anywhere else the request does nothing.
		if(MonoBehaviourSingleton<PuzzleManager>.Instance.IsPuzzleSystemLocked) {
			if(CurrentScreen == ScreenType.Prize || CurrentScreen == ScreenType.NewPrizeScreen || MonoBehaviourSingleton<CraftingManager>.Instance.CraftingScreenShowing) {
				if(MonoBehaviourSingleton<CraftingManager>.Instance.CraftingScreenShowing) {
					MonoBehaviourSingleton<CraftingManager>.Instance.close_crafting_screen();
				}
				MonoBehaviourSingleton<DialogManager>.Instance.open_from_prefab(m_puzzle_screen_locked_dialog);
			}
		} else {
			set_screen(ScreenType.Puzzle, false);
		}
	}

	/// <summary>
	/// Only queues the change; CurrentScreen keeps its old value until LateUpdate. Requests are
	/// dropped while autodrop is on, while the screen is locked, for the current screen, and for
	/// Invalid. All dialogs are closed immediately rather than in LateUpdate. The A/B state for
	/// Main is keyed by the current machine identifier rather than by the screen name. Not forced unless said.
	/// </summary>
	public static void set_screen(ScreenType new_screen, bool screen_was_forced_to_changed = false) {
		// The guards run in order: autodrop, then same or Invalid target, then lock. A failed
		// guard leaves any pending change untouched.
		if(MachineProxy.IsAutodropOn) {
			return;
		}
		// This compares against the committed screen, not the pending one. Example: with Prize
		// pending and Main current, a request for Main is dropped and Prize still applies.
		if(CurrentScreen == new_screen || new_screen == ScreenType.Invalid) {
			return;
		}
		if(IsScreenLocked) {
			return;
		}
		MonoBehaviourSingleton<DialogManager>.Instance.close_all_dialogs();
		s_should_update_screen = true;
		// A second call before LateUpdate overwrites the target, so only the last accepted request
		// in a frame is committed.
		s_next_screen_type = new_screen;
		s_next_screen_was_forced_to_changed = screen_was_forced_to_changed;

		if(new_screen == ScreenType.Main) {
			Singleton<ABTestManager>.Instance.advance_to_state(MachineProxy.CurrentMachineIdentifier);
		} else {
			Singleton<ABTestManager>.Instance.advance_to_state(new_screen.ToString());
		}
	}
		
	void LateUpdate() {
		if(s_should_update_screen) {
			// Pending state is cleared before set_screen_delayed runs, so a set_screen called from
			// an event handler queues a fresh change for the next LateUpdate instead of being
			// wiped.
			s_should_update_screen = false;
			ScreenType new_screen = s_next_screen_type;
			bool forced_screen_change = s_next_screen_was_forced_to_changed;
			s_next_screen_type = ScreenType.Invalid;
			s_next_screen_was_forced_to_changed = false;
			set_screen_delayed(new_screen, forced_screen_change);
		}
	}

	static void set_screen_delayed(ScreenType new_screen, bool screen_was_forced_to_changed) {
		// Listeners of the before event still read the old value from CurrentScreen.
		ScreenType previous_screen = CurrentScreen;
		if(on_before_screen_change_event != null) {
			on_before_screen_change_event(previous_screen, new_screen, screen_was_forced_to_changed);
		}

		CurrentScreen = new_screen;

		// Popups resume only on Main with no dialogs open, and are disabled when leaving Main.
		// Arriving on Main with dialogs open leaves them as they were.
		if(CurrentScreen == ScreenType.Main && MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs == 0) {
			MonoBehaviourSingleton<PopupManager>.Instance.enable_popups(true);
		} else if(previous_screen == ScreenType.Main) {
			MonoBehaviourSingleton<PopupManager>.Instance.disable_popups();
		}

		if(on_after_screen_change_event != null) {
			on_after_screen_change_event(previous_screen, new_screen, screen_was_forced_to_changed);
		}
	}

	public void coin_shop_button_pressed_receiver(int index_in, GameObject object_in) {
		if(!IsHUDButtonReady) {
			return;
		}
		update_button_press_time();

		// The shop buttons share the cooldown logic and differ only in the ShopDisplaySource they
		// report.
		DialogShop.open_shop(ShopDisplaySource.HUDCoinShopButton);
	}

	public void menu_shop_button_pressed_receiver(int index_in, GameObject object_in) {
		if(!IsHUDButtonReady) {
			return;
		}
		update_button_press_time();

		DialogShop.open_shop(ShopDisplaySource.MenuShopButton);
	}

	public void coin_counter_button_pressed_receiver(int index_in, GameObject object_in) {
		if(!IsHUDButtonReady) {
			return;
		}
		update_button_press_time();

		DialogShop.open_shop(ShopDisplaySource.CoinCounterButton);
	}

	public void premium_currency_counter_button_pressed_receiver(int index_in, GameObject object_in) {
		if(!IsHUDButtonReady) {
			return;
		}
		update_button_press_time();
		DialogShop.open_shop(ShopDisplaySource.PremiumCounterButton);
	}
	#endregion

	public void offer_wall_button_pressed_receiver(int index_in, GameObject object_in) {
		// The index does double duty: it is cast to the placement, and its range picks the
		// currency. Values MathHelper.within accepts for 0 and 100 open the coins offerwall, and
		// any other value opens the premium one.
		OfferWallPlacement placement = (OfferWallPlacement)index_in;

		if(MathHelper.within(index_in, 0, 100)) {
			show_free_coins_offerwall(placement);
		} else {
			show_free_premium_currency_offerwall(placement);
		}
	}

	public void show_free_coins_offerwall(OfferWallPlacement placement) {
		// Requests are dropped while an interstitial or more-games content is pending. In that
		// case the session flag and the event stay untouched.
		if(AdSystemCoinDozer.IsInterstitialActive || AdSystemCoinDozer.IsWaitingForMoreGamesContent) {
			return;
		}
		FreeCoinsButtonClickedThisSession = true;
		// The incentive type is set before the offerwall opens, so the reward that follows is in
		// primary currency.
		MonoBehaviourSingleton<IncentiveManager>.Instance.set_current_incentive(IncentiveRewardType.PrimaryCurrency, null);
		MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance.show_offerwall(placement);
		if(on_free_coins_button_clicked_event != null) {
			on_free_coins_button_clicked_event();
		}
	}

	public void show_free_premium_currency_offerwall(OfferWallPlacement placement) {
		if(AdSystemCoinDozer.IsInterstitialActive || AdSystemCoinDozer.IsWaitingForMoreGamesContent) {
			return;
		}
		FreePremiumCurrencyButtonClickedThisSession = true;
		// Same flow as the coins offerwall, but with premium currency as the incentive and its own
		// session flag and event.
		MonoBehaviourSingleton<IncentiveManager>.Instance.set_current_incentive(IncentiveRewardType.PremiumCurrency, null);
		MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance.show_offerwall(placement);
		if(on_free_premium_currency_button_clicked_event != null) {
			on_free_premium_currency_button_clicked_event();
		}
	}

	public void more_games_button_pressed_receiver(int index_in, GameObject object_in) {
		if(!NetworkStateManager.isConnected) {
			// Offline, a three-second status message replaces the request.
			StatusMessage.show_message("Internet Connection Required", 3.0f, false, false);
			return;
		}

		MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.show_more_games();
	}

	public void send_feedback_button_pressed_receiver(int index_in, GameObject object_in) {
		if(!NetworkStateManager.isConnected) {
			StatusMessage.show_message("Internet Connection Required", 3.0f, false, false);
			return;
		}
		MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_feedback_screen_resource_id);
	}


	public void prizes_button_pressed(int index_in, GameObject object_in) {
		if(!IsHUDButtonReady) {
			return;
		}
		update_button_press_time();
		open_prizes_screen();
	}

	public void prizes_FTUE_button_pressed_receiver(int index_in, GameObject object_in) {
		// Unlike prizes_button_pressed, this path ignores the cooldown and does not stamp the
		// press time.
		open_prizes_screen();
	}

	public void bonus_items_button_pressed(int index_in, GameObject object_in) {
		if(!IsHUDButtonReady) {
			return;
		}
		update_button_press_time();
		// The dialog opens before the boosts event fires, so listeners run with it already
		// requested.
		MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_bonus_item_dialog_resource_id);
		if(on_boosts_button_clicked_event != null) {
			on_boosts_button_clicked_event();
		}
	}

	public void settings_button_pressed_receiver(int index_in, GameObject object_in) {
		if(!IsHUDButtonReady) {
			return;
		}
		update_button_press_time();
		MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_screen_settings_resource_id);
		if(on_settings_button_clicked_event != null) {
			on_settings_button_clicked_event();
		}
	}

	public void coin_info_button_pressed_receiver(int index_in, GameObject object_in) {
		if(!IsHUDButtonReady) {
			return;
		}
		update_button_press_time();
		MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_screen_info_resource_id);
	}

	public void menu_button_pressed_receiver(int index_in, GameObject object_in) {
		if(!IsHUDButtonReady) {
			return;
		}
		update_button_press_time();

		MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_screen_menu_resource_id);
	}
}
