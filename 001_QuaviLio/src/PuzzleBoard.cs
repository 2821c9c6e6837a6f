using System;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Holds a board's pieces and completion percent, and pays out rewards when the percent reaches
/// 100. init() must run before get_piece, load or any collection call, because it builds the
/// lookups and the percent value.
/// </summary>
public class PuzzleBoard : MonoBehaviour
{
	public delegate void OnPuzzleBoardCompletedDelegate(string puzzle_board_id, int reward_coins, int reward_xp, int reward_dozer_dollars, string metrics_id,int mastery_tier);
	public delegate void OnPuzzlePieceCollectedDelegate(string puzzle_board_id, string puzzle_piece_id, int num_collected, bool is_ride_piece, string metrics_id);

	public event OnPuzzleBoardCompletedDelegate on_puzzle_board_completed_event;
	public event Action<string/*puzzle_board_id*/, string/*puzzle_piece_id*/, string/*metrics_id*/> on_puzzle_piece_created_event;
	public event Action<string/*puzzle_board_id*/, string/*puzzle_piece_id*/, string/*metrics_id*/> on_multi_puzzle_piece_created_event;
	public event OnPuzzlePieceCollectedDelegate on_puzzle_piece_collected_event;
	public event Action<string/*puzzle_board_id*/, string/*puzzle_piece_id*/, string/*metrics_id*/> on_puzzle_piece_guttered_event;
	public event Action<string/*puzzle_board_id*/, string/*puzzle_piece_id*/> on_puzzle_piece_discarded_event;

	// Constants
	private const int DEFAULT_LEGACY_ID = -1;
	/// <summary>
	/// Filled in with the board Identifier, so two boards that share an Identifier also share a
	/// saved mastery count.
	/// </summary>
	private const string PUZZLE_BOARD_MASTERY_COUNT_SAVE_KEY = "PuzzleBoard.{0}.MasteryCount";
	
	// ================================ 
	// Serialized Fields
	// ================================ 
	[SerializeField][Tooltip("The unique string id of this puzzle board")] private int m_puzzle_board_id = DEFAULT_LEGACY_ID; //This is deprecated. m_identifier should be used instead.
	[SerializeField][Tooltip("Identifier used to reference this PuzzleBoard.")] private string m_identifier;
	[SerializeField][Tooltip("The debug name of this puzzle board for the store")] private string m_display_name;
	[SerializeField][Tooltip("The metrics identifier of this puzzle board")] private string m_metrics_id;
	[SerializeField][Tooltip("If set, this board will try to spawn the piece with the highest num_collected. Otherwise, it will start with the first piece in the list, and then move on to the second through to the last when the first is complete.")] private bool m_spawns_random_piece = false;

	// Callbacks if this board was once locked and has been unlocked
	[SerializeField][Tooltip("Unlock callbacks in priority order (value of 0 is to be done ASAP)")] public PuzzleUnlockCallback[] m_unlock_callbacks;
	[SerializeField][Tooltip("Determine if this PuzzleBoard affects the PuzzleBoardMachine's completion, and also if this PuzzleBoard should be shown on the store page of the machine")] private bool m_affects_machine_completion = true;

	// All puzzle pieces associated with this board
	[SerializeField] private PuzzlePiece[] m_puzzle_pieces;
	[SerializeField][Tooltip("The resource ID of the UI resource to use for this PuzzleBoard (PuzzleBoardUI).")] public ResourceID m_puzzle_board_ui_resource_id;
	[SerializeField][Tooltip("The ad to be show when reopening any puzzle board")] private AppType m_internal_ad_type;
	[SerializeField][Tooltip("If enabled, will spawn an impulse item immediately after collecting a puzzle or finishing the minigame. Requires the ImpulseSpawner component on this PuzzleBoard's GameObject, as well as the ImpulseSpawnPart component on this PuzzleBoardMachine's GameObject (ImpulseSpawnPartLocked is also acceptable)")] private bool m_is_impulse_spawn_enabled;
	[SerializeField] private bool m_show_locked_dialog_reward_info = false;
	[SerializeField] private bool m_has_legacy_ids = false; // ids below 10 are not unique so lookups for items need to use strings instead. This flag lets us differentiate those on chests (ids < 10 will be 1000, 1002, etc.)

