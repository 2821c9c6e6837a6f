/*
 * Holds a board number, a piece number, and heavy and ride flags.
 */
using UnityEngine;

public class PuzzleTrinket : MonoBehaviour
{

    public int m_board_id;
    public int m_puzzle_id;
    public bool m_is_heavy_piece;
    public bool m_is_ride_piece;
	
}
