using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

/// Holds a series of PuzzleBoards that spawn like a normal Puzzle Board.
///
/// The PuzzleBoardSpawnCounter can be added to any PuzzleBoard in this 
/// set, and the spawning will be done all in one counter tracker.
///
/// Bonus Puzzles (random spawns that can never be seen on the field), are
/// still tracked in here and will fill out the possible spawn lists
public class PuzzleBoardSet : MonoBehaviour {

    /// Friendly identifier that is used in save keys
    [SerializeField] private string m_identifier = string.Empty;

    /// List of puzzle boards that this puzzle board set owns
    [SerializeField] private List<PuzzleBoard> m_puzzle_boards;

    /// List of puzzle boards with bonus (non-seen) spawns that this set also uses
    [SerializeField] private List<PuzzleBoard> m_bonus_spawn_boards;

    /// Callback event for when the player's collection of pieces has completed their respective puzzle
    public event PuzzleBoard.OnPuzzleBoardCompletedDelegate on_puzzle_board_completed_event;

    /// Callback event for when a parent board spawns a puzzle piece
    public event Action<string, string, string> on_puzzle_piece_created_event;
    /// <summary>
    /// Raised when a board reports a piece spawned through its multi-piece path; forwarded
    /// unchanged, separately from the single-piece created event.
    /// </summary>
    public event Action<string, string, string> on_multi_puzzle_piece_created_event;

    /// Callback event for when an individual item is collected by the player
    public event PuzzleBoard.OnPuzzlePieceCollectedDelegate on_puzzle_piece_collected_event;

    /// Callback event for when a parent board gutters a puzzle piece
    public event Action<string, string, string> on_puzzle_piece_guttered_event;

    /// Callback event for discarding a puzzle piece that is already in a bridge complete state
    public event Action<string, string> on_puzzle_piece_discarded_event;

    /// Callback event for when the puzzle board set is fully loaded
    public event Action on_post_puzzle_board_set_load_event;

    /// Constants
    private const int MAXIMUM_PUZZLE_MASTERY = 3;
    /// <summary>
    /// Public so other systems can tag or look up this set by a fixed name rather than by the
    /// per-instance identifier.
    /// </summary>
    public const string SYSTEM_IDENTIFIER = "PuzzleBoardSet";
    public const string BOARD_SET_ORIGINAL = "RedBrick";

    /// <summary>
    /// Get the property for the unique identifier for this puzzle board set
    /// </summary>
    public string Identifier { get { return m_identifier; } }

    /// <summary>
    /// Get the property for the number of boards in this set
    /// </summary>
    public int NumBoards { get { return m_puzzle_boards.Count; } }

    /// <summary>
    /// Get the list of all the puzzle boards in this puzzle set
    /// </summary>
    public ReadOnlyCollection<PuzzleBoard> PuzzleBoards { get { return m_puzzle_boards.AsReadOnly(); } }

    /// <summary>
    /// Return the number of pieces collected from all the boards in this set
    /// </summary>
    public int NumPiecesCollected {
        // Sums every board, including ride puzzles and boards that do not affect machine
        // completion.
        get {
            int num_pieces = 0;
            foreach (PuzzleBoard board in m_puzzle_boards) {
                num_pieces += board.NumPiecesCollected;
            }
            return num_pieces;
        }
    }

    /// <summary>
    /// Return the number of pieces needed to completely fill this puzzle board set
    /// </summary>
    public int MaxNumPieces {
        // Total capacity across all boards, e.g. boards of 9, 12 and 16 pieces give 37.
        get {
            int max_pieces = 0;
            foreach (PuzzleBoard board in m_puzzle_boards) {
                max_pieces += board.MaxNumPieces;
            }
            return max_pieces;
        }
    }

    /// <summary>
    /// Return the number of boards that are complete for this board set
    /// </summary>
    public int NumBoardsCompleted {
        // Counts only boards that affect machine completion, so a complete ride puzzle board does
        // not raise this number.
        get {
            int num_boards = 0;
            foreach (PuzzleBoard board in m_puzzle_boards) {
            	if (!board.AffectsMachineCompletion) continue;

                if (board.IsComplete) {
                    ++num_boards;
                }
            }
            return num_boards;
        }
    }

    /// <summary>
    /// Return the number of boards that are complete for this board set including ride puzzles boards
    /// </summary>
    public int NumBoardsCompletedIncludingRidePuzzles {
        // Same count without the machine-completion filter; differs from NumBoardsCompleted only
        // when such boards exist.
        get {
            int num_boards = 0;
            foreach (PuzzleBoard board in m_puzzle_boards) {
                if (board.IsComplete) {
                    ++num_boards;
                }
            }
            return num_boards;
        }
    }