	// Reverse lookup for fast index access by string
	private Dictionary<string, int> m_puzzle_piece_index_dictionary;
	// Reverse lookup from legacyId to identifier
	private Dictionary<int, string> m_legacy_id_piece_identifier_dictionary;

	// Reference to my FeatureLock component (or null if there isn't one)
	private FeatureLock m_feature_lock;

	// Completion value stored in the NamedValueRegistry
	private NamedValueInt m_percent_complete;

	// Mastery Tracking as well
	private int m_mastery_count = 0;

	// Have I gotten past my Awake function yet?
	private bool m_awake_has_run;
	
	// ================================ 
	// Properties
	// ================================ 
	public bool Loaded { get; set; } 
	public string Identifier { get { return m_identifier; } }
	public int LegacyId { get { return m_puzzle_board_id; } }
	public string DisplayName { get { return m_display_name; } }
	/// <summary>
	/// A board counts as a ride puzzle only when its first piece is a ride piece, and an empty
	/// board never does.
	/// </summary>
	public bool IsRidePuzzle { get { return m_puzzle_pieces.Length > 0 && m_puzzle_pieces[0].IsRidePiece; } }
	public bool IsComplete { get { return m_percent_complete.get_value() >= 100; } }
	public int PercentComplete { get { return m_percent_complete.get_value(); } }
	public bool IsLocked
	{
		get
		{
			if(m_feature_lock == null)
			{
				return false;
			}

			// If we're locked, but may have met our feature prerequisites...
			if(m_feature_lock.IsLocked)
			{
				// ...try to unlock the feature on this request.
				FeaturePrerequisite.unlock_feature_if_all_prerequisites_met(gameObject);
			}

			// We're still locked if our feature lock says we're still locked (this entire method was a prereq check)
			return m_feature_lock.IsLocked;
		}
	}
	/// <summary>
	/// Unlike IsLocked, this has no null check, so it needs a FeatureLock on the same GameObject.
	/// </summary>
	public NamedValueBool IsLockedValue
	{
		get
		{
			// If we're locked, but may have met our feature prerequisites...
			if(m_feature_lock.IsLocked)
			{
				// ...try to unlock the feature on this request.
				FeaturePrerequisite.unlock_feature_if_all_prerequisites_met(gameObject);
			}

			// We're still locked if our feature lock says we're still locked (this entire method was a prereq check)
			return m_feature_lock.IsLockedValue;
		}
	}
	public bool ShowLockedDialogRewardInfo { get { return m_show_locked_dialog_reward_info; } }
	// Returns the number of pieces in the board (not affected by difficulty)
	public int NumPieces { get { return m_puzzle_pieces.Length; } }
	// Returns the total number of pieces collected on the board
	public int NumPiecesCollected
	{
		get
		{
			int result = 0;
			foreach(PuzzlePiece piece in m_puzzle_pieces)
			{
				result += piece.NumCollected;
			}
			return result;
		}
	}
	// Returns the maximum number of pieces that can be collected on the board (not affected by difficulty)
	public int MaxNumPieces
	{
		get
		{
			int result = 0;
			foreach(PuzzlePiece piece in m_puzzle_pieces)
			{
				result += piece.NumCollectedMax;
			}
			return result;
		}
	}
	public AppType InternalAdType { get { return m_internal_ad_type; } }
	public ResourceID PuzzleBoardUIResource { get { return m_puzzle_board_ui_resource_id; } }
	public bool AffectsMachineCompletion { get { return m_affects_machine_completion; } }
	public bool ArePiecesOnField
	{
		get
		{
			PuzzlePiece[] puzzle_pieces = m_puzzle_pieces;

			foreach(PuzzlePiece piece in puzzle_pieces)
			{
				if(piece.IsOnField)
				{
					return true;
				}
			}

			return false;
		}
	}
	public bool HasPiecesToSpawn
	{
		get
		{
			PuzzlePiece[] puzzle_pieces = m_puzzle_pieces;

			foreach(PuzzlePiece piece in puzzle_pieces)
			{
				if(piece.HasPiecesToSpawn)
				{
					return true;
				}
			}

			return false;
		}
	}
	public bool IsImpulseSpawnEnabled { get { return m_is_impulse_spawn_enabled; } }
	public int MasteryCount { get { return m_mastery_count; } }

