using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// Add a timer to any puzzle board. At an interval defined by the bonus system,
/// a puzzle for the owning board will attempt to spawn.
[RequireComponent(typeof(PuzzleBoard))]
[RequireComponent(typeof(FeatureLock))]
public class PuzzleBoardSpawnTimer : MonoBehaviour {
    /// <summary>
    /// Leanplum variable used as the premium price when BonusItemsManager has no PuzzlePiece item.
    /// </summary>
    [SerializeField] private string m_dozer_dollar_cost_leanplum_id;
    /// <summary>
    /// m_save_key, if not empty, takes precedence over this id when naming the timer save.
    /// </summary>
    [SerializeField] private GameSaveKeys.Ids m_save_key_id;
    [SerializeField] private GameSaveKeys.Ids m_legacy_save_key_id;
    [SerializeField] private string m_save_key;

    /// Global list of all puzzle spawners - this is subscribed to the ready event to not run before loading
    static List<PuzzleBoardSpawnTimer> s_spawn_timers = new List<PuzzleBoardSpawnTimer>();

    /// Timer that controls this piece spawner 
    public Timer SpawnTimer { get; private set; }

    /// Cached reference to the puzzle board this spawner controls
    PuzzleBoard m_cached_puzzle_board = null;

    /// Cached reference to this spawners locking feature
    FeatureLock m_cached_feature_lock = null;

    /// The flag for this spawner has been loaded yet,
    /// to trigger first time items spawn below
    bool m_loaded = false;

    /// The flag for if this spawner is currently paused
    bool m_paused = true;

    /// <summary>
    /// The PuzzlePiece premium item's cost, if present, overrides the Leanplum value.
    /// </summary>
    public int TimerOverrideDozerDollarCost {
        get {
            PremiumItem item = MonoBehaviourSingleton<BonusItemsManager>.Instance.get_item("PuzzlePiece");
            if (item != null) {
                return item.PremiumCurrencyCost;
            }

            return ABVariables.get_int(m_dozer_dollar_cost_leanplum_id, null);
        }
    }


    /// Editor-only validity hook
    [Conditional("UNITY_EDITOR")]
    void validity_checks () {
    }


    /// <summary>
    /// Registered statically so the global save pass reaches every timer; entries are never removed
    /// here.
    /// </summary>
    void Awake() {
        s_spawn_timers.Add(this);

        m_cached_feature_lock = GetComponent<FeatureLock>();
        m_cached_puzzle_board = GetComponent<PuzzleBoard>();

        init_new_timer();
    }

    void init_new_timer() {
        // Replaces the timer entirely, so any elapsed time is discarded.
        SpawnTimer = new Timer(null, ((string.IsNullOrEmpty(m_save_key)) ? (GameSaveKeys.get_save_key(m_save_key_id)) : (m_save_key)));
        // The interval comes from the current bonus system value, so upgrades take effect at the
        // next reset.
        SpawnTimer.init_repeating_timer(MonoBehaviourSingleton<BonusSystem>.Instance.PuzzleSpawnRateModifier.Value, item_spawn_heartbeat_listener);
    }


    /// Static callback to initialize the spawn timers
    public static void init () {
        StopwatchHelper.Start("PuzzleBoardSpawnTimer.init");
        // Each call adds another subscription, so repeated init calls save every timer more than
        // once per save.
        Main.on_before_save_event += on_before_save_listener;
        StopwatchHelper.Stop("PuzzleBoardSpawnTimer.init");
    }

    /// Callback for when all of the spawned Collectables have been loaded
    static void collectables_on_field_loaded_event_listener () {
        // Allow all spawn timers to pause or resume spawning now that puzzle
        // pieces are loaded
        for (int i = 0; i < s_spawn_timers.Count; ++i) {
            s_spawn_timers[i].update_paused_status();
        }
    }

    static void on_before_save_listener () {
        for (int i = 0; i < s_spawn_timers.Count; ++i) {
            s_spawn_timers[i].save();
        }
    }

    public void save() {
        SpawnTimer.save();
    }


    /// Load this spawner from save game data
    void load() {
        // A zero id means no legacy key, and an empty key is passed to the load.
        string legacy_save_key = string.Empty;
        if (m_legacy_save_key_id != 0) {
            legacy_save_key = GameSaveKeys.get_save_key(m_legacy_save_key_id);
        }
        
        SpawnTimer.load(legacy_save_key);

        // A zero counter after load is treated as unsaved, so a fresh timer is created.
        if (SpawnTimer.TimeCounter == 0) {
            init_new_timer();
        }

        update_paused_status();

        //If puzzle is locked, wait for it to be unlocked, otherwise the spawn timer has been loaded
        if (m_cached_puzzle_board.IsLocked) {
            m_cached_feature_lock.on_feature_lock_change_event += on_puzzle_lock_change_listener;
        } else if(m_cached_puzzle_board.IsComplete == false) {
            subscribe_puzzle_event_listeners();
        }
    }

    /// Standard timer update loop
    void Update() {
        // Loading is deferred to the first Update so it runs after the other components' Awake.
        if (!m_loaded) {
            // Load our spawner and determine where we are on the timing
            load();
            m_loaded = true;
        }

        if (!m_paused) {
            SpawnTimer.update();
        }
    }

    /// Heartbeat callback where we attempt to spawn the puzzle piece
    void item_spawn_heartbeat_listener() {
        // The result of try_to_get_item may be null or not an ItemTypePuzzle; the cast then yields
        // null.
        MonoBehaviourSingleton<PuzzleManager>.Instance.spawn_puzzle_item(m_cached_puzzle_board.try_to_get_item(false) as ItemTypePuzzle, PuzzleManager.PuzzleSpawnType.TimerDone);
        // The timer restarts after each heartbeat, so the interval is re-read every cycle.
        init_new_timer();
    }

