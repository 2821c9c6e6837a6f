/*
 * Offer pack that never becomes available through its own activation check. It always reports
 * itself enabled and takes its countdown text from the shop sale manager.
 */
using UnityEngine;

public class DefaultSalePack : OfferPackBase
{
    public override bool IsActivationRequirementMet
    {
        get
        {
            return false; // We would never want this offer pack becoming available...
        }
    }

    public override string TimeRemainingText
    {
        get
        {
            return ShopSaleManager.Instance.SaleTimeRemainingText;
        }
    }

    public override bool IsEnabled
    {
        get
        {
            return true;
        }
    }
}
