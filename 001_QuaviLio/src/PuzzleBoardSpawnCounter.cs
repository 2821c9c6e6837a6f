using System.Diagnostics;
using UnityEngine;

/// <summary>
/// The counter reads collected count, field state and save keys from the PuzzleBoard on the same
/// object.
/// </summary>
[RequireComponent(typeof(PuzzleBoard))]
public class PuzzleBoardSpawnCounter : MonoBehaviour {

    /// <summary>
    /// Appended to the board's save key, giving one counter per board.
    /// </summary>
    private const string SPAWN_COUNTER_SAVE_KEY_SUFFIX = "_spawn_counter";

    /// Base number of counter increments required for Puzzle Boards to spawn another piece
    [SerializeField] private int m_spawn_rate_modifier = 2;

    /// Cached ref to PuzzleBoard, must be set up in Awake
    PuzzleBoard m_puzzle_board = null;

    /// Backing spawn counter
    private int m_spawn_counter = 0;

    /// For if the piece has been loaded from disk yet, so we know 
    /// whether or not to attempt to spawn one
    bool m_loaded = false;

    // Read-Only Getter
    public bool Loaded { get { return m_loaded; } }

    /// <summary>
    /// The board is cached before load because building the save key needs it.
    /// </summary>
    void Awake() {
        m_puzzle_board = GetComponent<PuzzleBoard>();
        Main.on_before_save_event += on_before_save_listener;
        load();
    }

    /// <summary>
    /// Editor-only: a zero modifier is allowed, but negative values are flagged.
    /// </summary>
    [Conditional("UNITY_EDITOR")] 
    void validity_checks() {
        // Only warn on negative numbers, zero allowed for debug/cheats
        if (m_spawn_rate_modifier < 0) { UnityEngine.Debug.LogError(gameObject.name + ": m_spawn_rate_modifier is less than 0", this); }
    }

    public string build_spawn_counter_save_key() {
        return m_puzzle_board.build_save_key(SPAWN_COUNTER_SAVE_KEY_SUFFIX);
    }

    // Loads this piece save data from disk 
    public void load() {
        // Guarded so repeated calls do not overwrite in-memory progress with the saved value.
        if (m_loaded) return;

        m_spawn_counter = SaveSystemHelper.get_int(build_spawn_counter_save_key(), 0);
        m_loaded = true;
    }

    /// Saves this piece save data to disk 
    public void save() {
        // Skipping the save before load prevents the default 0 from overwriting the stored
        // counter.
        if (!m_loaded) return;

        SaveSystemHelper.set_int(build_spawn_counter_save_key(), m_spawn_counter);
    }

    /// Callback for when the game does a save
    void on_before_save_listener() {
        save();
    }

    /// Old spawn counters were global, causing some odd spawning behavior
    /// To account for v2.40 and higher builds rolled back to prior to introducing the new
    /// puzzle boards, we should allow people to preserve their progress with whatever set
    /// they were using.
    public void patch_legacy_spawn_counter() {
        // Copies the old global counter only if this board has no counter of its own, so existing
        // progress is never replaced.
        if (SaveSystemHelper.has_key("puzzle_spawn_counter") && !SaveSystemHelper.has_key(m_puzzle_board.build_save_key(SPAWN_COUNTER_SAVE_KEY_SUFFIX))) {
            m_spawn_counter = SaveSystemHelper.get_int("puzzle_spawn_counter", 0);
            SaveSystemHelper.set_int(m_puzzle_board.build_save_key(SPAWN_COUNTER_SAVE_KEY_SUFFIX), m_spawn_counter);
        }
    }

    /// Callback for when a board needs to try to spawn via the counter
    public bool increment_puzzle_counter() {
        // The counter does not advance while this board has a piece on the field.
        if (m_puzzle_board.ArePiecesOnField) {
            return false;
        }

        m_spawn_counter += 1;
        int num_collected = m_puzzle_board.NumPiecesCollected;
        // Threshold = collected*2 + modifier - bonus level, minimum 1. For example, 3 collected,
        // modifier 2, level 1 gives 7.
        int num_required_to_spawn_a_piece = (num_collected * 2) + m_spawn_rate_modifier - MonoBehaviourSingleton<BonusSystem>.Instance.PuzzleSpawnRateModifier.Level;
        if (num_required_to_spawn_a_piece < 1) {
            num_required_to_spawn_a_piece = 1;
        }
        // The comparison is strictly greater, so a threshold of 7 needs an 8th increment. The
        // counter then resets to 0.
        if (m_spawn_counter > num_required_to_spawn_a_piece) {
            m_spawn_counter = 0;
            return true;
        }

        return false;
    }

    public ItemCollectable try_to_spawn_item_via_counter() {
        // Checked before incrementing, so locked or complete boards never advance the counter.
        if (m_puzzle_board.IsLocked || m_puzzle_board.IsComplete) {
            return null;
        }

        if (!increment_puzzle_counter()) {
            return null;
        }

        // Only on _before_ the spawn, decide whether or not its the crowd puzzle or regular puzzle
        return m_puzzle_board.try_to_get_item(false);
    }
}
