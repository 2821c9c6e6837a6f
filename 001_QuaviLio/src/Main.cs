using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Script attached to the main game object on the first loaded scene. Initiates the playing of the game after initial application setup.
/// </summary>
public class Main : MonoBehaviourSingleton<Main>
{
	// Constants
	private const int APP_TARGET_FRAMERATE = 60;
	/// <summary>
	/// Period of the repeating autosave timer driven from Update.
	/// </summary>
	private const float SAVE_GAME_INTERVAL_SEC = 31.0f;
	public const string APP_VERSION_SAVE_KEY = "Main.AppVersion";
	public const string PLAYER_PRIMARY_CURRENCY_VALUE = "Player.PrimaryCurrency.Value";
	public const string PLAYER_PREMIUM_CURRENCY_VALUE = "Player.PremiumCurrency.Value";
	public const string PLAYER_CURRENT_MACHINE = "Player.CurrentMachine";

	// Events
	public static event Action on_before_save_event;
	public static event Action<float> on_initialized_event;
	public static event Action<float> on_first_draw_call_event;
	public static event Action<float> on_ping_finished_event;
	public static event Action<float> on_ping_timed_out_event;

	// State properties
	public bool EnableSaving { get; set; }
	public bool IsDoneInitializing { get; private set; }

	// Public properties
	public string AppName { get { return m_app_name; } }

	// Save system
	public static float SaveSystemDataAppVersion {
		get {
			return SaveSystem.get_float(Main.APP_VERSION_SAVE_KEY, 0.0f);
		}
		private set {
			SaveSystem.set_float(Main.APP_VERSION_SAVE_KEY, value);
		}
	}

	// Unity editor exposed variables
	[SerializeField] private string m_app_name;
	[SerializeField] private Transform m_item_bomb_explosion_target = null;

	// Private vars
	private Timer m_save_game_timer;
	private float m_init_complete_time;
	private bool m_post_machine_load_has_run_once;
	private bool m_deffered_initializations_run_once;
	private YieldInstruction m_wait_for_end_of_frame = new WaitForEndOfFrame();
	private int m_prior_player_primary_currency_value; // track the last user primary currency value
	private int m_prior_player_premium_currency_value; // track the last user premium currency value

	///////// UNITY MESSAGES /////////
	/// <summary>
	/// Called when the script is first loaded.
	/// </summary>
	void Awake()
	{
		MonoBehaviourSingleton<Main>.Instance = this;

		// Debug builds log at DEBUG level from the first frame.
		if (Debug.isDebugBuild) {
			DebugManager.LogLevel = LogLevel.DEBUG;
		}
	}

	/// <summary>
	/// Called when the script is started.
	/// </summary>
	void Start()
	{
		// Runs before init, so it is ready before any system started there.
		Singleton<RealTimePredictionManager>.Instance.initialize();

		init();
	}
	
