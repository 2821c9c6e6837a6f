/*
 * Offers the goblet trade-in toast when the cooldown has run out and a trade-in is possible. Awake
 * takes duration, cooldown and priority from A/B variables and then builds two checks. Each check
 * returns false to block the toast and null to abstain.
 */
using LitJson;

public class BonusTestGobletRedeem : BonusTest
{
	// PUBLIC MEMBERS

	// PRIVATE MEMBERS

	// -------------------------------------------
	// INITIALIZATION
	// -------------------------------------------
	#region INITIALIZATION

	protected override void Awake()
	{
		Duration = ABVariables.TOAST_GOBLET_REDEEM_DURATION.Value;
		DisplayCooldown = ABVariables.TOAST_GOBLET_REDEEM_DISPLAY_COOLDOWN.Value;
		Priority = ABVariables.TOAST_GOBLET_REDEEM_PRIORITY.Value;

		// Reads the DisplayCooldown assigned just above; a cooldown of 2 starts the marker at -2.
		LastDisplayCountValue = -DisplayCooldown;

		m_show_conditionals = generate_show_conditionals();
	}

	public override System.Collections.Generic.List<ShowConditionalInfo> generate_show_conditionals()
	{
		// The toast is blocked whenever KompuGacha reports that no trade-in can be made.
		System.Collections.Generic.List<ShowConditionalInfo> ret_val = new System.Collections.Generic.List<ShowConditionalInfo>{
			new BonusTest.ShowConditionalInfo("Cooldown Expired", "IsCooldownExpired", () => { return IsCooldownExpired ? default(bool?) : false; }),
			new BonusTest.ShowConditionalInfo("Goblet Tradein Ready", "KompuGacha.Instance.CanTradeIn", () => { return KompuGacha.Instance.CanTradeIn ? default(bool?) : false; })
		};

		return ret_val;
	}
	#endregion INITIALIZATION
}
