/// <summary>
/// Given an item with a crafting cost, displays the costs in a standardized format.
/// </summary>
/// <seealso cref="NamedValue"/>
public sealed class WidgetCraftingCostBoostOfTheDay : WidgetCraftingCost
{
    public override string Identifier
    {
        get
        {
            return "BoostOfTheDay";
        }
    }

    public override IHasCraftingCost Data
    {
        get
        {
            // Read fresh on every access, so Start and OnDestroy both subscribe through whatever
            // object this returns at that moment.
            return CraftingManager.BoostOfTheDay;
        }
    }

    protected override void on_purchased()
    {
        // Runs after the flyoffs are queued and only when at least one cost slot was filled.
        StatusMessage.show_message(string.Format("+{0} Coin", CraftingManager.BoostOfTheDay.CurrentBoost.DisplayName), 3f);
    }
}
