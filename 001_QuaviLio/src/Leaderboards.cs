using System.Collections.Generic;

/// <summary>
/// Main class for handling global score posting
/// Via the LeaderboardsManager and its LeaderboardsAdapters
/// </summary>
public class Leaderboards : MonoBehaviourSingleton<Leaderboards>
{
	/// <summary>
	/// The total prizes collected save key.
	/// </summary>
	private const string TOTAL_PRIZES_COLLECTED_SAVE_KEY = "Leaderboards::TotalPrizesCollected";

	/// <summary>
	/// The total puzzle pieces collected save key.
	/// </summary>
	private const string TOTAL_PUZZLE_PIECES_COLLECTED_SAVE_KEY = "Leaderboards::TotalPuzzlePiecesCollected";

	/// <summary>
	/// The leaderboard_total_prizes_and_puzzles value.
	/// </summary>
	public const string LEADERBOARD_TOTAL_PRIZES_AND_PUZZLE_PIECES = "total_prize_and_puzzles_collected";

	/// <summary>
	/// The default leaderboard values.
	/// </summary>
	private readonly Dictionary<string, int> LEADERBOARDS = new Dictionary<string, int>() { { LEADERBOARD_TOTAL_PRIZES_AND_PUZZLE_PIECES, 0 } };

	/// <summary>
	/// The leaderboard adapters.
	/// </summary>
	private readonly List<string> LEADERBOARD_ADAPTERS = new List<string>() { "GooglePlayGamesLeaderboardsAdapter" };

	/// <summary>
	/// Gets the total prizes collected.
	/// </summary>
	public int TotalPrizesCollected { get; private set; }

	/// <summary>
	/// Gets the total puzzle pieces collected.
	/// </summary>
	public int TotalPuzzlePiecesCollected { get; private set; }

	/// <summary>
	/// Initializes the score reporting and possible score values.
	/// </summary>
	public void initialize()
	{
		// Initialize the leaderboard manager first.
		LeaderboardsManager.initialize();

		// Load the saved data values.
		load_data();

		// Update leaderboard scores.
		LEADERBOARDS[LEADERBOARD_TOTAL_PRIZES_AND_PUZZLE_PIECES] = TotalPrizesCollected + TotalPuzzlePiecesCollected;

		// Submit any pending scores.
		LeaderboardsManager.post_score(LEADERBOARDS, LEADERBOARD_ADAPTERS);

		// Register for leaderboards tracking.
		CollectionsManager.on_prize_collected_event += on_prize_collected_listener;
		PuzzleManager.on_puzzle_piece_collected_event += on_puzzle_piece_collected_listener;

		// Do not register for this on Amazon or iOS as GameCircle does not require this metric to be tracked.
		if (!Platforms.IsiOS && !Platforms.IsAmazon)
		{
			GCGooglePlayGamesManager.on_login_complete_event += on_login_complete_listener;
		}
	}

	/// <summary>
	/// Saves the data.
	/// </summary>
	public void save_data()
	{
		SaveSystemHelper.set_int(TOTAL_PRIZES_COLLECTED_SAVE_KEY, TotalPrizesCollected);
		SaveSystemHelper.set_int(TOTAL_PUZZLE_PIECES_COLLECTED_SAVE_KEY, TotalPuzzlePiecesCollected);
	}

	/// <summary>
	/// Loads the data.
	/// </summary>
	private void load_data()
	{
		TotalPrizesCollected = SaveSystemHelper.get_int(TOTAL_PRIZES_COLLECTED_SAVE_KEY, 0);
		TotalPuzzlePiecesCollected = SaveSystemHelper.get_int(TOTAL_PUZZLE_PIECES_COLLECTED_SAVE_KEY, 0);
	}

	/// <summary>
	/// Used to submit any pending scores when Google login completes.
	/// </summary>
	private void on_login_complete_listener()
	{
		LeaderboardsManager.post_score(LEADERBOARDS, LEADERBOARD_ADAPTERS);
	}

	/// <summary>
	/// Updates the appropriate score.
	/// </summary>
	/// <param name="prize">Prize.</param>
	/// <param name="xp_earned">Xp earned.</param>
	/// <param name="rescued_from_gutter">If set to <c>true</c> rescued from gutter.</param>
	private void on_prize_collected_listener(ItemCollectable prize, int xp_earned, bool rescued_from_gutter)
	{
		// Every collection posts the combined total at once; the leaderboard entry is the sum of
		// prizes and puzzle pieces.
		TotalPrizesCollected++;
		LEADERBOARDS[LEADERBOARD_TOTAL_PRIZES_AND_PUZZLE_PIECES] = TotalPrizesCollected + TotalPuzzlePiecesCollected;
		LeaderboardsManager.post_score(LEADERBOARDS, LEADERBOARD_ADAPTERS);
	}

	/// <summary>
	/// Updates the appropriate score
	/// </summary>
	/// <param name="puzzle_board_id">Puzzle board identifier.</param>
	/// <param name="puzzle_piece_id">Puzzle piece identifier.</param>
	/// <param name="num_collected">Number collected.</param>
	/// <param name="is_ride_piece">If set to <c>true</c> is ride piece.</param>
	private void on_puzzle_piece_collected_listener(string puzzle_board_id, string puzzle_piece_id, int num_collected, bool is_ride_piece, string metric_id)
	{
		TotalPuzzlePiecesCollected++;
		LEADERBOARDS[LEADERBOARD_TOTAL_PRIZES_AND_PUZZLE_PIECES] = TotalPrizesCollected + TotalPuzzlePiecesCollected;
		LeaderboardsManager.post_score(LEADERBOARDS, LEADERBOARD_ADAPTERS);
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		MonoBehaviourSingleton<Leaderboards>.Instance = this;
	}
}
