/*
 * Decides whether the giant-coin toast may be shown by counting prizes, puzzles and coins on the
 * board. This class overrides only the check list and does not set duration, cooldown or priority
 * itself.
 */
using LitJson;
using System.Collections.Generic;

public class BonusTestGiantCoin : BonusTest
{
	// PUBLIC MEMBERS

	// PRIVATE MEMBERS

	// -------------------------------------------
	// INITIALIZATION
	// -------------------------------------------
	#region INITIALIZATION

	public override List<ShowConditionalInfo> generate_show_conditionals()
	{
		List<ShowConditionalInfo> ret_val = new List<ShowConditionalInfo>{
			new BonusTest.ShowConditionalInfo("Min Special Items on Field",
				"(num_prizes + num_puzzles + num_coins) > ABVariables.TOAST_GIANT_COIN_MIN_ITEMS.Value (\"Toast.GiantCoin.MinItems\")",
				() => {
					int num_prizes = ItemStorage.Instance.count_items("Prize", null, null);
					int num_puzzles = ItemStorage.Instance.count_items("Puzzle", null, null);
					int num_coins = ItemStorage.Instance.NumCoinsOnBoard;
					// The sum must be strictly greater than the minimum. With a minimum of 10, 4
					// prizes, 2 puzzles and 4 coins add up to 10 and block the toast; one more
					// item lets it through.
					return(num_prizes + num_puzzles + num_coins) <= ABVariables.TOAST_GIANT_COIN_MIN_ITEMS.Value ? false : default(bool?);
				}
			)
		};

		return ret_val;
	}
	#endregion INITIALIZATION
}
