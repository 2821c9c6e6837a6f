using UnityEngine;

/// <summary>
/// A bonus item which turns all the coins which fly off the screen into ghosts for some time. and after the time ends
/// releases all the coins it has collected into a machine
/// </summary>
public class GhostCoinBoxPremiumItem : PremiumItem
{

	public override int PremiumCurrencyBaseCost
	{
		// Always free in premium currency.
		get { return 0; }
	}

	public override bool can_activate()
	{
		// Refuses to start while a previous ghost box run is still in progress.
		return base.can_activate() && !CoinEffectGhostCoinBox.Instance.IsInProgress;
	}

	public override void apply_effects()
	{
		CoinEffectGhostCoinBox.Instance.apply_effects();
		ActivationsLifetime++;
	}
}
