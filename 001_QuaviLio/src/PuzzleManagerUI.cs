/*
 * Turns puzzle events into sounds, popups and screen changes. init hooks the listeners onto
 * PuzzleManager and Menus events. When a piece is collected, the listener asks Menus to open the
 * puzzle screen. If that starts a screen change, the listener stores the piece's scroll target and
 * its board, so load_new_screen_if_available can open the board dialog once the change is over.
 * That method runs from the after-screen-change listener and from PuzzleScrollPanelUI's per-frame
 * Update, and it clears the stored board so the dialog opens only once.
 */
using UnityEngine;
using System.Diagnostics;

public class PuzzleManagerUI : MonoBehaviourSingleton<PuzzleManagerUI>
{
    private const string PUZZLE_COMPLETE_POPUP = "PuzzleCompleted";
    private const string DOZER_DOLLARS_AWARD_POPUP = "DozerDollars";
    private const string PUZZLES_UNLOCKED_POPUP = "PuzzlesUnlocked";
    private const string HAS_OPENED_PUZZLE_SCREEN_SAVE_KEY = "PuzzleManagerUI.HasOpenedPuzzleScreen";

    /// <summary>
    /// Passed to the Dozer-dollar unlock dialog, which is opened before a stored board whose object
    /// has a FeatureUnlockWithDozerDollars component.
    /// </summary>
    [SerializeField] private GameObject m_dialog_unlocked_puzzle_spawn_with_dozer_dollars;

    /// <summary>
    /// Static, so it is shared by every instance; when true, collecting a piece plays its sound but
    /// opens no screen.
    /// </summary>
    public static bool IgnorePlayerRedirects { get; set; }
    /// <summary>
    /// Scroll marker name of the last piece collected during a screen change; PuzzleScrollPanelUI
    /// centers on it each time it is enabled.
    /// </summary>
    public string ScrollingPanelTarget { get; set; }

    public static bool HasEverOpenedPuzzleScreen { get { return s_has_ever_opened_puzzle_screen; } }

    /// <summary>
    /// Filled from the save in Awake, and set to true and saved the first time the puzzle screen is
    /// entered.
    /// </summary>
    static bool s_has_ever_opened_puzzle_screen = false;

    // The board we auto-opened when the player earned their first puzzle piece, and we were unable to display the
    // screen just then because they were in the middle of another screen change.
    PuzzleBoard m_board_to_open_after_screen_change;

    public event System.Action<PuzzlePiece> piece_collected_scrolling_event;

    void Awake()
    {
        Instance = this;

        s_has_ever_opened_puzzle_screen = SaveSystemHelper.load_bool(HAS_OPENED_PUZZLE_SCREEN_SAVE_KEY);
    }

    /// <summary>
    /// Calls to a Conditional method are removed outside editor builds, so these checks run only in
    /// the editor.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    void validity_checks()
    {
        if (m_dialog_unlocked_puzzle_spawn_with_dozer_dollars == null)
            UnityEngine.Debug.LogError(gameObject.name + ": m_dialog_unlocked_puzzle_spawn_with_dozer_dollars is not hooked up.", this);
    }

    /// <summary>
    /// Call once: each call adds the four listeners again, so a second call would make each event
    /// run them twice.
    /// </summary>
    public void init()
    {
        StopwatchHelper.Start("PuzzleManagerUI.init");

        PuzzleManager.on_puzzle_board_completed_event += puzzle_board_completed_listener;
        PuzzleManager.on_puzzle_piece_collected_event += puzzle_piece_collected_listener;
        PuzzleManager.on_puzzle_system_unlocked_event += on_puzzle_system_unlocked_listener;
        Menus.on_after_screen_change_event += on_after_screen_change_listener;
        StopwatchHelper.Stop("PuzzleManagerUI.init");
    }

