/// <summary>
/// Given an item with a crafting cost, displays the costs in a standardized format.
/// </summary>
/// <seealso cref="NamedValue"/>
public sealed class WidgetCraftingCostSpecialEventChest : WidgetCraftingCost
{
    private CraftingChest m_chest;

    public override string Identifier
    {
        get
        {
            // Registry keys begin with "CraftingSystem.SpecialEventChest".
            return "SpecialEventChest";
        }
    }

    public override IHasCraftingCost Data
    {
        get
        {
            return m_chest;
        }
    }

    protected override void init()
    {
        // Looked up in init() so Data is set before the base Start subscribes to it.
        m_chest = MonoBehaviourSingleton<CraftingChestManager>.Instance.get(CraftingChestManager.CraftingChestType.SpecialEventChest);
    }
}
