/*
 * Premium item priced from ABVariables. Applying it speeds up the current machine's plow and shows
 * a bottom-left popup, and it does nothing without a machine.
 */
using UnityEngine;

public class SpeedCoinPremiumItem : PremiumItem
{
	public override int DozerDollarCost
	{
		get
		{
			return ABVariables.PREMIUM_CURRENCY_COST_SPEED_COIN.Value;
		}
	}

	public override void apply_effects()
	{
		if (MachineProxy.HasCurrentMachine)
		{
			MachineProxy.CurrentMachine.speed_up_plow();
			MonoBehaviourSingleton<PopupManager>.Instance.request_popup(true, PopupManager.PopupLocations.BottomLeft, "SpeedCoin", "OriginalMachine");
		}
	}
}