    /// <summary>
    /// Get the property for whether or not any boards in this set have pieces on field
    /// </summary>
    public bool ArePiecesOnField {
        get {
            foreach (PuzzleBoard board in m_puzzle_boards) {
                if (board.ArePiecesOnField) {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Get the property if any board in this puzzle board set has a piece to spawn
    /// </summary>
    public bool HasPiecesToSpawn {
        // Locked boards are ignored, so a locked board still holding unspawned pieces does not
        // make this true.
        get {
            foreach (PuzzleBoard board in m_puzzle_boards) {
                if (!board.IsLocked && board.HasPiecesToSpawn) {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Get the property if all puzzle boards in this puzzle board set are completed
    /// </summary>
    public bool IsMasteryCompleted {
        // Ride puzzles are skipped; every other board must reach mastery 3. With no non-ride
        // boards this returns true.
        get {
            foreach (PuzzleBoard board in m_puzzle_boards) {
                if (board.IsRidePuzzle) {
                    continue;
                }
                
                if (board.MasteryCount < MAXIMUM_PUZZLE_MASTERY) {
                    return false;
                }
            }
            
            return true;
        }
    }

    /// <summary>
    /// Inits this puzzle set runtime data and its boards based off its prefab data
    /// </summary>
    public void init() {
        // Boards must be initialized and subscribed before load raises events that this set
        // forwards.
        init_puzzle_boards();
    }

    /// <summary>
    /// Put all pieces back into the collection bin and reset the completion status.
    /// </summary>
    public void reset_collection() {
        // Boards already at maximum mastery keep their collection; only boards below 3 are reset.
        foreach (PuzzleBoard board in m_puzzle_boards) {
            if (board.MasteryCount < MAXIMUM_PUZZLE_MASTERY) {
                board.reset_collection();
            }
        }
    }

    /// <summary>
    /// Verify property states are valid
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    void validity_checks() {
        // Only logs in the editor. The duplicate identifier check matters because get_board
        // returns just the first match.
        if (NumBoards < 1) { UnityEngine.Debug.LogError("m_puzzle_boards is empty!", this); }
        for (int i = 0; i < NumBoards; ++i) { if (m_puzzle_boards[i] == null) { UnityEngine.Debug.LogError("m_puzzle_boards[" + i + "] puzzle is null", this); } }
        for (int i = 0; i < NumBoards; ++i) { for (int j = (i + 1); j < NumBoards; ++j) { if (m_puzzle_boards[i].Identifier == m_puzzle_boards[j].Identifier) { UnityEngine.Debug.LogError("m_puzzle_boards[" + i + "] ---> " + m_puzzle_boards[i].name + " ID is duplicated with " + m_puzzle_boards[j].name, this); } } }

        if (m_bonus_spawn_boards.Count < 1) { UnityEngine.Debug.LogError("m_bonus_spawn_boards is empty!", this); }
        for (int i = 0; i < m_bonus_spawn_boards.Count; ++i) { if (m_bonus_spawn_boards[i] == null) { UnityEngine.Debug.LogError("m_bonus_spawn_boards[" + i + "] puzzle is null", this); } }
    }

    /// <summary>
    /// Initializes all the puzzle boards in this puzzle set on awake
    /// </summary>
    void init_puzzle_boards() {
        // Subscriptions are added on each call, so calling init twice makes every forwarded event
        // fire twice.
        foreach (PuzzleBoard board in m_puzzle_boards) {
            board.init();

            // Subscribe to board events
            board.on_puzzle_board_completed_event += on_board_completed_listener;
            board.on_puzzle_piece_created_event += on_puzzle_piece_created_listener;
            board.on_puzzle_piece_collected_event += on_puzzle_piece_collected_listener;
            board.on_puzzle_piece_guttered_event += on_puzzle_piece_guttered_listener;
            board.on_puzzle_piece_discarded_event += on_puzzle_piece_discarded_listener;
            board.on_multi_puzzle_piece_created_event += on_multi_puzzle_piece_spawned_listener;
        }
    }

    /// <summary>
    /// Loads all the puzzle boards in this puzzle set
    /// </summary>
    public void load() {
        // Boards load first so the patch below can see their completion and lock state.
        foreach (PuzzleBoard board in m_puzzle_boards) {
            board.load();
        }
        patch_save_data_after_load();

        // Listeners run only after the legacy patch, so they see the patched counters.
        if (on_post_puzzle_board_set_load_event != null) {
            on_post_puzzle_board_set_load_event();
        }
    }

    /// <summary>
    /// Unloads all the puzzle boards in this puzzle set
    /// </summary>
    public void unload() {
        foreach (PuzzleBoard board in m_puzzle_boards) {
            board.unload();
        }
    }

    /// <summary>
    /// Saves all the puzzle boards in this puzzle set
    /// </summary>
    public void save() {
        foreach (PuzzleBoard board in m_puzzle_boards) {
            board.save();
        }
    }

    /// <summary>
    /// Board set failsafes for a save from before per-board spawn counters. Walking the boards that
    /// have a spawn counter in order, it unlocks each whose feature prerequisites are met, until
    /// it gives the old global counter to the first unlocked, incomplete one without a spawn timer
    /// or reaches a board whose own counter is already saved.
    /// </summary>
    public void patch_save_data_after_load() {
        // At most one board receives the old global counter: the first eligible one in list order.
        PuzzleBoardSpawnCounter legacy_spawn_counter = null;

        // Boards without a spawn counter are skipped and do not stop the search.
        foreach (PuzzleBoard board in m_puzzle_boards) {
            PuzzleBoardSpawnCounter spawn_counter = board.GetComponent<PuzzleBoardSpawnCounter>();
            if (spawn_counter == null) continue;

            // If a spawn counter has already been saved in the set, this save is no longer
            // in the legacy state where bonus boards had memory for a spawn counter.
            if (SaveSystemHelper.has_key(spawn_counter.build_spawn_counter_save_key())) break;

            // Fix any feature locks that should have been unlocked
            FeaturePrerequisite.unlock_feature_if_all_prerequisites_met(board.gameObject);

            // Filter out any boards that should not legacy load
            // * Already Complete - /game_data/RedBrick/complete
            // * Locked - /game_data/RedBrick/is_locked_FeatureLock
            // * Bonus Board - /game_data/dying_tree/timer_time_counter
            if (board.IsComplete) continue;
            // Locked boards and boards with a spawn timer are skipped; the search continues with
            // later boards.
            if (board.IsLocked) continue;
            if (board.GetComponent<PuzzleBoardSpawnTimer>() != null) continue;

            // The first unlocked, incomplete board without a timer takes the legacy counter and
            // ends the search.
            legacy_spawn_counter = spawn_counter;
            break;
        }

        // Nothing is patched when no board qualifies or when a per-board counter key already
        // exists.
        if (legacy_spawn_counter != null) {
            legacy_spawn_counter.patch_legacy_spawn_counter();
        }
    }

    /// <summary>
    /// Returns a board given its identifier
    /// </summary>
    public PuzzleBoard get_board(string board_id) {
        // Returns null when no board matches; with duplicate identifiers the earlier board wins.
        PuzzleBoard puzzle_board = m_puzzle_boards.FirstOrDefault(x => (x.Identifier == board_id));
        return puzzle_board;
    }

    /// <summary>
    /// Returns a board given its index
    /// </summary>
    public PuzzleBoard get_board_by_index(int index) {
        // Out-of-range indexes return null instead of throwing.
        if (!m_puzzle_boards.is_index_valid(index)) {
            return null;
        }
        return m_puzzle_boards[index];
    }

    /// <summary>
    /// Return a puzzle piece not owned by the player to place on the field, searching each board
    /// in this set until a valid piece is found from an unlocked board.
    /// </summary>
    public ItemCollectable get_next_puzzle_item(bool display_only) {
        // Boards are tried in list order, so earlier boards take priority for the next field
        // piece.
        foreach (PuzzleBoard board in m_puzzle_boards) {
            ItemCollectable item = board.get_puzzle(display_only);
            if (item != null) return item;
        }
        
        return null;
    }

    /// <summary>
    /// Attempts to spawn an item via counter, iterating through the boards on this
    /// set to find one that is capable of the spawn.
    ///
    /// This only happens for boards that are not locked/complete, and only with
    /// boards that have a spawn counter - the first board with a counter causes
    /// the spawn to either be a miss or a possible hit (hence the "break")
    /// </summary>
    public ItemCollectable try_to_spawn_item_via_counter() {
        // Only the first unlocked, incomplete board that has a counter is advanced per call; later
        // boards are not tried on a miss.
        foreach (PuzzleBoard board in m_puzzle_boards) {
            if (board.IsLocked || board.IsComplete) continue;

            PuzzleBoardSpawnCounter spawn_counter = board.GetComponent<PuzzleBoardSpawnCounter>();
            if (spawn_counter == null) continue;

            ItemCollectable collectable = spawn_counter.try_to_spawn_item_via_counter();
            if (collectable != null) {
                return collectable;
            }
            
            // If we get here, the spawn failed, but it _would_ have passed otherwise for another puzzle board set :)
            break;
        }
        return null;
    }

    /// <summary>
    /// Try to spawn a piece from the pool of bonus puzzle pieces
    /// </summary>
    public ItemCollectable try_to_spawn_bonus_piece() {
        // Bonus boards are tried in list order; the first one that yields an item wins.
        foreach (PuzzleBoard board in m_bonus_spawn_boards) {
            ItemCollectable item = board.try_to_get_item(false);
            if (item == null) continue;

            return item;
        }

        return null;
    }

    /// <summary>
    /// Find the board this piece belongs to and collect it
    /// </summary>
    public bool collect_item(ItemCollectable item) {
        // Returns false for null, non-puzzle items, or pieces with no matching board (those pieces
        // are also destroyed).
        PuzzleBoard board = get_board_containing_item(item);
        if (board != null) {
            board.collect_item(item);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Find the board this piece belongs to and put it into gutter mode
    /// </summary>
    public bool gutter_item(ItemCollectable item) {
        PuzzleBoard board = get_board_containing_item(item);
        if (board != null) {
            board.gutter_item(item);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Find the board this piece belongs to and discard it
    /// </summary>
    public bool discard_item(ItemCollectable item) {
        PuzzleBoard board = get_board_containing_item(item);
        if (board != null) {
            board.discard_item(item);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Attempts to find and return the board that contains this item
    /// </summary>
    PuzzleBoard get_board_containing_item(ItemCollectable item) {
        if (item == null) {
            return null;
        }

        // Items from other systems are left alone and never destroyed here.
        if (item.SystemId != "Puzzle") {
            return null;
        }

        // The item's GroupId must equal a board Identifier in this set; bonus boards are not
        // searched.
        PuzzleBoard board = get_board(item.GroupId);
        if (board == null) {
            // Pieces without a matching board in this set are removed from the field
            Destroy(item.gameObject);
        }

        return board;
    }

    /// <summary>
    /// Returns the boolean value for if a bonus board contains the proper identifier
    /// </summary>
    public bool does_a_bonus_board_contain_id(string identifier) {
        // Uses exact, case-sensitive string comparison.
        foreach (PuzzleBoard board in m_bonus_spawn_boards) {
            if (identifier == board.Identifier) {
                return true;
            }
        }
        return false;
    }

    /// Callback for when a puzzle board is completed
    void on_board_completed_listener(string board_id, int reward_coins, int reward_xp, int reward_dozer_dollars, string metrics_id, int mastery_tier) {
        // Each forwarder drops the event silently when nothing is subscribed.
        if (on_puzzle_board_completed_event != null) {
            on_puzzle_board_completed_event(board_id, reward_coins, reward_xp, reward_dozer_dollars, metrics_id, mastery_tier);
        }
    }

    /// Callback for when a puzzle board spawns an item
    void on_puzzle_piece_created_listener(string board_id, string piece_id, string metrics_id) {
        if (on_puzzle_piece_created_event != null) {
            on_puzzle_piece_created_event(board_id, piece_id, metrics_id);
        }
    }

    void on_multi_puzzle_piece_spawned_listener(string board_id, string piece_id, string metrics_id) {
        if (on_multi_puzzle_piece_created_event != null) {
            on_multi_puzzle_piece_created_event(board_id, piece_id, metrics_id);
        }
    }

    /// Callback for when a puzzle board collects a player's piece
    void on_puzzle_piece_collected_listener(string board_id, string piece_id, int num_collected, bool is_ride_piece, string metrics_id) {
        if (on_puzzle_piece_collected_event != null) {
            on_puzzle_piece_collected_event(board_id, piece_id, num_collected, is_ride_piece, metrics_id);
        }
    }

    /// Callback for when a puzzle board gutters a player's piece
    void on_puzzle_piece_guttered_listener(string board_id, string piece_id, string metrics_id) {
        if (on_puzzle_piece_guttered_event != null) {
            on_puzzle_piece_guttered_event(board_id, piece_id, metrics_id);
        }
    }

    /// Callback for when a puzzle board discards a player's guttered piece
    void on_puzzle_piece_discarded_listener(string board_id, string piece_id) {
        if (on_puzzle_piece_discarded_event != null) {
            on_puzzle_piece_discarded_event(board_id, piece_id);
        }
    }


    /// <summary>
    /// Debug path that spawns from the bonus boards rather than the main boards.
    /// </summary>
    public ItemCollectable spawn_next_ride_puzzle_item_debug() {
        foreach (PuzzleBoard board in m_bonus_spawn_boards) {
            ItemCollectable item = board.spawn_random_puzzle_debug();
            if (item != null) return item;
        }

        return null;
    }
}
