/*
 * Prompts the player to claim sweepstakes prizes when the cooldown has run out and there are
 * unclaimed prizes. Awake reads timing from A/B variables and builds the two checks. Each check
 * returns false to veto and null to abstain.
 */
using LitJson;

public class BonusTestSweepstakesClaimPrize : BonusTest
{
	// PUBLIC MEMBERS

	// PRIVATE MEMBERS

	// -------------------------------------------
	// INITIALIZATION
	// -------------------------------------------
	#region INITIALIZATION

	protected override void Awake()
	{
		Duration = ABVariables.TOAST_SWEEPSTAKES_CLAIM_PRIZE_DURATION.Value;
		DisplayCooldown = ABVariables.TOAST_SWEEPSTAKES_CLAIM_PRIZE_DISPLAY_COOLDOWN.Value;
		Priority = ABVariables.TOAST_SWEEPSTAKES_CLAIM_PRIZE_PRIORITY.Value;

		// Negates the DisplayCooldown assigned above; a cooldown of 8 starts the marker at -8.
		LastDisplayCountValue = -DisplayCooldown;

		m_show_conditionals = generate_show_conditionals();
	}

	public override System.Collections.Generic.List<ShowConditionalInfo> generate_show_conditionals()
	{
		// The prize check reads SweepstakesClientManager.Instance when it is evaluated, so newly
		// won prizes count without rebuilding the list.
		System.Collections.Generic.List<ShowConditionalInfo> ret_val = new System.Collections.Generic.List<ShowConditionalInfo>{
			new BonusTest.ShowConditionalInfo("Cooldown Expired", "IsCooldownExpired", () => { return IsCooldownExpired ? default(bool?) : false; }),
			new BonusTest.ShowConditionalInfo("Has Unclaimed Prizes", "SweepstakesClientManager.HasUnclaimedPrizes", () => { return SweepstakesClientManager.Instance.HasUnclaimedPrizes ? default(bool?) : false; })
		};

		return ret_val;
	}
	#endregion INITIALIZATION
}
