/*
 * Writes a fixed set of default puzzle values through SaveSystemHelper. setup_puzzle_board_data
 * stores spawn counters and one requirement count per board piece. setup_puzzle_item_data stores
 * five starting pieces for board 1 with positions, angles and a total count. Each method only
 * writes keys and reads nothing back.
 */
using UnityEngine;

public static class LegacySaveData
{
    /// <summary>
    /// Board keys have the form "Puzzle_&lt;board&gt;_&lt;piece&gt;". Boards 0 and 6 list 3 and 2
    /// pieces needing 5 each, and boards 1 to 5 list pieces 0 to 9 needing 1 each.
    /// </summary>
    public static void setup_puzzle_board_data()
    {
        //Setup puzzle defaults.
        SaveSystemHelper.set_int("No_Puzzle_Requirements", 1);   //For the very first puzzle.

        //Puzzle spawning options.
        SaveSystemHelper.set_int("puzzle_spawn_counter", 2);
        SaveSystemHelper.set_int("Ride_Puzzle_spawn_counter", 3); //Options: 3+
        // A separate limit key of 20 is stored next to the counter of 3 written above.
        SaveSystemHelper.set_int("Ride_Puzzle_spawn_counter_limit", 20);

        // Both starting values are overwritten by every board block below before use.
        int board = 0;
        int requirements = 0;
        
        board = 0;
        requirements = 5;
        // Example: board 0 and piece 2 give the key "Puzzle_0_2" with the value 5.
        SaveSystemHelper.set_int("Puzzle_" + board + "_0", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_1", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_2", requirements);

        // board must be reassigned before each block because every key string is built from its
        // current value.
        board = 1;
        requirements = 1;
        SaveSystemHelper.set_int("Puzzle_" + board + "_0", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_1", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_2", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_3", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_4", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_5", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_6", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_7", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_8", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_9", requirements);

        board = 2;
        // Boards 1 to 5 repeat the same ten keys with only the board number changing, e.g.
        // "Puzzle_2_9" = 1.
        requirements = 1;
        SaveSystemHelper.set_int("Puzzle_" + board + "_0", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_1", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_2", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_3", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_4", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_5", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_6", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_7", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_8", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_9", requirements);

        board = 3;
        requirements = 1;
        SaveSystemHelper.set_int("Puzzle_" + board + "_0", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_1", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_2", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_3", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_4", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_5", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_6", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_7", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_8", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_9", requirements);

        board = 4;
        requirements = 1;
        SaveSystemHelper.set_int("Puzzle_" + board + "_0", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_1", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_2", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_3", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_4", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_5", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_6", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_7", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_8", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_9", requirements);

        board = 5;
        requirements = 1;
        SaveSystemHelper.set_int("Puzzle_" + board + "_0", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_1", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_2", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_3", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_4", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_5", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_6", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_7", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_8", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_9", requirements);

        // Board 6 ends the list with just pieces 0 and 1.
        board = 6;
        requirements = 5;
        SaveSystemHelper.set_int("Puzzle_" + board + "_0", requirements);
        SaveSystemHelper.set_int("Puzzle_" + board + "_1", requirements);
    }

    //Set the initial puzzle item data here.
	public static void setup_puzzle_item_data() 
	{
		// Each piece is written as eight keys under one prefix: board, piece number, three
		// position components and three angle components.
		string key = null;
		// All five pieces go to board 1 because board is never changed in this method.
		int board = 1;
		// count numbers the pieces and puzzle indexes the keys; both start at 0 but advance at
		// different points, post- and pre-increment.
		int count = 0;
		int puzzle = 0;

		// The first piece's prefix has no bracket index, unlike the ones that follow.
		key = "s_puzzle";
		SaveSystemHelper.set_int(key + "_board", board);
		// Post-increment numbers the pieces 0 to 4 in writing order.
		SaveSystemHelper.set_int(key + "_piece", count++);
		SaveSystemHelper.set_float(key + "_pos_x", -0.5799734f);
		// Every piece uses a y of 1.0 and zero angles; only x and z differ.
		SaveSystemHelper.set_float(key + "_pos_y", 1.0f);
		SaveSystemHelper.set_float(key + "_pos_z", -0.5538561f);
		SaveSystemHelper.set_float(key + "_angle_x", 0.0f);
		SaveSystemHelper.set_float(key + "_angle_y", 0.0f);
		SaveSystemHelper.set_float(key + "_angle_z", 0.0f);

        // Pre-increment makes the later prefixes "s_puzzle[1]" to "s_puzzle[4]".
        key = "s_puzzle[" + (++puzzle) + "]";
		SaveSystemHelper.set_int(key + "_board", board);
		SaveSystemHelper.set_int(key + "_piece", count++);
		SaveSystemHelper.set_float(key + "_pos_x", 0.05968738f);
		SaveSystemHelper.set_float(key + "_pos_y", 1.0f);
		SaveSystemHelper.set_float(key + "_pos_z", -1.201786f);
		SaveSystemHelper.set_float(key + "_angle_x", 0.0f);
		SaveSystemHelper.set_float(key + "_angle_y", 0.0f);
		SaveSystemHelper.set_float(key + "_angle_z", 0.0f);
		
        key = "s_puzzle[" + (++puzzle) + "]";
		SaveSystemHelper.set_int(key + "_board", board);
		SaveSystemHelper.set_int(key + "_piece", count++);
		SaveSystemHelper.set_float(key + "_pos_x", 0.6223463f);
		SaveSystemHelper.set_float(key + "_pos_y", 1.0f);
		SaveSystemHelper.set_float(key + "_pos_z", -0.6504974f);
		SaveSystemHelper.set_float(key + "_angle_x", 0.0f);
		SaveSystemHelper.set_float(key + "_angle_y", 0.0f);
		SaveSystemHelper.set_float(key + "_angle_z", 0.0f);
		
        key = "s_puzzle[" + (++puzzle) + "]";
		SaveSystemHelper.set_int(key + "_board", board);
		SaveSystemHelper.set_int(key + "_piece", count++);
		SaveSystemHelper.set_float(key + "_pos_x", -0.5752217f);
		SaveSystemHelper.set_float(key + "_pos_y", 1.0f);
		SaveSystemHelper.set_float(key + "_pos_z", -1.981982f);
		SaveSystemHelper.set_float(key + "_angle_x", 0.0f);
		SaveSystemHelper.set_float(key + "_angle_y", 0.0f);
		SaveSystemHelper.set_float(key + "_angle_z", 0.0f);
		
        key = "s_puzzle[" + (++puzzle) + "]";
		SaveSystemHelper.set_int(key + "_board", board);
		SaveSystemHelper.set_int(key + "_piece", count++);
		// This piece shares its x with the one at "s_puzzle[2]" and differs only in z.
		SaveSystemHelper.set_float(key + "_pos_x", 0.6223463f);
		SaveSystemHelper.set_float(key + "_pos_y", 1.0f);
		SaveSystemHelper.set_float(key + "_pos_z", -1.941414f);
		SaveSystemHelper.set_float(key + "_angle_x", 0.0f);
		SaveSystemHelper.set_float(key + "_angle_y", 0.0f);
		SaveSystemHelper.set_float(key + "_angle_z", 0.0f);
  
        // Pre-increment turns the last index 4 into the count 5, matching the five pieces written,
        // including the unindexed first one.
        SaveSystemHelper.set_int("puzzles_saved", ++puzzle);
	}
}
