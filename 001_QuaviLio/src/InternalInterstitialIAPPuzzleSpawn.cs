/*
 * Puzzle interstitial that offers the next puzzle piece, publishing its prefab and display name
 * before the shared show logic runs.
 */
using UnityEngine;

public class InternalInterstitialIAPPuzzleSpawn : InternalInterstitialIAP
{
	const string IDLE_IAP_INTERSTITIAL_IDENTIFIER = "PuzzleSpawn";
	
	NamedValueString m_current_pending_puzzle_piece_name;
	NamedValueObject m_current_pending_puzzle_piece;
	
	public override string Identifier
	{
		get { return IDLE_IAP_INTERSTITIAL_IDENTIFIER; }
	}
	
	public InternalInterstitialIAPPuzzleSpawn()
	{

	}
	
	public override void register_named_values()
	{	
		base.register_named_values();
		
		m_current_pending_puzzle_piece = NamedValueRegistry.Root.set_object("InternalInterstitialIAPPuzzleSpawn.PuzzlePiece", null);
		m_current_pending_puzzle_piece_name = NamedValueRegistry.Root.set_string("InternalInterstitialIAPPuzzleSpawn.PuzzlePieceName", string.Empty);
	}
	
	/// <summary>
	/// Also refuses while the puzzle system is locked or once every puzzle is completed.
	/// </summary>
	public override bool can_show()
	{
		var base_result = base.can_show();
		if(!base_result)
		{
			return base_result;
		}
		
		if(MonoBehaviourSingleton<PuzzleManager>.Instance.IsPuzzleSystemLocked)
		{
			return false;
		}
		
		if(MonoBehaviourSingleton<PuzzleManager>.Instance.AreAllPuzzlesCompleted)
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// The piece is published before base.show so the dialog it opens can read it; with no next
	/// piece the placement fails and no dialog opens.
	/// </summary>
	public override void show(string placement_alias, string placement_id)
	{
		var puzzle = MonoBehaviourSingleton<PuzzleManager>.Instance.get_next_puzzle_prefab();
		
		if(puzzle == null)
		{
			on_fail(placement_alias, placement_id);
			return;
		}
		
		m_current_pending_puzzle_piece.set_value(puzzle.gameObject);
        m_current_pending_puzzle_piece_name.set_value(puzzle.DisplayName);	

		base.show(placement_alias, placement_id);
	}
}