    public void puzzle_piece_collected_listener(string board_id, string piece_id,
        int num_collected, bool is_ride_piece, string metrics_id)
    {
        Sound.Instance.play_sfx(Sound.SoundFX.PrizeReceived);

        // Skip all the opening stuff if we're dealing with a crafting event puzzle.
        if (IgnorePlayerRedirects || SeasonalContentManager.Instance.IsRewardMiniGameActive ||
            CraftingManager.Instance.CraftingScreenShowing || ScratchOffManager.IsGameShowing ||
            DialogWelcomeBack.IsDisplayed)
        {
            return;
        }

        Menus.Instance.try_to_open_puzzle_screen();

        // If the screen change caused by try_to_open_puzzle_screen occurred, 
        // we will try to open the puzzle board UI on the next update loop
        if (!Menus.IsScreenChanging)
        {
            return;
        }

        // Screen change pending, cache off the board UI that should eventually be opened for the player,
        // so that we can actually open it later.

        PuzzleBoard board = PuzzleManager.Instance.get_board(board_id);
        // A board or piece id that resolves to nothing leaves the scroll target and the stored
        // board unchanged.
        if (board != null)
        {
            PuzzlePiece puzzle_piece = board.get_piece(piece_id);
            if (puzzle_piece != null)
            {
                ScrollingPanelTarget = puzzle_piece.ScrollingPanelTarget;
                if (piece_collected_scrolling_event != null)
                    piece_collected_scrolling_event(puzzle_piece);
            }

            // Only a board with a valid UI resource is stored, because
            // load_new_screen_if_available opens the board by that resource id.
            if(board.PuzzleBoardUIResource.IsValid)
            {
                m_board_to_open_after_screen_change = board;
            }
        }
    }

    void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed)
    {
        // Checking the flag first means the save is written only on the first entry to the puzzle
        // screen.
        if (!s_has_ever_opened_puzzle_screen && new_screen == ScreenType.Puzzle)
        {
            s_has_ever_opened_puzzle_screen = true;
            SaveSystemHelper.save_bool(HAS_OPENED_PUZZLE_SCREEN_SAVE_KEY, true);
        }

        // Runs on every screen change, so a board stored during the change opens as soon as the
        // change finishes.
        load_new_screen_if_available();
    }

    public void load_new_screen_if_available()
    {
        if (m_board_to_open_after_screen_change != null)
        {
            ResourceID resourceID = m_board_to_open_after_screen_change.PuzzleBoardUIResource;
            // Try to append to the list of features that were unlocked with Dozer dollars
            FeatureUnlockWithDozerDollars feature = m_board_to_open_after_screen_change.GetComponent<FeatureUnlockWithDozerDollars>();
            if (feature != null)
            {
                PuzzleBoardUI.open_dozer_dollar_unlocked_board_dialog(
                    m_board_to_open_after_screen_change, feature, m_dialog_unlocked_puzzle_spawn_with_dozer_dollars);
            }

            DialogManager.Instance.open_from_id(resourceID);
            // Clearing the stored board makes later calls do nothing until another piece is
            // collected during a screen change.
            m_board_to_open_after_screen_change = null;
        }
    }

    void puzzle_board_completed_listener(
        string board_id,
        int coin_reward,
        int xp_reward,
        int dozer_dollar_reward,
        string metrics_id,
        int mastery_tier)
    {
        Sound.Instance.play_sfx(Sound.SoundFX.CollectionUnlocked);

        // The completion popup is requested for every completed board; the Dozer-dollar popup is
        // added only for a positive reward, so a reward of 0 shows just the first popup.
        PopupManager.Instance.request_popup(
            true,
            PopupManager.PopupLocations.Center,
            PUZZLE_COMPLETE_POPUP,
            "Generic");

        if (dozer_dollar_reward > 0)
        {
            PopupManager.Instance.request_popup(
                false,
                PopupManager.PopupLocations.Center,
                PremiumCurrencyUI.Instance.PopupName,
                PremiumCurrencyUI.Instance.PopupStyle);
        }

        if (IgnorePlayerRedirects)
            return;
    }

    void on_puzzle_system_unlocked_listener()
    {
        PopupManager.Instance.request_popup(
            false,
            PopupManager.PopupLocations.Center,
            PUZZLES_UNLOCKED_POPUP,
            "Generic");
    }
}