	/// <summary>
	/// Reset all pieces back to 0, as if they've never been collected.
	/// </summary>
	public void reset_collection()
	{
		foreach(PuzzlePiece piece in m_puzzle_pieces)
		{
			piece.reset_collection();
		}

		update_percent_complete();
	}

	/// <summary>
	/// Needs a FeatureLock on the same GameObject, because m_feature_lock is used without a null
	/// check.
	/// </summary>
	public void set_is_locked_value(string named_value)
	{
		m_feature_lock.set_is_locked_value(named_value);
	}

	/// <summary>
	/// Only the FeatureLock is looked up here. The piece lookups and the percent value wait until
	/// init().
	/// </summary>
	private void Awake()
	{
		m_feature_lock = GetComponent<FeatureLock>();
		m_awake_has_run = true;
	}

	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		// Runs only in editor builds. An unset legacy id stays at the -1 default.
		if(LegacyId == DEFAULT_LEGACY_ID)
		{
			Debug.LogError(name + ": LegacyId is invalid", this);
		}
		if(string.IsNullOrEmpty(DisplayName))
		{
			Debug.LogError(name + ": DisplayName is empty", this);
		}
		if(string.IsNullOrEmpty(Identifier))
		{
			Debug.LogError(name + ": Identifier is empty", this);
		}
		if(string.IsNullOrEmpty(m_metrics_id))
		{
			Debug.LogError(name + ": m_metrics_id is invalid", this);
		}
		if(m_puzzle_pieces.Length < 1)
		{
			Debug.LogError("Puzzle[" + Identifier + "] (" + name + ") ---> m_puzzle_pieces is empty", this);
		}
		for(int i = 0; i < m_puzzle_pieces.Length; ++i)
		{
			if(m_puzzle_pieces[i] == null)
			{
				Debug.LogError("Puzzle[" + Identifier + "][" + i + "] (" + name + ") ---> puzzle = null", this);
			}
		}
		// Duplicate piece Identifiers matter here because the index dictionary keeps only the
		// first one and quietly drops the rest.
		for(int i = 0; i < m_puzzle_pieces.Length - 1; ++i)
		{
			for(int j = i + 1; j < m_puzzle_pieces.Length; ++j)
			{
				if(m_puzzle_pieces[i].Identifier == m_puzzle_pieces[j].Identifier)
				{
					Debug.LogError("Puzzle[" + Identifier + "] (" + name + ") ---> " + m_puzzle_pieces[i].name + " ID is duplicated with " + m_puzzle_pieces[j].name, this);
				}
			}
		}
	}

	/// <summary>
	/// Sets the registry percent to 0. load() must come after this, because its
	/// update_percent_complete writes into this value.
	/// </summary>
	public virtual void init()
	{
		build_puzzle_piece_index_dictionary();
		build_legacy_id_piece_identifier_dictionary();

		m_percent_complete = NamedValueRegistry.Root.set_int(m_identifier + ".PercentComplete", 0);
	}

	public void load()
	{
		if(Loaded)
		{
			return;
		}

		for(int i = 0; i < m_puzzle_pieces.Length; ++i)
		{
			m_puzzle_pieces[i].load(LegacyId, Identifier);
		}

		// Load the mastery count from disk
		m_mastery_count = SaveSystemHelper.get_int(string.Format(PUZZLE_BOARD_MASTERY_COUNT_SAVE_KEY, Identifier), 0);

		// Update the percent complete so it doesn't save back as a 0% complete over the loaded data.
		update_percent_complete();

		// Total mastery count exists for the entire PuzzleBoardMachine, so if we've mastered this puzzle board since that never got incremented, increment this one by that amount
		if(m_mastery_count < MonoBehaviourSingleton<PuzzleManager>.Instance.TotalMasteryCount)
		{
			m_mastery_count = MonoBehaviourSingleton<PuzzleManager>.Instance.TotalMasteryCount;
		}
		// Otherwise, if we have no total mastery count, this is complete but mastery count was never incremented, do it here.
		else if(MonoBehaviourSingleton<PuzzleManager>.Instance.TotalMasteryCount == 0 && IsComplete && m_mastery_count == 0)
		{
			m_mastery_count = 1;
		}
		NamedValueRegistry.Root.set_int(m_identifier + ".MasteryCount", MasteryCount);

		Loaded = true;
	}

	/// <summary>
	/// Clears every subscriber, so listeners have to subscribe again after the next load(). Piece
	/// data and the mastery count stay in memory.
	/// </summary>
	public void unload()
	{
		on_puzzle_board_completed_event = null;
		on_puzzle_piece_created_event = null;
		on_multi_puzzle_piece_created_event = null;
		on_puzzle_piece_collected_event = null;
		on_puzzle_piece_guttered_event = null;
		on_puzzle_piece_discarded_event = null;

		Loaded = false;
	}

	/// <summary>
	/// Does nothing until load() has run, so default values never overwrite saved progress.
	/// </summary>
	public void save()
	{
		if(!Loaded)
		{
			return;
		}

		for(int i = 0; i < m_puzzle_pieces.Length; ++i)
		{
			m_puzzle_pieces[i].save(Identifier);
		}

		SaveSystemHelper.set_int(string.Format(PUZZLE_BOARD_MASTERY_COUNT_SAVE_KEY, Identifier), MasteryCount);
	}

	public ItemCollectable create_item(string item_id, bool display_only)
	{
		PuzzlePiece puzzle_piece = get_piece(item_id);
		if(puzzle_piece != null)
		{
			ItemCollectable result = puzzle_piece.create_item(Identifier, m_metrics_id, display_only);
			if(result != null && on_puzzle_piece_created_event != null)
			{
				on_puzzle_piece_created_event(Identifier, item_id, result.MetricsId);
			}
			return result;
		}
		return null;
	}

	/// <summary>
	/// Returns null when the board is locked, complete, or has nothing left to spawn. Reading
	/// IsLocked may also unlock the board.
	/// </summary>
	public ItemCollectable try_to_get_item(bool display_only)
	{
		// If we're locked or already complete, I'm not going to give out puzzles
		if(IsLocked || IsComplete)
		{
			return null;
		}

		ItemCollectable result = null;
		PuzzlePiece puzzle_piece = null;
		if(m_spawns_random_piece)
		{
			result = try_to_get_random_item(display_only);
		}
		else
		{
			for(int i=0; i < m_puzzle_pieces.Length; ++i)
			{
				puzzle_piece = m_puzzle_pieces[i];
				result = puzzle_piece.try_to_get_item(Identifier, m_metrics_id, display_only);
				if(result != null)
				{
					break;
				}
			}
		}

		// In random mode puzzle_piece is still null at this point, so it is found again through
		// the spawned item's ItemTypePuzzle.
		if(!display_only && result != null)
		{
			ItemTypePuzzle type = result.GetComponent<ItemTypePuzzle>();
			if(puzzle_piece == null)
			{
				puzzle_piece = get_piece(type.ItemId);
			}

			// A piece that can be collected only once raises the single-piece event, and any other
			// raises the multi-piece event.
			if(puzzle_piece.NumCollectedMax == 1)
			{
				if(on_puzzle_piece_created_event != null)
				{
					on_puzzle_piece_created_event(result.GroupId, result.ItemId, result.MetricsId);
				}
			}
			else
			{
				if(on_multi_puzzle_piece_created_event != null)
				{
					on_multi_puzzle_piece_created_event(result.GroupId, result.ItemId, result.MetricsId);
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Picks at random among the spawnable pieces that share the lowest NumCollected. For example,
	/// with counts 2, 0 and 0, only the two pieces at 0 can be chosen.
	/// </summary>
	private ItemCollectable try_to_get_random_item(bool display_only)
	{
		if(m_puzzle_pieces.Length <= 0)
		{
			return null;
		}

		List<PuzzlePiece> pieces_to_choose_from = new List<PuzzlePiece>(m_puzzle_pieces.Length);

		for(int i = 0; i < m_puzzle_pieces.Length; i++)
		{
			PuzzlePiece piece = m_puzzle_pieces[i];

			if(piece.HasPiecesToSpawn)
			{
				if(pieces_to_choose_from.Count == 0)
				{
					pieces_to_choose_from.Add(piece);
				}
				else
				{
					if(pieces_to_choose_from[0].NumCollected == piece.NumCollected)
					{
						pieces_to_choose_from.Add(piece);
					}
					else if(pieces_to_choose_from[0].NumCollected > piece.NumCollected)
					{
						pieces_to_choose_from.Clear();
						pieces_to_choose_from.Add(piece);
					}
				}
			}
		}

		if(pieces_to_choose_from.Count > 0)
		{
			// With an int range the upper bound is exclusive, so the index stays within Count.
			int random_number = UnityEngine.Random.Range(0, pieces_to_choose_from.Count);
			return pieces_to_choose_from[random_number].try_to_get_item(Identifier, m_metrics_id, display_only);
		}

		return null;
	}

	private void update_percent_complete()
	{
		// Returning early avoids a division by zero when the board has no pieces.
		if(m_puzzle_pieces.Length == 0)
		{
			return;
		}

		int num_pieces_collected = NumPiecesCollected;
		int max_pieces = MaxNumPieces;

		// We're accounting for obelisk puzzle pieces, so we can potentially have reached past 100% completion - hide this from save, and then from the puzzle machine percentage
		if(num_pieces_collected > max_pieces)
		{
			return;
		}
		// Integer division rounds down. For example, 7 of 9 pieces gives 700 / 9 = 77, so only a
		// full set reaches 100.
		int percentage_complete = (num_pieces_collected * 100) / max_pieces;
		if (percentage_complete > 100) percentage_complete = 100;
		m_percent_complete.set_value(percentage_complete);
	}

	/// <summary>
	/// Ignores null items and items from other boards. An item with an unknown piece id is
	/// destroyed without being counted.
	/// </summary>
	public void collect_item(ItemCollectable item)
	{
		if(item == null)
		{
			return;
		}

		if(item.GroupId != Identifier)
		{
			return;
		}

		PuzzlePiece puzzle_piece = get_piece(item.ItemId);
		if(puzzle_piece == null)
		{
			item.prepare_for_deletion();
			GameObject.Destroy(item.gameObject);
			return;
		}

		bool is_ride_piece = false;
		ItemTypePuzzle puzzleItemType = item.GetComponent<ItemTypePuzzle>();
		if(puzzleItemType != null && puzzleItemType.IsRidePiece)
		{
			is_ride_piece = true;
		}

		puzzle_piece.collect_item(item);

		update_percent_complete();

		if(on_puzzle_piece_collected_event != null)
		{
			on_puzzle_piece_collected_event(Identifier, puzzle_piece.Identifier, puzzle_piece.NumCollected, is_ride_piece, item.MetricsId);
		}

		// This runs on every collection that leaves the board at 100 percent, and each run pays
		// the rewards and adds one to the mastery count.
		if(IsComplete)
		{
			board_has_been_completed();
		}
	}

	private void board_has_been_completed()
	{
		int total_coins = 0;
		int total_xp = 0;
		int total_dozer_dollars = 0;

		RewardBase[] rewards = RewardBase.get_all_rewards(gameObject);
		foreach (RewardBase reward in rewards)
		{
			// Every reward is paid out, but only coin, XP and dozer-dollar rewards are added to
			// the event totals. The match is on the exact type, so subclasses are not counted.
			reward.give_reward(0);
			
			Type reward_type = reward.GetType();
			if (reward_type == typeof(RewardCoin))
			{
				total_coins += reward.get_reward_amount(0);
			}
			else if (reward_type == typeof(RewardXP))
			{
				total_xp += reward.get_reward_amount(0);
			}
			else if (reward_type == typeof(RewardDozerDollar))
			{
				total_dozer_dollars += reward.get_reward_amount(0);
			}
		}

		// Increment the mastery count and save it off
		m_mastery_count++;
		NamedValueRegistry.Root.set_int(m_identifier + ".MasteryCount", MasteryCount);

		if(on_puzzle_board_completed_event != null)
		{
			// Use the Identifier as a unique puzzle_board_id for metrics
			on_puzzle_board_completed_event(Identifier, total_coins, total_xp, total_dozer_dollars, m_metrics_id, MasteryCount);
		}
	}

	public void gutter_item(ItemCollectable item)
	{
		if(item == null)
		{
			return;
		}

		if(item.GroupId != Identifier)
		{
			return;
		}

		PuzzlePiece puzzle_piece = get_piece(item.ItemId);
		if(puzzle_piece != null)
		{
			puzzle_piece.gutter_item(item);

			if(on_puzzle_piece_guttered_event != null)
			{
				on_puzzle_piece_guttered_event(item.GroupId, item.ItemId, item.MetricsId);
			}
		}
		else
		{
			item.prepare_for_deletion();
			GameObject.Destroy(item.gameObject);
		}
	}

	public void discard_item(ItemCollectable item)
	{
		if(item == null)
		{
			return;
		}

		if(item.GroupId != Identifier)
		{
			return;
		}

		PuzzlePiece puzzle_piece = get_piece(item.ItemId);
		if(puzzle_piece == null)
		{
			item.prepare_for_deletion();
			GameObject.Destroy(item.gameObject);
			return;
		}

		puzzle_piece.discard_item(item);

		if(on_puzzle_piece_discarded_event != null)
		{
			on_puzzle_piece_discarded_event(item.GroupId, item.ItemId);
		}
	}

	public string build_save_key(string key_suffix)
	{
		return "Puzzle." + Identifier + key_suffix;
	}

	private void build_puzzle_piece_index_dictionary()
	{
		if(m_puzzle_piece_index_dictionary == null)
		{
			m_puzzle_piece_index_dictionary = new Dictionary<string, int>(m_puzzle_pieces.Length);
		}
		else
		{
			m_puzzle_piece_index_dictionary.Clear();
		}

		// Adding a duplicate id throws, and the catch stops the loop there, so every piece after
		// the duplicate is missing from the lookup.
		try
		{
			for(int i = 0; i < m_puzzle_pieces.Length; ++i)
			{
				m_puzzle_piece_index_dictionary.Add(m_puzzle_pieces[i].Identifier, i);
			}
		}
		catch(Exception) {}
	}

	public PuzzlePiece get_piece(string piece_id)
	{
		int idx = 0;
		// Needs init() to have run first, because the dictionary is null before that.
		if(!m_puzzle_piece_index_dictionary.TryGetValue(piece_id, out idx))
		{
			return null;
		}

		return m_puzzle_pieces[idx];
	}

	 private void build_legacy_id_piece_identifier_dictionary()
	 {
		 // When the board has no legacy ids, the dictionary is never created, and
		 // get_piece_identifier_from_legacy_id then fails with an exception.
		 if(!m_has_legacy_ids)
		 {
			 return;
		 }

		if(m_legacy_id_piece_identifier_dictionary == null)
		{
			 m_legacy_id_piece_identifier_dictionary = new Dictionary<int, string>(m_puzzle_pieces.Length);
		 }
		 else
		 {
			 m_legacy_id_piece_identifier_dictionary.Clear();
		 }

		 try
		 {
			 for(int i = 0; i < m_puzzle_pieces.Length; ++i)
			 {
				 m_legacy_id_piece_identifier_dictionary.Add(m_puzzle_pieces[i].LegacyId, m_puzzle_pieces[i].Identifier);
			 }
		 }
		 catch(Exception) {}
	 }

	public string get_piece_identifier_from_legacy_id(int legacy_id)
	{
			string identifier = null;
			if(!m_legacy_id_piece_identifier_dictionary.TryGetValue(legacy_id, out identifier))
			{
				return null;
			}

			return identifier;
	}
	/// <summary>
	/// No bounds check, so an index outside 0 to NumPieces - 1 throws.
	/// </summary>
	public PuzzlePiece get_piece_by_index(int piece_index)
	{
		return m_puzzle_pieces[piece_index];
	}

	// for LevelBuilder compatibility (legacy Machine code calls this)
	public ItemCollectable get_puzzle(bool display_only)
	{
		return try_to_get_item(display_only);
	}
	//For debug purposes
	public ItemCollectable spawn_random_puzzle_debug()
	{
		// In a release build this always returns null.
		if(!Debug.isDebugBuild)
		{
			return null;
		}
		return try_to_get_item(false);
	}

	public ResourceID get_piece_resource_id(string item_id)
	{
		foreach(PuzzlePiece piece in m_puzzle_pieces)
		{
			if(piece.Identifier == item_id)
			{
				return piece.ResourceID;
			}
		}
		return null;
	}
}
