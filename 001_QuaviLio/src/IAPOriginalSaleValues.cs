/*
 * Turns on while a sale is active and its type is OriginalOnly, or OriginalThenNew during the
 * first sale. Its activate and deactivate hooks do nothing.
 */
using UnityEngine;

//sale object that sets the IAP values to their original sale level
[IAPSaleName("Original Sale Values")]
public class IAPOriginalSaleValues : IAPSale
{
    public override bool should_activate()
    {
        if (ProductSaleManager.calculate_is_sale_active())
        {
            return ((ProductSaleManager.SaleType == ProductSaleManager.SaleProductTypes.OriginalOnly) ||
                    (ProductSaleManager.SaleType == ProductSaleManager.SaleProductTypes.OriginalThenNew && ProductSaleManager.IsFirstSaleActive));
        }

        return false;
    }

    protected override void activate_internal()
    {
    }

    protected override void deactivate_internal()
    {
    }
}
