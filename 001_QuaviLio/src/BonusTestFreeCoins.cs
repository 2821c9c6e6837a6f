/*
 * Sets up the free-coins toast from A/B variables and supplies the checks that decide whether it
 * may be shown. Awake copies duration, cooldown and priority, seeds the last-display marker and
 * then builds the check list. Each check returns false to block the toast and null to leave the
 * decision to the other checks.
 */
using LitJson;

public class BonusTestFreeCoins : BonusTest
{
	// PUBLIC MEMBERS

	// PRIVATE MEMBERS

	// -------------------------------------------
	// INITIALIZATION
	// -------------------------------------------
	#region INITIALIZATION

	protected override void Awake()
	{
		Duration = ABVariables.TOAST_FREE_COINS_DURATION.Value;
		DisplayCooldown = ABVariables.TOAST_FREE_COINS_DISPLAY_COOLDOWN.Value;
		Priority = ABVariables.TOAST_FREE_COINS_PRIORITY.Value;

		// Has to run after DisplayCooldown is assigned, because it negates that value; a cooldown
		// of 4 starts the marker at -4.
		LastDisplayCountValue = -DisplayCooldown;

		// The checks are lambdas, so they read balances and availability each time they are
		// evaluated, not when this list is built.
		m_show_conditionals = generate_show_conditionals();
	}

	public override System.Collections.Generic.List<ShowConditionalInfo> generate_show_conditionals()
	{
		// The balance check blocks only when the balance is above the threshold. With a threshold
		// of 500, a balance of 500 passes and a balance of 501 blocks.
		System.Collections.Generic.List<ShowConditionalInfo> ret_val = new System.Collections.Generic.List<ShowConditionalInfo>{
			new BonusTest.ShowConditionalInfo("Cooldown Expired", "IsCooldownExpired", () => { return IsCooldownExpired ? default(bool?) : false; }),
			new BonusTest.ShowConditionalInfo("Max Primary Currency",
				"PlayerResourceManager.Instance.get_amount(PlayerResourceType.PrimaryCurrency) <= " +
				"ABVariables.FREE_COINS_HIGHLIGHT_THRESHOLD.Value (\"Offerwall.FreeCoinsHighlightThreshold\")",
				() => PlayerResourceManager.Instance.get_amount(PlayerResourceType.PrimaryCurrency) > ABVariables.FREE_COINS_HIGHLIGHT_THRESHOLD.Value ? false : default(bool?)
			),
			new BonusTest.ShowConditionalInfo("System Available",
				"OfferWallManagerCoinDozer.Instance.IsFreePrimaryAvailable",
				() => !OfferWallManagerCoinDozer.Instance.IsFreePrimaryAvailable ? false : default(bool?)
			)
		};

		return ret_val;
	}
	#endregion INITIALIZATION
}
