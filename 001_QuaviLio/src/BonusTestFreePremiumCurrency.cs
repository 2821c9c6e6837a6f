/*
 * Sets up the free premium-currency toast in the same way as the free-coins toast, but checks the
 * premium balance and its own threshold. Awake reads duration, cooldown and priority from A/B
 * variables, places the last-display marker one cooldown back and builds the checks. Each check
 * returns false to block the toast and null to abstain.
 */
using LitJson;

public class BonusTestFreePremiumCurrency : BonusTest
{
	// PUBLIC MEMBERS

	// PRIVATE MEMBERS

	// -------------------------------------------
	// INITIALIZATION
	// -------------------------------------------
	#region INITIALIZATION

	protected override void Awake()
	{
		Duration = ABVariables.TOAST_FREE_PREMIUM_CURRENCY_DURATION.Value;
		DisplayCooldown = ABVariables.TOAST_FREE_PREMIUM_CURRENCY_DISPLAY_COOLDOWN.Value;
		Priority = ABVariables.TOAST_FREE_PREMIUM_CURRENCY_PRIORITY.Value;

		// Depends on DisplayCooldown already being set above; a cooldown of 6 gives a starting
		// marker of -6.
		LastDisplayCountValue = -DisplayCooldown;

		m_show_conditionals = generate_show_conditionals();
	}

	public override System.Collections.Generic.List<ShowConditionalInfo> generate_show_conditionals()
	{
		// A premium balance equal to FREE_PREMIUM_CURRENCY_HIGHLIGHT_THRESHOLD passes, and only a
		// larger balance blocks. The offer-wall flag must also be true, or the toast is blocked.
		System.Collections.Generic.List<ShowConditionalInfo> ret_val = new System.Collections.Generic.List<ShowConditionalInfo>{
			new BonusTest.ShowConditionalInfo("Cooldown Expired", "IsCooldownExpired", () => { return IsCooldownExpired ? default(bool?) : false; }),
			new BonusTest.ShowConditionalInfo("Max Premium Currency",
				"PlayerResourceManager.Instance.get_amount(PlayerResourceType.PremiumCurrency) <= " +
				"ABVariables.FREE_PREMIUM_CURRENCY_HIGHLIGHT_THRESHOLD.Value (\"Offerwall.FreePremiumCurrencyHighlightThreshold\")",
				() => PlayerResourceManager.Instance.get_amount(PlayerResourceType.PremiumCurrency) > ABVariables.FREE_PREMIUM_CURRENCY_HIGHLIGHT_THRESHOLD.Value ? false : default(bool?)
			),
			new BonusTest.ShowConditionalInfo("System Available",
				"OfferWallManagerCoinDozer.Instance.IsFreePremiumAvailable",
				() => !OfferWallManagerCoinDozer.Instance.IsFreePremiumAvailable ? false : default(bool?)
			)
		};

		return ret_val;
	}
	#endregion INITIALIZATION
}
