/*
 * Gates the prize-box video toast on network access, a cached video, the cooldown, the toast video
 * placement and the number of prizes on the board. Awake loads timing from A/B variables, sets the
 * last-display marker and builds the checks. Each check returns false to veto and null to abstain.
 */
using LitJson;

public class BonusTestPrizeBoxVideo : BonusTest
{
	// PUBLIC MEMBERS

	// PRIVATE MEMBERS

	// -------------------------------------------
	// INITIALIZATION
	// -------------------------------------------
	#region INITIALIZATION

	protected override void Awake()
	{
		Duration = ABVariables.TOAST_PRIZE_BOX_VIDEO_DURATION.Value;
		DisplayCooldown = ABVariables.TOAST_PRIZE_BOX_VIDEO_DISPLAY_COOLDOWN.Value;
		Priority = ABVariables.TOAST_PRIZE_BOX_VIDEO_PRIORITY.Value;

		// Placed after the DisplayCooldown assignment because it reads that value; a cooldown of 5
		// gives -5.
		LastDisplayCountValue = -DisplayCooldown;

		m_show_conditionals = generate_show_conditionals();
	}

	public override System.Collections.Generic.List<ShowConditionalInfo> generate_show_conditionals()
	{
		// The entry labelled for minimum items actually compares the prize count with
		// TOAST_PRIZE_BOX_MAX_PRIZES using strict less-than, the same test as the plain prize-box
		// toast.
		System.Collections.Generic.List<ShowConditionalInfo> ret_val = new System.Collections.Generic.List<ShowConditionalInfo>{
			new BonusTest.ShowConditionalInfo("Has Internet", "NetworkStateManager.isConnected", () => { return NetworkStateManager.isConnected ? default(bool?) : false; }),
			new BonusTest.ShowConditionalInfo("Video Cached", "IncentiveManager.Instance.IsCachedVideoAvailable", () => { return IncentiveManager.Instance.IsCachedVideoAvailable ? default(bool?) : false; }),
			new BonusTest.ShowConditionalInfo("Cooldown Expired", "IsCooldownExpired", () => { return IsCooldownExpired ? default(bool?) : false; }),
			new BonusTest.ShowConditionalInfo("Toast Placement Available", "IncentivizedInfo.Instance.placement_available(IncentVideoPlacement.Toast)", () => { return IncentivizedInfo.Instance.placement_available(IncentVideoPlacement.Toast) ? default(bool?) : false; }),
			new BonusTest.ShowConditionalInfo("Min Items on Field", "ItemStorage.Instance.count_items(\"Prize\") < ABVariables.TOAST_PRIZE_BOX_MAX_PRIZES.Value (\"Toast.PrizeBox.MaxItems\")",
				() => { return ItemStorage.Instance.count_items("Prize", null, null) < ABVariables.TOAST_PRIZE_BOX_MAX_PRIZES.Value ? default(bool?) : false; }
			)
		};

		return ret_val;
	}
	#endregion INITIALIZATION
}
