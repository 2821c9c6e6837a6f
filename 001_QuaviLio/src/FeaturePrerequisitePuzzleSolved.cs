using System.Diagnostics;
using UnityEngine;

[RequireComponent(typeof(PuzzleBoard))]
public class FeaturePrerequisitePuzzleSolved : FeaturePrerequisite
{
	//-------------------------Serialized Attributes-------------------------
	[SerializeField] private PuzzleBoardSet m_puzzle_board_set = null;
	[SerializeField] private PuzzleBoard[] m_puzzle_boards; // The set of puzzle boards that must be complete in order for this board to be unlocked. It is assumed that these boards all belong to the same set.

	//-------------------------Fields-------------------------
	private PuzzleBoard m_locked_board; // This one's locked.
	private PuzzleBoard m_board_failing_prerequisite;   // Useful for debug.

	//----------------------------Public Interface----------------------------
	public override bool IsMet
	{
		get
		{
			determine_board_that_fails_prerequisite();
			// Met only when every listed board is complete.
			return (m_board_failing_prerequisite == null ? true : false);
		}
	}

	public string LockedPuzzleBoardName
	{
		get { return (m_locked_board != null ? m_locked_board.DisplayName : string.Empty); }
	}

	public string BoardFailingPrerequisiteName
	{
		get
		{
			determine_board_that_fails_prerequisite();
			return (m_board_failing_prerequisite != null ? m_board_failing_prerequisite.DisplayName : string.Empty);
		}
	}

	//----------------------------MonoBehaviour Implementation----------------------------
	private void Awake()
	{
		m_locked_board = GetComponent<PuzzleBoard>();
		// Listeners are attached only after the board set has loaded, so completion states are
		// known by then.
		m_puzzle_board_set.on_post_puzzle_board_set_load_event += on_post_puzzle_board_set_load_listener;
	}

	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_puzzle_board_set == null)
		{
			UnityEngine.Debug.LogError("m_puzzle_board_set is null!", this);
		}

		if (!Utility.validity_check_array(m_puzzle_boards))
		{
			UnityEngine.Debug.LogError("m_puzzle_boards is invalid.", this);
		}
	}

	//----------------------------Event Listeners----------------------------
	private void on_post_puzzle_board_set_load_listener()
	{
		init();
	}

	/// <summary>
	/// Boards that are already all complete get no listeners; otherwise every listed board reports
	/// its completion.
	/// </summary>
	protected override void init()
	{
		if (IsMet)     // All prerequisites have been met; nothing left to do.
		{
			return;
		}

		for (int i = 0; i < m_puzzle_boards.Length; ++i)
		{
			m_puzzle_boards[i].on_puzzle_board_completed_event += on_puzzle_board_completed_event_listener;
		}
	}

	//---------------------Helpers---------------------
	private void determine_board_that_fails_prerequisite()
	{
		for (int i = 0; i < m_puzzle_boards.Length; ++i)
		{
			// Boards are checked in array order, and the first incomplete one is recorded as the
			// failing board.
			if (!m_puzzle_boards[i].IsComplete) // Hit a rule that hasn't been met yet; the index of the current puzzle board in m_puzzle_boards is how many puzzle boards have been completed in sequence from the start.
			{
				m_board_failing_prerequisite = m_puzzle_boards[i];
				return;
			}
		}

		m_board_failing_prerequisite = null;
	}

	private void on_puzzle_board_completed_event_listener(string board_id, int reward_coins, int reward_xp, int reward_dozer_dollars, string metrics_id, int mastery_tier)
	{
		// Each completion asks every prerequisite on this object to re-check, not just this one.
		FeaturePrerequisite.unlock_feature_if_all_prerequisites_met(gameObject);
	}
}
