using UnityEngine;

public class MoonCoinPremiumItem : PremiumItem
{
    public override int PremiumCurrencyBaseCost
    {
        // Fixed cost.
        get { return 5000; } //metric DEPENDS on this always being 5k.
    }

    public override void apply_effects()
    {
        ActivationsLifetime++;
    }
}
