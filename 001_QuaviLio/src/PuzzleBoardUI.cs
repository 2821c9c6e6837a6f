/*
 * Runs a puzzle board dialog. On enable it looks up its board by name, writes the board's name and
 * reward amounts into the shared named-value registry, and caches per-piece data in parallel
 * arrays indexed by piece. Click callbacks registered in Awake read those arrays to choose and
 * fill piece or sub-board dialog prefabs. A static listener, attached by init, records the board
 * whose piece was last collected, and on_enable uses it to arm a one-shot impulse spawn dialog
 * that popup completion, the close button or the hardware back button opens. reset runs on both
 * enable and disable; it disconnects cached named values and clears per-board state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PuzzleBoardUI : MonoBehaviour,
ICallbackRegistry,
IDialogCallbacks
{
	// PUBLIC EVENTS

	public static event Action<bool>	on_puzzle_board_showing_event;
	public static event Action<bool>	on_puzzle_board_hiding_event;

	// PROPERTIES

	public string BoardName
	{ get { return m_board_name; } }

	// PUBLIC METHODS

	// populate the static stuff
	public static void init()
	{
		StopwatchHelper.Start(string.Empty);

		// The listener is static and only stores the board id, so it keeps recording collections
		// while no board dialog is enabled; the stored id waits until an on_enable for that board
		// uses it.
		PuzzleManager.on_puzzle_piece_collected_event += puzzle_piece_collected_listener;

		StopwatchHelper.Stop(string.Empty);
	}
	
	private static void puzzle_piece_collected_listener(string board_id, string piece_id, int num_collected, bool is_ride_piece, string metrics_id)
	{
		// The last collection wins: collecting on board A and then on board B leaves B, so only
		// B's next on_enable can arm the impulse dialog.
		s_board_for_last_collected_prize = board_id;
	}

	// PRIVATE METHODS

	private void Awake()
	{
		// s_puzzle_board_showing is static, so each Awake replaces it with the registry entry
		// under the same key and resets it to false. on_enable sets it true only when
		// m_contains_puzzle_boards is false, and on_hiding sets it false.
		s_puzzle_board_showing = NamedValueRegistry.Root.set_bool("PuzzleBoardUI.IsShowing", false);

		// ICallbackRegistry.call routes these names, with an index and a GameObject, to the
		// listeners below.
		m_callbacks.register_callback("OnPieceClicked", puzzle_piece_clicked_listener);
		m_callbacks.register_callback("OnPuzzleClicked", sub_puzzle_clicked_listener);
		m_callbacks.register_callback("OnClosedClicked", close_clicked_listener);
	}

	/// <summary>
	/// Conditional on UNITY_EDITOR, so calls to this method and their argument evaluation are
	/// dropped from builds that don't define that symbol; each unassigned serialized reference is
	/// logged with this component as context.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (string.IsNullOrEmpty(m_board_name))
		{
			Debug.LogError(name + ": m_board_name is not hooked up.", this);
		}

		if (null == m_dialog_locked_puzzle_unlocked_by_dozer_dollars)
		{
			Debug.LogError(name + ": m_dialog_locked_puzzle_unlocked_by_dozer_dollars is not hooked up.", this);
		}

		if (null == m_dialog_locked_puzzle_unlocked_by_dozer_dollars_no_reward)
		{
			Debug.LogError(name + ": m_dialog_locked_puzzle_unlocked_by_dozer_dollars_no_reward is not hooked up.", this);
		}

		if (null == m_dialog_locked_puzzle_unlocked_by_completion)
		{
			Debug.LogError(name + ": m_dialog_locked_puzzle_unlocked_by_completion is not hooked up.", this);
		}

		if (null == m_dialog_unlocked_puzzle_spawn_with_dozer_dollars)
		{
			Debug.LogError(name + ": m_dialog_unlocked_puzzle_spawn_with_dozer_dollars is not hooked up.", this);
		}

		if (null == m_dialog_piece_collected)
		{
			Debug.LogError(name + ": m_dialog_piece_collected is not hooked up.", this);
		}

		if (null == m_dialog_piece_uncollected)
		{
			Debug.LogError(name + ": m_dialog_piece_uncollected is not hooked up.", this);
		}

		if (null == m_dialog_multi_piece_collected)
		{
			Debug.LogError(name + ": m_dialog_multi_piece_collected is not hooked up.", this);
		}

		if (null == m_dialog_multi_piece_uncollected)
		{
			Debug.LogError(name + ": m_dialog_multi_piece_uncollected is not hooked up.", this);
		}
	}

	/// <summary>
	/// index is the piece's position on the board and matches the arrays filled in on_enable.
	/// </summary>
	private void puzzle_piece_clicked_listener(int index, GameObject button)
	{
		// The arrays are null before the first on_enable and after reset, so a click in that
		// window does nothing.
		if (null == m_num_collected_pieces)
		{
			return;
		}

		if (!MathHelper.within(index, 0, m_num_collected_pieces.Length))
		{
			return;
		}

		GameObject	dialog		= null;
		string		details		= null;

		// let's check if we have locked pieces (default is 1, which is how pieces that can only be collected once will populate this value)
		if (m_max_collected_pieces[index] == 1)
		{
			// it's a simple message
			if (m_piece_is_collected[index])
			{
				// A piece with a maximum collect count of 1. For example, a board with
				// PercentComplete 40 gets its display name, " Puzzle is", a line break and then
				// "40% Complete!".
				details = m_board.DisplayName + " Puzzle is\n" + m_board.PercentComplete + "% Complete!";

				dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_prefab(m_dialog_piece_collected,
					new Dictionary<DialogParamType, object>
					{
						{ DialogParamType.DisplayObject,	m_piece_item_resource_ids[index] },
						{ DialogParamType.TextMain,			details },
					}
				);
			}
			else
			{
				details = "You must collect the\n" + m_piece_names[index] + " Prize";

				dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_prefab(m_dialog_piece_uncollected,
					new Dictionary<DialogParamType, object>
					{
						{ DialogParamType.DisplayObject,	m_piece_item_resource_ids[index] },
						{ DialogParamType.TextMain,			details },
					}
				);
			}
		}
		else
		{
			// A piece that can be collected more than once. The loop sums every RewardDozerDollar
			// on the piece at its current collected count. For example, two such components giving
			// 5 and 10 yield 15. The exact type comparison skips other reward types and also
			// subclasses of RewardDozerDollar.
			PuzzlePiece piece		= m_board.get_piece_by_index(index);
			int			reward		= 0;
			int			num_collected = piece.NumCollected;

			RewardBase[] rewards_ary = RewardBase.get_all_rewards(piece.gameObject);
			foreach (RewardBase reward_base in rewards_ary)
			{
				Type reward_type = reward_base.GetType();

				if (reward_type == typeof(RewardDozerDollar))
				{
					reward += reward_base.get_reward_amount(num_collected);
				}
			}

			// it's a multi dialog message
			if (m_piece_is_collected[index])
			{
				// Pluralises on the live count: 1 ends in "Piece!", while 0 or 3 end in "Pieces!".
				// The same count is written to the shared RidePieceNumCollected value, which
				// on_enable resets to 0.
				details = "You collected\n" + m_num_collected_pieces[index].get_value() + " " + m_piece_names[index] + "\nPiece" + (m_num_collected_pieces[index].get_value() == 1 ? string.Empty : "s") + "!";

				(NamedValueRegistry.Root.get_named_value("RidePieceNumCollected") as NamedValueInt).set_value(m_num_collected_pieces[index].get_value());

				dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_prefab(m_dialog_multi_piece_collected,
					new Dictionary<DialogParamType, object>
					{
						{ DialogParamType.DisplayObject,				m_piece_item_resource_ids[index] },
						{ DialogParamType.TextMain,						details },
						{ DialogParamType.PuzzlePieceNumCollected,		m_num_collected_pieces[index].get_value() },
						{ DialogParamType.PuzzlePieceMaxNumCollected,	m_max_collected_pieces[index] },
						{ DialogParamType.PieceCollectedIconTexture,	m_piece_collected_icon_texture[index] },
						{ DialogParamType.PieceUncollectedIconTexture,	m_piece_uncollected_icon_texture[index] },
						{ DialogParamType.DozerDollarReward,			reward }
					}
				);
			}
			else
			{
				details = "You must collect the\n" + m_piece_names[index] + " Piece\n" + "to get the reward.\n" + "This piece is very heavy!\n\n\n\n\n";

				dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_prefab(m_dialog_multi_piece_uncollected,
					new Dictionary<DialogParamType, object>
					{
						{ DialogParamType.DisplayObject,			m_piece_item_resource_ids[index] },
						{ DialogParamType.TextMain,					details },
						{ DialogParamType.DozerDollarReward,		reward }
					}
				);
			}
		}

		// The lambda captures the button's Animation, so that button animates whenever this dialog
		// raises on_hidden_event, after the dialog closes rather than while it opens.
		if (null != button && null != dialog)
		{
			Animation	animation		= button.GetComponent<Animation>();
			DialogBase	dialog_base		= dialog.GetComponent<DialogBase>();

			// if the animation components are found
			if (null != animation && null != dialog_base)
			{
				// listen for the base dialog closing and play the animation
				dialog_base.on_hidden_event += (DialogBase obj) =>
				{
					animation.Play();
				};
			}
		}
	}

	/// <summary>
	/// index selects an identifier from m_sub_board_identifiers, and an identifier with no board
	/// does nothing. A board with FeatureUnlockWithDozerDollars always gets one of the dozer-dollar
	/// dialogs and returns. Without that component, an unlocked board opens its own board UI
	/// resource, and a locked board falls through to the prerequisite check.
	/// </summary>
	private void sub_puzzle_clicked_listener(int index, GameObject button)
	{
		PuzzleBoard board = MonoBehaviourSingleton<PuzzleManager>.Instance.get_board(m_sub_board_identifiers[index]);
		if (null == board)
		{
			return;
		}

		FeatureUnlockWithDozerDollars feature_unlock_with_dozer_dollars = board.GetComponent<FeatureUnlockWithDozerDollars>();
		if (null == feature_unlock_with_dozer_dollars)
		{
			if (!board.IsLocked)
			{
				MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(board.PuzzleBoardUIResource, null);
				return;
			}
		}
		else
		{
			if (board.IsLocked)
			{
				// ShowLockedDialogRewardInfo only chooses between the two locked prefabs; both
				// receive the same parameters.
				if (board.ShowLockedDialogRewardInfo)
				{
					open_dozer_dollar_locked_board_dialog(
						board,
						feature_unlock_with_dozer_dollars,
						m_dialog_locked_puzzle_unlocked_by_dozer_dollars);
				}
				else
				{
					open_dozer_dollar_locked_board_dialog(
						board,
						feature_unlock_with_dozer_dollars,
						m_dialog_locked_puzzle_unlocked_by_dozer_dollars_no_reward);
				}
			}
			else
			{
				open_dozer_dollar_unlocked_board_dialog(
					board,
					feature_unlock_with_dozer_dollars,
					m_dialog_unlocked_puzzle_spawn_with_dozer_dollars);
			}

			return;
		}

		// A locked board whose prerequisite component is absent or already met reaches the end
		// without opening anything.
		FeaturePrerequisitePuzzleSolved prerequisite_puzzle_solved = board.GetComponent<FeaturePrerequisitePuzzleSolved>();
		if (null != prerequisite_puzzle_solved && !prerequisite_puzzle_solved.IsMet)
		{
			// Names both boards, so the text reads "The <locked board> Puzzle", then "is Locked
			// until the", then "<prerequisite board> Puzzle" and "is complete" on separate lines.
			string details = "The " + prerequisite_puzzle_solved.LockedPuzzleBoardName + " Puzzle\n" + "is Locked until the\n" + prerequisite_puzzle_solved.BoardFailingPrerequisiteName + " Puzzle\nis complete";

			MonoBehaviourSingleton<DialogManager>.Instance.open_from_prefab(m_dialog_locked_puzzle_unlocked_by_completion,
				new Dictionary<DialogParamType, object>
				{
					{ DialogParamType.TextMain, details },
				}
			);

			return;
		}	
	}

	/// <summary>
	/// The callback and cost are read from spawn_timer; a board without a PuzzleBoardSpawnTimer
	/// gives neither, so the dialog's pay button does nothing.
	/// </summary>
	public static void open_dozer_dollar_unlocked_board_dialog(PuzzleBoard board, FeatureUnlockWithDozerDollars feature_unlock_with_dozer_dollars, GameObject unlocked_dialog)
	{
		// Public and static, so it needs no PuzzleBoardUI instance; a null board or unlock
		// component opens nothing.
		if (null == board || null == feature_unlock_with_dozer_dollars)
		{
			return;
		}

		PuzzleBoardSpawnTimer spawn_timer = board.GetComponent<PuzzleBoardSpawnTimer>();
		Timer timer = null;
		Action<int> pay_callback = null;
		int dozer_dollar_cost = 0;

		if (null != spawn_timer)
		{
			timer = spawn_timer.SpawnTimer;
			pay_callback = spawn_timer.pay_to_override_spawn_timer;
			dozer_dollar_cost = spawn_timer.TimerOverrideDozerDollarCost;
		}

		// The spawnable state reaches the dialog twice: as a registry bool written before it
		// opens, and as PuzzleBoardCanSpawn encoded as 1f or 0f.
		NamedValueRegistry.Root.set_bool("HasPiecesToSpawn", board.HasPiecesToSpawn);

		MonoBehaviourSingleton<DialogManager>.Instance.open_from_prefab(unlocked_dialog,
			new Dictionary<DialogParamType, object>
			{
				{ DialogParamType.PieceSpawnedWithDozerDollarCallback,	pay_callback},
				{ DialogParamType.PuzzleBoardSpawnTimer,				timer},
				{ DialogParamType.PuzzleBoardPercentComplete,			board.PercentComplete},
				{ DialogParamType.PuzzleBoardUI,						board.PuzzleBoardUIResource},
				{ DialogParamType.PuzzleBoardCanSpawn,					(board.HasPiecesToSpawn ? 1f : 0f)},
				{ DialogParamType.GameIconTexture,						feature_unlock_with_dozer_dollars.GameIcon},
				{ DialogParamType.GameIconTextureRound,					feature_unlock_with_dozer_dollars.GameIconRound},
				{ DialogParamType.PuzzleBoardPayToUnlockHeaderText,		feature_unlock_with_dozer_dollars.IsLockedHeaderText},
				{ DialogParamType.PuzzleBoardIdentifier,				board.Identifier},
				{ DialogParamType.DozerDollarCost,						dozer_dollar_cost},
				{ DialogParamType.PuzzleBoardInternalAdType,			board.InternalAdType},
			}
		);
	}

	/// <summary>
	/// Rewards come from the board itself, read at amount index 0. When several RewardXP or
	/// RewardDozerDollar components exist, the last one iterated overwrites the earlier ones
	/// instead of being summed as in the piece click handler.
	/// </summary>
	public static void open_dozer_dollar_locked_board_dialog(PuzzleBoard board, FeatureUnlockWithDozerDollars feature_unlock_with_dozer_dollars, GameObject locked_dialog)
	{
		int xp = 0;
		int dozer_dollars = 0;

		RewardBase[] rewards_ary = RewardBase.get_all_rewards(board.gameObject);
		foreach (RewardBase reward_base in rewards_ary)
		{
			// check xp
			if (reward_base is RewardXP)
			{
				xp = reward_base.get_reward_amount(0);
			}
			else if (reward_base is RewardDozerDollar)
			{
				dozer_dollars = reward_base.get_reward_amount(0);
			}
		}

		MonoBehaviourSingleton<DialogManager>.Instance.open_from_prefab(locked_dialog,
				new Dictionary<DialogParamType, object>
				{
						{ DialogParamType.FeatureUnlockedWithDozerDollarCallback,	new Action(feature_unlock_with_dozer_dollars.unlock_feature)},
						{ DialogParamType.PuzzleBoardIdentifier,					board.Identifier},
						{ DialogParamType.DozerDollarCost,							feature_unlock_with_dozer_dollars.DozerDollarCost},
						{ DialogParamType.PuzzleBoardUnlockMessage,					feature_unlock_with_dozer_dollars.UnlockMessage },
						{ DialogParamType.PuzzleBoardPayToUnlockHeaderText,			feature_unlock_with_dozer_dollars.IsLockedHeaderText },
						{ DialogParamType.PuzzleBoardPayToUnlockMainText,			feature_unlock_with_dozer_dollars.IsLockedMainText },
						{ DialogParamType.PuzzleBoardUI,							board.PuzzleBoardUIResource},
						{ DialogParamType.GameIconTexture,							feature_unlock_with_dozer_dollars.GameIcon},
						{ DialogParamType.DozerDollarReward,						dozer_dollars},
						{ DialogParamType.XpReward,									xp},
						{ DialogParamType.PuzzleBoardInternalAdType,				board.InternalAdType},
				}
		);
	}

	/// <summary>
	/// Clears the pending flag and removes the back-button handler before opening. Whichever of
	/// popup completion, close click or back button comes first then opens the dialog once, and the
	/// others find the flag cleared or the handler gone. m_impulse_spawn_piece_index is at least 0
	/// whenever on_enable arms this path.
	/// </summary>
	private void open_puzzle_spawn_impulse_dialog()
	{
		m_should_show_prize_spawn_impulse_dialog = false;

		// ensure we don't call this again
		MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.on_hardware_back_button_up_event -= open_puzzle_spawn_impulse_dialog;

		MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_impulse_spawn_dialog_with_premium_currency_resource_id,
			new Dictionary<DialogParamType, object>
			{
				{ DialogParamType.DisplayObject,			m_piece_item_resource_ids[m_impulse_spawn_piece_index] },
				{ DialogParamType.PuzzleBoardIdentifier,	m_board.Identifier},
				{ DialogParamType.TextMain,					m_piece_names[m_impulse_spawn_piece_index] },
				{ DialogParamType.DozerDollarCost,			ABVariables.PREMIUM_CURRENCY_COST_IMPULSE_SAVE.Value },
			}
		);
	}

	/// <summary>
	/// Subscribed only between on_showing and on_hiding. It reacts to the piece-collected popup id
	/// only while the impulse dialog is still pending.
	/// </summary>
	private void popup_complete_listener(string popup_id)
	{
		if (popup_id == PUZZLE_PIECE_COLLECTED_POPUP && m_should_show_prize_spawn_impulse_dialog)
		{
			open_puzzle_spawn_impulse_dialog();
		}
	}

	private void close_clicked_listener(int index, GameObject button)
	{
		// this is a back button event from the Back Button on the Main Hub,
		// it happens before the dialog starts to transition closed
		if (m_should_show_prize_spawn_impulse_dialog)
		{	
			open_puzzle_spawn_impulse_dialog();
		}
		else
		{
			// When no impulse dialog is pending, the DialogBase found for this object is closed
			// through the global CloseDialog callback with index 0.
			DialogBase dialog = DialogBase.find_dialog_base(gameObject);

			if (dialog != null)
			{
				CallbackRegistry.call_any("CloseDialog", 0, dialog.gameObject, gameObject);
			}
		}
	}

	/// <summary>
	/// A one-frame deferred trigger: setting m_show_prize_spawn_impulse_dialog opens the impulse
	/// dialog on the next Update and clears the flag, so it fires once.
	/// </summary>
	private void Update()
	{
		if (m_show_prize_spawn_impulse_dialog)
		{
			m_show_prize_spawn_impulse_dialog = false;

			open_puzzle_spawn_impulse_dialog();
		}
	}

	/// <summary>
	/// Disconnects every cached named value before dropping the arrays; the null checks let it run
	/// on the first enable, when nothing is cached yet. Resetting the index to -1 lets on_enable
	/// pick the first spawnable piece again. Removing the back-button handler stops a pending
	/// impulse dialog from opening after disable.
	/// </summary>
	private void reset()
	{
		// remove events
		if (null != m_num_collected_pieces)
		{
			for (int i = 0; i < m_num_collected_pieces.Length; ++i)
			{
				m_num_collected_pieces[i].disconnect();
			}
		}

		if (null != m_puzzle_locked)
		{
			for (int i = 0; i < m_puzzle_locked.Length; ++i)
			{
				m_puzzle_locked[i].disconnect();
			}
		}
		
		if (null != m_piece_is_collected)
		{
			for (int i = 0; i < m_piece_is_collected.Length; ++i)
			{
				m_piece_is_collected[i].disconnect();
			}
		}

		m_board = null;

		m_max_collected_pieces = null;
		m_num_collected_pieces = null;
		m_piece_is_collected = null;

		m_piece_names = null;
		m_piece_item_resource_ids = null;
		m_piece_collected_icon_texture = null;
		m_piece_uncollected_icon_texture = null;
		m_impulse_spawn_piece_index = -1;

		m_should_show_prize_spawn_impulse_dialog = false;
		MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.on_hardware_back_button_up_event -= open_puzzle_spawn_impulse_dialog;

		MonoBehaviourSingleton<ResourceManager>.Instance.unload_unused_assets_next_frame();
	}

	/// <summary>
	/// reset must run first. It clears the previous board's arrays and sets
	/// m_impulse_spawn_piece_index to -1, and the piece loop below depends on that value.
	/// </summary>
	void IDialogCallbacks.on_enable()
	{
		reset();

		// m_board is used below without a null check, so m_board_name has to name a board that
		// PuzzleManager returns.
		m_board = MonoBehaviourSingleton<PuzzleManager>.Instance.get_board(m_board_name);

		if (!m_contains_puzzle_boards)
		{
			s_puzzle_board_showing.set_value(true);
		}

		int coins			= 0;
		int xp				= 0;
		int dozer_dollars	= 0;

		// Board rewards are read at amount index 0, and a later component of the same type
		// overwrites an earlier one. The totals are written under keys prefixed with the board
		// name; for example, a board named Board1 gets Board1.RewardCoins.
		RewardBase[] rewards_ary = RewardBase.get_all_rewards(m_board.gameObject);
		foreach (RewardBase reward_base in rewards_ary)
		{
			// check coins
			if (reward_base is RewardCoin)
			{
				coins = reward_base.get_reward_amount(0);
			}
			// check xp
			else if (reward_base is RewardXP)
			{
				xp = reward_base.get_reward_amount(0);
			}
			// check dozer dollars
			else if (reward_base is RewardDozerDollar)
			{
				dozer_dollars = reward_base.get_reward_amount(0);
			}
		}

		NamedValueRegistry.Root.set_string(m_board_name + ".BoardName",					m_board.DisplayName);

		NamedValueRegistry.Root.set_int(m_board_name + ".RewardCoins",					coins);
		NamedValueRegistry.Root.set_int(m_board_name + ".RewardDozerDollars",			dozer_dollars);
		NamedValueRegistry.Root.set_int(m_board_name + ".RewardXp",						xp);

		NamedValueRegistry.Root.set_int("RidePieceNumCollected",						0);

		NamedValueRegistry.Root.set_int(m_board_name + ".MasteryCount",					m_board.MasteryCount);

		// All per-piece arrays have length NumPieces and are indexed by piece index, which is the
		// index the click listener checks.
		m_max_collected_pieces			= new int[m_board.NumPieces];
		m_num_collected_pieces			= new NamedValueInt[m_board.NumPieces];
		m_piece_is_collected			= new NamedValueBool[m_board.NumPieces];
		m_piece_names					= new string[m_board.NumPieces];
		m_piece_item_resource_ids		= new ResourceID[m_board.NumPieces];
		m_piece_collected_icon_texture	= new Texture[m_board.NumPieces];
		m_piece_uncollected_icon_texture= new Texture[m_board.NumPieces];

		NamedValueRegistry.Root.set_bool("HasPiecesToSpawn",							m_board.HasPiecesToSpawn);

		for (int i = 0; i < m_board.NumPieces; ++i)
		{
			PuzzlePiece piece = m_board.get_piece_by_index(i);
			m_max_collected_pieces[i] = piece.NumCollectedMax;

			m_num_collected_pieces[i] = piece.NumCollectedValue;

			// Binds each piece to a per-board registry key, such as Board1.PieceIsCollected3 for i
			// = 3, and caches the value object that the piece then exposes.
			piece.set_is_collected_value(m_board_name + ".PieceIsCollected" + i);
			m_piece_is_collected[i] = piece.IsCollectedValue;

			m_piece_item_resource_ids[i] = piece.ResourceID;

			m_piece_collected_icon_texture[i] = piece.PieceCollectedIconTexture;
			m_piece_uncollected_icon_texture[i] = piece.PieceUncollectedIconTexture;

			// A missing prefab or ItemCollectable leaves the name null, and C# concatenation then
			// turns it into an empty string in the dialog texts.
			GameObject item_ = MonoBehaviourSingleton<ResourceManager>.Instance.load_prefab(piece.ResourceID);
			if (null != item_)
			{
				ItemCollectable item_collectable = item_.GetComponent<ItemCollectable>();
				if (null != item_collectable)
				{
					m_piece_names[i] = item_collectable.DisplayName;
				}
			}

			// keep track of the first one that has pieces to spawn, so we can use this impulse Save info
			if (m_impulse_spawn_piece_index < 0 && piece.HasPiecesToSpawn)
			{
				m_impulse_spawn_piece_index = i;
			}
		}

		// Cached only so reset can disconnect each board's lock value. The count comes from
		// CurrentNumBoards, not from m_sub_board_identifiers.
		int num_boards = MonoBehaviourSingleton<PuzzleManager>.Instance.CurrentNumBoards;
		if (num_boards > 0)
		{
			m_puzzle_locked = new NamedValueBool[num_boards];
			for (int i = 0; i < num_boards; ++i)
			{
				PuzzleBoard board = MonoBehaviourSingleton<PuzzleManager>.Instance.get_board_by_index(i);
				m_puzzle_locked[i] = board.IsLockedValue;
			}
		}

		// if this was just collected, and the impulse flow is valid to show
		if (ABVariables.IsImpulseSpawnEnabled &&
			m_board.IsImpulseSpawnEnabled &&
			s_board_for_last_collected_prize == m_board_name &&
			!m_board.IsComplete &&
			m_impulse_spawn_piece_index >= 0)
		{
			m_should_show_prize_spawn_impulse_dialog = true;

			// add event to close this dialog when back button pressed, this addresses the scenario on the Main Hub, where the back button
			// could be pressed on the Board Dialog before the impulse dialog has a chance to open
			MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.on_hardware_back_button_up_event += open_puzzle_spawn_impulse_dialog;

			// reset since we disabled
			s_board_for_last_collected_prize = null;
		}
	}

	/// <summary>
	/// The explicit ICallbackRegistry members forward to m_callbacks, so callbacks registered in
	/// Awake and those registered from outside share one registry.
	/// </summary>
	IEnumerable<string> ICallbackRegistry.get_callbacks()
	{
		return m_callbacks.get_callbacks();
	}

	void ICallbackRegistry.register_callback(string name, CallbackRegistryDelegate callback)
	{
		m_callbacks.register_callback(name, callback);
	}

	bool ICallbackRegistry.call(string name, int index, GameObject game_object)
	{
		return m_callbacks.call(name, index, game_object);
	}

	/// <summary>
	/// Disabling runs the same reset as enabling, so no named-value connections or back-button
	/// handler outlive the dialog.
	/// </summary>
	void IDialogCallbacks.on_disable()
	{
		reset();
	}

	/// <summary>
	/// Pairs with on_hiding: the popup listener is attached only while the dialog is showing.
	/// </summary>
	void IDialogCallbacks.on_showing()
	{
		PopupManager.on_popup_complete_event += popup_complete_listener;

		if (null != on_puzzle_board_showing_event)
		{
			on_puzzle_board_showing_event(m_contains_puzzle_boards);
		}
	}

	void IDialogCallbacks.on_hiding()
	{
		PopupManager.on_popup_complete_event -= popup_complete_listener;

		// Cleared on hiding whatever m_contains_puzzle_boards is, although only dialogs without
		// that flag set it true.
		s_puzzle_board_showing.set_value(false);

		if (null != on_puzzle_board_hiding_event)
		{
			on_puzzle_board_hiding_event(m_contains_puzzle_boards);
		}
	}

	/// <summary>
	/// The remaining IDialogCallbacks members are required by the interface and do nothing here.
	/// </summary>
	void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list)
	{
	}

	void IDialogCallbacks.on_create()
	{
	}

	void IDialogCallbacks.on_destroy()
	{
	}

	void IDialogCallbacks.on_shown()
	{
	}

	void IDialogCallbacks.on_covering()
	{
	}

	void IDialogCallbacks.on_covered()
	{
	}

	void IDialogCallbacks.on_uncovering()
	{
	}

	void IDialogCallbacks.on_uncovered()
	{
	}

	void IDialogCallbacks.on_hidden()
	{
	}

	// PRIVATE DATA

	private const string		PUZZLE_PIECE_COLLECTED_POPUP					= "PuzzlePieceCollected";

	/// <summary>
	/// Passed to PuzzleManager.get_board, used as the prefix for every board-specific registry key,
	/// and compared with the last collected board id.
	/// </summary>
	[SerializeField]
	protected	string			m_board_name;

	/// <summary>
	/// When true, on_enable leaves the global showing flag alone; the value is also passed to the
	/// showing and hiding events.
	/// </summary>
	[SerializeField]
	protected	bool			m_contains_puzzle_boards;

	[SerializeField]
	protected	GameObject		m_dialog_locked_puzzle_unlocked_by_dozer_dollars				= null;
	[SerializeField]
	protected	GameObject		m_dialog_locked_puzzle_unlocked_by_dozer_dollars_no_reward		= null;
	[SerializeField]
	protected	GameObject		m_dialog_locked_puzzle_unlocked_by_completion					= null;
	[SerializeField]
	protected	GameObject		m_dialog_unlocked_puzzle_spawn_with_dozer_dollars				= null;


	[SerializeField]
	protected	GameObject		m_dialog_piece_collected										= null;
	[SerializeField]
	protected	GameObject		m_dialog_piece_uncollected										= null;

	[SerializeField]
	protected	GameObject		m_dialog_multi_piece_collected									= null;
	[SerializeField]
	protected	GameObject		m_dialog_multi_piece_uncollected								= null;

	/// <summary>
	/// Indexed by the click index of sub_puzzle_clicked_listener.
	/// </summary>
	[SerializeField]
	protected	string[]		m_sub_board_identifiers											= null;

	[SerializeField]
	protected	ResourceID		m_impulse_spawn_dialog_with_premium_currency_resource_id		= null;

	private		CallbackRegistry m_callbacks = new CallbackRegistry();

	private static NamedValueBool	s_puzzle_board_showing;

	/// <summary>
	/// Pending impulse dialog, set by on_enable and cleared by opening the dialog or by reset.
	/// </summary>
	private		bool			m_should_show_prize_spawn_impulse_dialog						= false;
	private		bool			m_show_prize_spawn_impulse_dialog								= false;
	/// <summary>
	/// Static so a collection can be recorded while no board dialog is enabled; it is cleared once
	/// a matching on_enable arms the impulse dialog.
	/// </summary>
	private static string		s_board_for_last_collected_prize								= null;

	private		PuzzleBoard		m_board;

	// these are for mastery
	private		int[]			m_max_collected_pieces;
	/// <summary>
	/// Null between reset and on_enable; the click listener treats null as "arrays not ready".
	/// </summary>
	private		NamedValueInt[]	m_num_collected_pieces;
	private		string[]		m_piece_names;
	private		ResourceID[]	m_piece_item_resource_ids;
	private		Texture[]		m_piece_collected_icon_texture;
	private		Texture[]		m_piece_uncollected_icon_texture;

	// these are for sub-boards
	private		NamedValueBool[]m_puzzle_locked;

	// these are used by all
	private		int				m_impulse_spawn_piece_index										= -1;
	private		NamedValueBool[]m_piece_is_collected;
}