    void update_paused_status() {
        // Complete or locked boards always stay paused, whatever the field state is.
        if (m_cached_puzzle_board.IsComplete || m_cached_puzzle_board.IsLocked) {
            m_paused = true;
            return;
        }

        // While we are loading, pause the spawn timer if we have pieces on the field or
        // if there are no more pieces to spawn
        m_paused = (MonoBehaviourSingleton<PuzzleManager>.Instance.ArePiecesOnField || !m_cached_puzzle_board.HasPiecesToSpawn);
    }

    /// Allow the player to have the piece spawn so long as they pay
    public void pay_to_override_spawn_timer(int dozer_dollar_cost) {
        // Currency is charged only if a piece was actually obtained.
        ItemCollectable puzzle_col = m_cached_puzzle_board.try_to_get_item(false);
        if (puzzle_col != null) {
            // The timer is reset before spawning so the paid spawn starts a full new interval.
            init_new_timer();
            MonoBehaviourSingleton<PuzzleManager>.Instance.spawn_puzzle_item(puzzle_col as ItemTypePuzzle, PuzzleManager.PuzzleSpawnType.TimerPaid);
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PremiumCurrency, dozer_dollar_cost, PlayerResourceChangeType.SpawnPuzzlePiece, null, "Spawn" + puzzle_col.MetricsId);

            PremiumItem item = MonoBehaviourSingleton<BonusItemsManager>.Instance.get_item("PuzzlePiece");
            if (item != null) {
                item.purchase_completed();
            }
        }
    }

    /// Callback for when this spawn timer's owner unlocks
    void on_puzzle_lock_change_listener(bool is_locked) {
        // Only an unlock acts; the handler unsubscribes itself so it runs once.
        if (!is_locked) {
            init_new_timer();
            MonoBehaviourSingleton<PuzzleManager>.Instance.spawn_puzzle_item(m_cached_puzzle_board.try_to_get_item(false) as ItemTypePuzzle, PuzzleManager.PuzzleSpawnType.BoardUnlocked);
            m_cached_feature_lock.on_feature_lock_change_event -= on_puzzle_lock_change_listener;
            subscribe_puzzle_event_listeners();
        }
    }

    /// Callbacks for puzzle-related events that will force the timer to re-evaluate its paused state
    void subscribe_puzzle_event_listeners() {
        // Every subscribed handler must be matched in the completion handler to avoid stale
        // callbacks.
        m_cached_puzzle_board.on_puzzle_board_completed_event += on_puzzle_board_completed_listener;
        PuzzleManager.on_puzzle_piece_created_event += on_puzzle_piece_created_listener;
        PuzzleManager.on_puzzle_piece_collected_event += on_puzzle_piece_collected_listener;
        PuzzleManager.on_puzzle_piece_guttered_event += on_puzzle_piece_guttered_listener;
        PuzzleManager.on_puzzle_piece_discarded_event += on_puzzle_piece_discarded_listener;
        PuzzleManager.on_puzzle_piece_spawned_event += on_puzzle_piece_spawned_listener;
    }

    /// Callback for when the puzzle this timer works with is complete
    void on_puzzle_board_completed_listener(string board_id, int reward_coins, int reward_xp, int reward_dozer_dollars, string metrics_id, int mastery_tier) {
        // On completion the timer resets and stays paused, and all puzzle listeners are removed.
        init_new_timer();
        m_paused = true;
        m_cached_puzzle_board.on_puzzle_board_completed_event -= on_puzzle_board_completed_listener;
        PuzzleManager.on_puzzle_piece_created_event -= on_puzzle_piece_created_listener;
        PuzzleManager.on_puzzle_piece_collected_event -= on_puzzle_piece_collected_listener;
        PuzzleManager.on_puzzle_piece_guttered_event -= on_puzzle_piece_guttered_listener;
        PuzzleManager.on_puzzle_piece_discarded_event -= on_puzzle_piece_discarded_listener;
        PuzzleManager.on_puzzle_piece_spawned_event -= on_puzzle_piece_spawned_listener;
    }

    void on_puzzle_piece_collected_listener(string board_id, string piece_id, int num_collected, bool is_ride_piece, string metrics_id) {
        // Each field event re-checks the pause state, since pieces on the field pause the timer.
        update_paused_status();
    }

    void on_puzzle_piece_created_listener(string board_id, string piece_id, string metrics_id) {
        update_paused_status();
    }

    void on_puzzle_piece_spawned_listener(string board_id, string piece_id, string metrics_id, PuzzleManager.PuzzleSpawnType spawn_type) {
        update_paused_status();
    }

    void on_puzzle_piece_guttered_listener(string board_id, string piece_id, string metrics_id) {
        update_paused_status();
    }

    void on_puzzle_piece_discarded_listener(string board_id, string piece_id) {
        update_paused_status();
    }


    /// DEBUG: Force the spawn timer into a pending spawn state by playing whatever time has passed
    /// up to the desired seconds_remaining value.
    [Conditional("DEBUG")]
    public static void debug_force_spawn_time_remaining(float seconds_remaining) {
        for (int i = 0; i < s_spawn_timers.Count; ++i) {
            Timer timer = s_spawn_timers[i].SpawnTimer;
            // Timers with a zero counter are skipped.
            if (timer.TimeCounter == 0) continue;

            double time_remaining = timer.get_remaining_time();
            double delta_time = time_remaining - seconds_remaining;
            // The counter is only advanced, never rewound. For example, 100s remaining with a
            // target of 10s adds 90s.
            if (delta_time > 0) timer.add_to_time_counter(Convert.ToSingle(delta_time));
        }
    }
}
