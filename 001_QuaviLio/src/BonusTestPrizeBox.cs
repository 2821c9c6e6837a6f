/*
 * Allows the prize-box toast only while the board holds fewer prizes than the A/B maximum.
 */
using LitJson;

public class BonusTestPrizeBox : BonusTest
{
	// PUBLIC MEMBERS

	// PRIVATE MEMBERS

	// -------------------------------------------
	// INITIALIZATION
	// -------------------------------------------
	#region INITIALIZATION

	public override System.Collections.Generic.List<ShowConditionalInfo> generate_show_conditionals()
	{
		// Blocks the toast once the prize count reaches the maximum. With a maximum of 3, two
		// prizes pass and three block.
		System.Collections.Generic.List<ShowConditionalInfo> ret_val = new System.Collections.Generic.List<ShowConditionalInfo>{
			new BonusTest.ShowConditionalInfo("Max Prizes on Field", "ItemStorage.Instance.count_items(\"Prize\") < ABVariables.TOAST_PRIZE_BOX_MAX_PRIZES.Value (\"Toast.PrizeBox.MaxItems\")",
				() => { return ItemStorage.Instance.count_items("Prize", null, null) < ABVariables.TOAST_PRIZE_BOX_MAX_PRIZES.Value ? default(bool?) : false; }
			)
		};

		return ret_val;
	}
	#endregion INITIALIZATION
}
