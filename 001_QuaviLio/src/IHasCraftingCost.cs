/*
 * Exposes a crafting cost with events for cost refreshes and purchases.
 */
using System;

    public interface IHasCraftingCost {
        event Action on_refresh_cost_event;
        event Action on_purchase_event;
        CraftingCost Cost { get; }
    }
