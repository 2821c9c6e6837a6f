/*
 * Puzzle collectable; ItemStorage reads its ride-piece flag to set IsRidePieceOnBoard.
 */
using UnityEngine;

public class ItemTypePuzzle : ItemCollectable {
	[SerializeField] bool m_is_ride_piece = false;

	public bool IsRidePiece { get { return m_is_ride_piece; } }
}
