/*
 * A premium item priced from an AB variable: each activation awards one ChanceChip mini-game
 * consumable and counts toward its lifetime activations.
 */
using UnityEngine;

public class ChanceChipPremiumItem : PremiumItem
{
    public override int PremiumCurrencyBaseCost
    {
        get { return ABVariables.PREMIUM_CURRENCY_COST_CHANCE_CHIP.Value; }
    }

    public override void apply_effects()
    {
        MonoBehaviourSingleton<MiniGameManager>.Instance.award_mini_game_consumable("ChanceChip", 1);
        ActivationsLifetime++;
    }
}
