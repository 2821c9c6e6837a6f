/*
 * Offer pack that can activate only when the base requirement holds and the player is short of
 * either primary or premium currency, measured against thresholds set in the inspector. On init it
 * resets if it is not waiting for activation and its timer has expired, and every deactivation
 * resets it as well.
 */
using UnityEngine;

public class InventoryPack : OfferPackBase
{
    [SerializeField]
    private int m_primary_currency_threshold = 10;

    [SerializeField]
    private int m_premium_currency_threshold = 2;

    public override bool IsActivationRequirementMet
    {
        get
        {
            // Either shortfall is enough. For example, 15 primary and 1 premium still qualifies
            // because 1 < 2, but exactly 10 primary does not count as short, since the test is
            // strict.
            return base.IsActivationRequirementMet && (PlayerResourceManager.Instance.get_amount(PlayerResourceType.PrimaryCurrency) < m_primary_currency_threshold ||
                                                       PlayerResourceManager.Instance.get_amount(PlayerResourceType.PremiumCurrency) < m_premium_currency_threshold);
        }
    }

    public override string[] RequirementsDebugInfo
    {
        get
        {
            // Each line shows T when that currency is below its threshold, which mirrors the two
            // halves of the activation test.
            return new[]
            {
                $"< CoinThreshold ({m_primary_currency_threshold}): {(PlayerResourceManager.Instance.get_amount(PlayerResourceType.PrimaryCurrency) < m_primary_currency_threshold ? "T" : "F")}",
                $"< DD  Threshold ({m_premium_currency_threshold}): {(PlayerResourceManager.Instance.get_amount(PlayerResourceType.PremiumCurrency) < m_premium_currency_threshold ? "T" : "F")}"
            };
        }
    }

    public override void init()
    {
        base.init();

        if (!IsWaitingForActivation && IsTimerExpired)
        {
            reset();
        }
    }

    public override void deactivate()
    {
        base.deactivate();
        reset();
    }
}