	/// <summary>
	/// Called when [unity editor compilation defined as UNITY_EDITOR].
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		Utility.serialized_field_null_check(this);
	}

	/// <summary>
	/// Called when [unity editor compilation defined as UNITY_EDITOR].
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void unit_tests() {}

	/// <summary>
	/// Called every frame.
	/// </summary>
	void Update()
	{
		// Process any game coin and item changes that happened during coin simulation.
		// Some of these changes are async so we need to process them after all
		// sim changes have occurred. Not after a sim timestep or anything like that.
		// Otherwise, the coins are going to flip out about state changes while they're
		// being simulated. This just needs to after all timesteps
		// have been applied.
		if (IsDoneInitializing) {
			// Update services that interact with coins.
			Singleton<ItemHandler>.Instance.process_queues();
		}
		// Make sure the game is saved every so often.
		if (m_save_game_timer != null) {
			m_save_game_timer.update();
		}
	}

	///////// MAIN AND OVERRIDES /////////
	/// <summary>
	/// Initialization called once.
	/// </summary>
	private void init()
	{
		// Set before the save timer and pause/quit hooks exist; save_game returns an empty array
		// while this is false.
		EnableSaving = true;	// turned off if game dies so corrupted save doesn't get saved

		StopwatchHelper.Start(string.Empty);

		// Metrics is started here only in the editor and only once, when the advertiser ID
		// arrives.
		DeviceUtilities.OnAdvertiserIDObtained += id => {
			if (Application.isEditor && !Metrics.Instance.Initialized) {
				Metrics.initialize(id, StateScript.IsNewPlayer);
			}
		};

		// Cloud save must be set up before save_game can post to it.
		CloudSaveHandler.setup(); //NOTE: try to get rid of anything requiring a network connection before this point

		Singleton<TimeManager>.Instance.initialize(); //per google preferred init to get data fast

		MonoBehaviourSingleton<SocialGamesManager>.Instance.init();

		// Initial utility values
		Utility.VibrationEnabled = SaveSystemHelper.load_bool(GameSaveKeys.get_save_key(GameSaveKeys.Ids.VibrationEnabled), true);

		// Needs to come before SlotsMetricsLogger, which depends on this class
		MonoBehaviourSingleton<CoinDozerMetricsHandler>.Instance.init();

		UIOverrideManager.Instance.init();

		// Add some time tracking / Datadog stuff. Needs to come before BonusSystem, which depends on it.
		GameTimeTracking.init();

		// Added this to catch the case when the user enters/leaves no internet mode BEFORE entering the game
		Singleton<LogoffTimeTracking>.Instance.init();

		StopwatchHelper.Start("CyleBex.TimerManager.init");
		CyleBex.TimerManager.init();
		StopwatchHelper.Stop("CyleBex.TimerManager.init");

		MonoBehaviourSingleton<BonusSystem>.Instance.init();
		GameSpeed.init();

		MonoBehaviourSingleton<Progression>.Instance.init();

		NetworkTime.initialize(); //subsequent updates are handled within timemanager
		MonoBehaviourSingleton<SweepstakesClientManager>.Instance.init();

		// Set up our ad system
		MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.init();

		// Establish dialogs
		MonoBehaviourSingleton<DialogManager>.Instance.init();
		// In order to init dialogs, dependencies that init dialogs must be done

		MonoBehaviourSingleton<BoostManager>.Instance.init(); // Depends on BonusSystem

		// CollectionsManager comes before SpinWheelManager and FTUESpawnManager, which depend on
		// it.
		MonoBehaviourSingleton<CollectionsManager>.Instance.init();
		PrizeBoxPremiumPower.init(MonoBehaviourSingleton<CollectionsManager>.Instance);

		MonoBehaviourSingleton<CoinManager>.Instance.init();
		MonoBehaviourSingleton<CoinManagerUI>.Instance.init();

		// Ordering dependent on State Initialize, Economy Manager will read and set some bonus factor stats
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.init();
		MonoBehaviourSingleton<PremiumCurrencyUI>.Instance.init();

		// From here, order should not matter between the rest
		Statistics.init();

		MonoBehaviourSingleton<RegenManager>.Instance.init();
		MonoBehaviourSingleton<RegenManagerUI>.Instance.init();

		MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance.init();

		// This should come after all scripts that request and depend on saved data have initialized. Do it here.
		MonoBehaviourSingleton<StateScript>.Instance.init();

		// This needs to be right after StateScript inits -- UI scripts need DislayValueManager inited before them.
		MonoBehaviourSingleton<DisplayValueManager>.Instance.init();

		MonoBehaviourSingleton<sGame>.Instance.init();
		// After StateScript: its remove-ads case reads whether the player is new.
		Singleton<MultivariativeTestManager>.Instance.init();

		MonoBehaviourSingleton<Menus>.Instance.init();

		// Static timestep for physics updates and higher solver iterations to deal with Brick wallls and Golden Collapses
		Physics.defaultSolverIterations = 4;

		Application.targetFrameRate = APP_TARGET_FRAMERATE;

		// The timer's own callback is null; the save runs from the repeating callback below.
		m_save_game_timer = new Timer(null, null); //don't really want a callback
		m_save_game_timer.init_repeating_timer(SAVE_GAME_INTERVAL_SEC, () => { save_game(); });

		// Pause and quit both save, so progress survives the app being killed between timer ticks.
		SessionManager.OnApplicationPauseEvent += on_pause_save_game_listener;
		SessionManager.OnApplicationQuitEvent += on_quit_save_game_listener;

		// For returning players the deferred initializations start when the welcome-back dialog is
		// shown.
		DialogWelcomeBack.on_welcome_back_displayed_event += on_welcome_back_displayed_listener;

		AssetBundleManager.setup();

		MonoBehaviourSingleton<TutorialManager>.Instance.init();

		SeasonalContentManager.Instance.init();
		CraftingEventManager.Instance.init();

		// Relies on TutorialManager, StateScript, Progression being inited first
		MonoBehaviourSingleton<ShopManager>.Instance.init();

		// Requires AB Manager to be setup before since it relies on remove asset bundles
		MonoBehaviourSingleton<ShopSaleManager>.Instance.init();
		
		//Requires shop manager to init after it so that items can pull from it
		MonoBehaviourSingleton<OfferPackManager>.Instance.init();

		// Relies on ShopManager and CoinManager being inited first
		MonoBehaviourSingleton<IncentiveManager>.Instance.init();

		// Relies on RewardedChestManager, CollectionsManager, Progression being inited first
		MonoBehaviourSingleton<SpinWheelManager>.Instance.init();

		// Relies on CollectionsManager and GemBonusManager being inited before it
		MonoBehaviourSingleton<FTUESpawnManager>.Instance.init();

		// Relies on FTUE Spawn Manager being inited first
		DialogWelcomeBack.new_player_init();

		// Relies on rewarded chests
		MonoBehaviourSingleton<LevelBonusManager>.Instance.init();

		// Inits puzzle rewards and puzzle schemes.
		MonoBehaviourSingleton<PuzzleManager>.Instance.init();

		// Initializes the coin effect for collecting prize boxes, which needs the ItemBurst class to have been setup
		CoinEffectPrizeBox.Instance.init();

		// Rune Booster of the Day requires Progression, LevelBonusManager, DialogManager
		MonoBehaviourSingleton<CraftingManager>.Instance.init();

		MonoBehaviourSingleton<ShakeSystem>.Instance.init();

		// Only registers the machine listeners; the machine itself is loaded elsewhere.
		setup_machine();

		// "Finish" initialization.
		MonoBehaviourSingleton<Menus>.Instance.show_first_player_interaction();
		if (Application.isEditor) {
			ABTestManager.debug_log_variable_values();
		}

		// Reward gead and stuff for new players here
		if (StateScript.IsNewPlayer)
		{
			// New players get the HUD now; returning players get it in deferred_initializations.
			MonoBehaviourSingleton<HUDManager>.Instance.init();
		}

		m_init_complete_time = Time.realtimeSinceStartup;
		Debug.Log("----- Main init finished ----- " + m_init_complete_time);

		GameHelper.wait_to_call(this, () => {
			Automation.log("--- Game Initialized ---");
		}, 0.0f);

		if (on_initialized_event != null) {
			on_initialized_event(m_init_complete_time);
		}

		// Forced so the attributes are sent once at startup even if the currency has not changed.
		update_currency_user_attributes(true);

		// Timed as the first draw, after init has returned.
		GameHelper.wait_to_call(this, on_first_draw_call);

		StartCoroutine(ping_coroutine());

		StopwatchHelper.Stop(string.Empty);
	}

	private void on_first_draw_call() {
		float init_end_time = Time.realtimeSinceStartup;
		Debug.Log("Load Time: Game Load Complete: " + init_end_time, this);
		StopwatchHelper.Stop("Total time to first draw call");

		if (on_first_draw_call_event != null) {
			on_first_draw_call_event(init_end_time);
		}
	}

	private IEnumerator ping_coroutine() {
		float time_start = Time.realtimeSinceStartup;
		float timeout_time_sec = 10;
		// Only measures reachability for load-time metrics; the result gates no game logic.
		Ping ping = new Ping("8.8.8.8"); //ping google public DNS
		// Gives up after 10 seconds, checking once per frame.
		while (!ping.isDone && Time.realtimeSinceStartup - time_start < timeout_time_sec) {
			yield return m_wait_for_end_of_frame;
		}

		if (ping.isDone) {
			float ping_finish_time = Time.realtimeSinceStartup - time_start;
			Debug.Log(string.Format("Load Time: ping finished in {0} seconds", ping_finish_time), this);
			if (on_ping_finished_event != null) {
				on_ping_finished_event(ping_finish_time);
			}
		} else {
			Debug.Log(string.Format("Load Time: ping timed out after {0} seconds", timeout_time_sec), this);
			if (on_ping_timed_out_event != null) {
				on_ping_timed_out_event(timeout_time_sec);
			}
		}
	}

	private void setup_machine() {
		StopwatchHelper.Start(string.Empty);

		Automation.log("--- Machine Setup Start ---");

		Machine.static_init();

		// Register to receive events from Machine
		Machine.on_drop_coin_button_event += MonoBehaviourSingleton<CoinDropSystem>.Instance.drop_coin;
		MachineProxy.on_post_machine_set_event += on_post_machine_set_listener;

		StopwatchHelper.Stop(string.Empty);
	}

	/// <summary>
	/// Init functions that can run at any point after Main initializes
	/// Relies on some script being loaded though
	/// </summary>
	private IEnumerator deferred_initializations() {
		
		// Both the welcome-back path and the new-player path call this; the flag stops a second
		// run.
		if (m_deffered_initializations_run_once) {
			yield break;
		}

		StopwatchHelper.Start("Main.deferred_initializations");

		// Set before the first yield so a second caller arriving during the wait also exits.
		m_deffered_initializations_run_once = true;

		// Each yield spreads the init work over more frames to shorten frame spikes.
		yield return m_wait_for_end_of_frame;

		Automation.log("--- Deferred Initializations Begin ---");

		// This is a very initialization order dependant script
		if (!StateScript.IsNewPlayer)
		{
			// Counterpart of the new-player HUD init at the end of init.
			MonoBehaviourSingleton<HUDManager>.Instance.init();
		}

		yield return m_wait_for_end_of_frame;

		// Needs to be inited before the get scheme asset bundle request - KompuGacha relies on reward cart being inited slightly before it
		MonoBehaviourSingleton<KompuGacha>.Instance.init();

		yield return m_wait_for_end_of_frame;

		MonoBehaviourSingleton<ProgressionUI>.Instance.init();
		MonoBehaviourSingleton<LevelBonusManagerUI>.Instance.init();
		MonoBehaviourSingleton<PopupManager>.Instance.init();
		PuzzleBoardSpawnTimer.init(); //Dependent on SweepstakesClientmanager and SeasonalContenManager

		MonoBehaviourSingleton<RewardedChestManager>.Instance.init();

		yield return m_wait_for_end_of_frame;

		MonoBehaviourSingleton<CoinBonusSystem>.Instance.init();
		MonoBehaviourSingleton<EarthquakeSystem>.Instance.init();

		yield return m_wait_for_end_of_frame;

		// Setting up the cross promo manager deferred to not use up bandwidth at boot
		Singleton<CrossPromoManager>.Instance.init();

		yield return m_wait_for_end_of_frame;

		MonoBehaviourSingleton<PrizelineSpawnEffect>.Instance.init();

		MonoBehaviourSingleton<RateUsSystem>.Instance.init();
		MonoBehaviourSingleton<PuzzleManagerUI>.Instance.init();

		ItemBomb.set_explosion_target(m_item_bomb_explosion_target);

		// Initializes the effect for when the machine reaches the Golden Coin Milestone
		MonoBehaviourSingleton<CoinEffectGiant>.Instance.init();
		// Initializes the effect for when an item is used to reveal many coins.
		Singleton<CoinEffectShower>.Instance.init();

		// Initializes the effect for when a Giant Coin is about to drop and is about to flip backwards
		Singleton<CoinEffectDropGiant>.Instance.init();

		// Initialize ItemBurst after CoinEffectShower, which is used by ItemBurst.
		Singleton<ItemBurst>.Instance.init();

		// Initializes the effect for when Gift coin is landed
		MonoBehaviourSingleton<CoinEffectGift>.Instance.init();

		yield return m_wait_for_end_of_frame;

		// "Finish Initializing"
		// Needs to be inited before the get scheme asset bundle request;
		// Dependent on Scheme load, libraries, rewards, and progression
		MonoBehaviourSingleton<MysteryBoxManager>.Instance.init();

		yield return m_wait_for_end_of_frame;
		MonoBehaviourSingleton<CraftingChestManager>.Instance.init();
		MonoBehaviourSingleton<MenuNotifications>.Instance.init();
		MonoBehaviourSingleton<CollectionsManagerUI>.Instance.init();

		// Dependent on Scheme load, libraries
		MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.init();

		// Grab the static instance for the puzzle board. This sets up its initial colors.
		PuzzleBoardUI.init();

		initialize_notifications();

		yield return m_wait_for_end_of_frame;

		Sound.Instance.play_sfx_looping(Sound.SoundFX.Ambient);

		Automation.log("--- Deferred Initializations End ---");

		// Set up the Debug Menu object
		DebugMenuDisplay.Instance.initialize();

		// NOTE: this can be really spammy, so just be careful about what is displayed here.
		DebugMenuFunction.DefaultAutoRefreshInterval = 1f;

		// Update starts processing item queues from here on.
		IsDoneInitializing = true;

		StopwatchHelper.Stop("Main.deferred_initializations");
	}

	/// <summary>
	/// Registers for the deferred coroutine to kick in later to make inits that don't depend on specific startup order
	/// </summary>
	private void on_welcome_back_displayed_listener(string dialog_name, DialogWelcomeBack.ActiveItem active_item) {
		StartCoroutine(deferred_initializations());
		// Unsubscribes after the first display so later welcome-back dialogs do not restart the
		// deferred chain.
		DialogWelcomeBack.on_welcome_back_displayed_event -= on_welcome_back_displayed_listener;
	}
	
	/// <summary>
	/// Called after the machine load succeeds. Should only happen the first time through
	/// the initial load chain, as there will never be more than one machine in the game.
	/// </summary>
	private void post_machine_load_run_once() {
		// The listener fires on every machine load, but this block runs once per session.
		if (!m_post_machine_load_has_run_once) {
			StopwatchHelper.Start(string.Empty);

			m_post_machine_load_has_run_once = true;
			Automation.log("--- Post Machine Load Run Once Begin ---");

			MonoBehaviourSingleton<BonusItemsManager>.Instance.init();
			CraftingManager.BoostOfTheDay.load();
			MonoBehaviourSingleton<FlyoffManager>.Instance.init();

			MonoBehaviourSingleton<ItemStorage>.Instance.init();
			Singleton<ItemHandler>.Instance.init();
			// Wires item events into the managers; ItemHandler must be set up first.
			create_item_interfaces();

			// New players begin the deferred initializations once the machine has loaded
			if (StateScript.IsNewPlayer) {
				StartCoroutine(deferred_initializations());
			}

			Singleton<AdvertiserIdChangeTracker>.Instance.initialize();

			Automation.log("--- Post Machine Load Run Once End ---");

			StopwatchHelper.Stop(string.Empty);
		}
	}

	/// <summary>
	/// Runs on every machine load or swap, not just the first.
	/// </summary>
	private void on_post_machine_set_listener(Machine machine, string load_type) {
		// NOTE: this used to be in a co-routine.
		MonoBehaviourSingleton<RewardedChestManager>.Instance.load_rewarded_chests(machine);

		// The following section initializes singletons and static classes. The singletons
		// should either be relocated away from the machine proxy, or the callback made
		// prior to machine load should be moved elsewhere. This is because we don't
		// want the game to be "in a state"/doing anything before the machine is loaded,
		// but we don't really want to wait for the machine to be loaded to kick
		// off various other aspects of the game (such as putting up dialogs)
		MachineProxy.CurrentMachine.init(MonoBehaviourSingleton<BonusSystem>.Instance.BarrierDuration);
		// Must follow machine init and come before the FTUE and collectable loads, which depend on
		// the item systems it sets up.
		post_machine_load_run_once();
		MonoBehaviourSingleton<FTUESpawnManager>.Instance.load_ftue_spawn_lists();
		MonoBehaviourSingleton<ItemStorage>.Instance.load_collectables_on_field();
		MachineProxy.CurrentMachine.first_time_init();

		// Let's try to put some effort into not putting everything in the same call stack. Since some of this stuff
		// loads in other things, make sure to init that AFTER the machine.
		//Since keloads depend on machine inits, up to daily quest manager can happen after the machine loads for sure. 
		//If this improves load times, we could hoist more stuff out
		MonoBehaviourSingleton<DailyQuestManager>.Instance.init(); //DailyQuestmanager loads resources and thus depends on MachineProxy
		MonoBehaviourSingleton<RewardedChestManager>.Instance.load_data(); // needs to be loaded after machine aka depends on it
		
		// Remember current machine in A/B testing so we can segment users by machine type
		Singleton<ABTestManager>.Instance.user_attributes = new Dictionary<string, object> {
			{ PLAYER_CURRENT_MACHINE, MachineProxy.CurrentMachineIdentifier }
		};

		GameHelper.wait_to_call(this, () => {
			Automation.log("--- Machine Setup End ---");
		}, 0.0f);

		// Let's not pop machine launch promos or rewards when the cross promo dialog or a reward (e.g. chest, promo) is active
		// Don't want to risk stacking rewards dialogs and this was happening when we destroyed the machine
		if (!Menus.IsScreenChanging && Menus.CurrentScreen == ScreenType.Main && MonoBehaviourSingleton<MiniGameManager>.Instance.HasAnyPendingRewards) {
			MonoBehaviourSingleton<MiniGameManager>.Instance.resume_mini_game();
		}
	}

	/// <summary>
	/// Saves the game when the app is paused.
	/// </summary>
	/// <param name='start_new_session'>
	/// Start_new_session.
	/// </param>
	void on_pause_save_game_listener(bool start_new_session)
	{
		save_game();
	}

	/// <summary>
	/// Saves the game when the application quits.
	/// </summary>
	private void on_quit_save_game_listener()
	{
		save_game();
	}

	/// <summary>
	/// Returns the saved state, null if the disk save produced none, or an empty array when saving
	/// is disabled.
	/// </summary>
	public byte[] save_game(bool force_write = false)
	{
		if (EnableSaving == false) { 
			return new byte[0];
		}
		SaveSystem.save_system_log("Main: save_game: starting a full save.", LogLevel.DEBUG);

		// Stores the current app version with every save.
		SaveSystemDataAppVersion = AppInfo.Instance.Version;

		MonoBehaviourSingleton<Progression>.Instance.save();

		MonoBehaviourSingleton<ItemStorage>.Instance.save_collectables_on_field();
		Singleton<TimeManager>.Instance.save();


		// update user attributes for A/B testing
		update_currency_user_attributes();

		// A failing listener is logged and does not stop the disk write.
		try {
			if( on_before_save_event != null )
				on_before_save_event(); }
		catch (Exception e) {
			string log_text = "Main: save_game: exception while saving the game state. StackTrace: " + e.ToString();
			SaveSystem.save_system_log(log_text, LogLevel.ERROR);
		}

		byte[] savedState = null;

		// determine whether the save to disk is taking a long time (db has issues sometimes)
		{
			float time_start = Time.realtimeSinceStartup, time_duration, save_to_disk_threshold = 1.0f; //sec
			savedState = SaveSystem.save_game_state("CoinDozerSave", force_write);
			time_duration = Time.realtimeSinceStartup - time_start;
			string log_text = string.Format("PlayerPrefs.Save() finished in {0} sec", time_duration);
			// Writes over one second are logged as warnings.
			SaveSystem.save_system_log(log_text, (time_duration > save_to_disk_threshold ? LogLevel.WARNING : LogLevel.DEBUG));

			// Uploads only when there is state to send and the player is signed in and online.
			if (savedState != null) {
				if (Singleton<AccountsManager>.Instance.IsLoggedIn && NetworkStateManager.isConnected) {
					CloudSaveHandler.post(savedState);
				}
			}
		}

		// Always save the timer manager too.
		CyleBex.TimerManager.save_data();

		return savedState;
	}

	private void update_currency_user_attributes(bool force_update = false) {
		int current_primary_currency_value = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency);
		int current_premium_currency_value = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PremiumCurrency);
		// Only update if the value has changed, it's unnecessary otherwise
		if (force_update || (m_prior_player_primary_currency_value != current_primary_currency_value ||
				m_prior_player_premium_currency_value != current_premium_currency_value)) {
			Singleton<ABTestManager>.Instance.user_attributes = new Dictionary<string, object> { 
				{ PLAYER_PRIMARY_CURRENCY_VALUE, current_primary_currency_value },
				{ PLAYER_PREMIUM_CURRENCY_VALUE, current_premium_currency_value }
			};
			m_prior_player_primary_currency_value = current_primary_currency_value;
			m_prior_player_premium_currency_value = current_premium_currency_value;
		}
	}

	/// <summary>
	/// This method can be really long at times. We need to really look at how long boot takes.
	/// </summary>
	private void create_item_interfaces() {
		StopwatchHelper.Start(string.Empty);

		ItemInterface puzzle_interface = new ItemInterface();
		puzzle_interface.on_item_collected_event += MonoBehaviourSingleton<PuzzleManager>.Instance.collect_item;
		puzzle_interface.on_item_guttered_event += MonoBehaviourSingleton<PuzzleManager>.Instance.gutter_item;
		puzzle_interface.on_item_discarded_event += MonoBehaviourSingleton<PuzzleManager>.Instance.discard_item;
		puzzle_interface.on_item_created_event += MonoBehaviourSingleton<PuzzleManager>.Instance.create_item;
		// Puzzle, prize and mystery box items delist through ItemStorage; coins delist through
		// CoinManager.
		puzzle_interface.on_item_delist_event += MonoBehaviourSingleton<ItemStorage>.Instance.remove_item_collectable;

		// One interface per item system; each routes collected, guttered, discarded, created and
		// delisted events to its manager.
		Singleton<ItemCollector>.Instance.add_interface(ItemInterface.SystemType.Puzzle, puzzle_interface);

		ItemInterface coin_interface = new ItemInterface();
		coin_interface.on_item_collected_event += MonoBehaviourSingleton<CoinManager>.Instance.collect_item;
		coin_interface.on_item_guttered_event += MonoBehaviourSingleton<CoinManager>.Instance.gutter_item;
		coin_interface.on_item_discarded_event += MonoBehaviourSingleton<CoinManager>.Instance.discard_item;
		coin_interface.on_item_created_event += MonoBehaviourSingleton<CoinManager>.Instance.create_item;
		coin_interface.on_item_delist_event += MonoBehaviourSingleton<CoinManager>.Instance.delist_item;

		Singleton<ItemCollector>.Instance.add_interface(ItemInterface.SystemType.Coin, coin_interface);

		ItemInterface prize_interface = new ItemInterface();
		prize_interface.on_item_collected_event += MonoBehaviourSingleton<CollectionsManager>.Instance.collect_item;
		prize_interface.on_item_guttered_event += MonoBehaviourSingleton<CollectionsManager>.Instance.gutter_item;
		prize_interface.on_item_discarded_event += MonoBehaviourSingleton<CollectionsManager>.Instance.discard_item;
		prize_interface.on_item_created_event += MonoBehaviourSingleton<CollectionsManager>.Instance.create_item;
		prize_interface.on_item_delist_event += MonoBehaviourSingleton<ItemStorage>.Instance.remove_item_collectable;

		Singleton<ItemCollector>.Instance.add_interface(ItemInterface.SystemType.Prize, prize_interface);

		ItemInterface mysterybox_interface = new ItemInterface();
		mysterybox_interface.on_item_collected_event += MonoBehaviourSingleton<MysteryBoxManager>.Instance.collect_item;
		mysterybox_interface.on_item_guttered_event += MonoBehaviourSingleton<MysteryBoxManager>.Instance.gutter_item;
		mysterybox_interface.on_item_discarded_event += MonoBehaviourSingleton<MysteryBoxManager>.Instance.discard_item;
		mysterybox_interface.on_item_created_event += MonoBehaviourSingleton<MysteryBoxManager>.Instance.create_item;
		mysterybox_interface.on_item_delist_event += MonoBehaviourSingleton<ItemStorage>.Instance.remove_item_collectable;

		Singleton<ItemCollector>.Instance.add_interface(ItemInterface.SystemType.MysteryBox, mysterybox_interface);

		StopwatchHelper.Stop(string.Empty);
	}

	private void initialize_notifications()
	{
		StopwatchHelper.Start(string.Empty);

		NotificationsManager notifications = NotificationsManager.Instance;

		PushNotificationsCoinDozer.initialize();

		StopwatchHelper.Stop(string.Empty);
	}

	///////// STATIC METHODS /////////
	/// <summary>
	/// Quits the game.
	/// </summary>
	public static void quit_game()
	{
		// Quit application
		Application.Quit();
	}
}
