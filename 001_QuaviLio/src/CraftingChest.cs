/*
 * A purchasable chest with a fixed cost in crafting currencies. purchase deducts the cost when
 * affordable and notifies listeners. update_key_cost re-checks affordability when a crafting
 * currency changes and raises a static event when the chest changes from unaffordable to
 * affordable.
 */
using System;

public class CraftingChest : IHasCraftingCost {
  /// <summary>
  /// The empty accessors discard every subscription, so handlers added here are never called; the
  /// cost never changes after construction.
  /// </summary>
  public event Action on_refresh_cost_event {
    add { }
    remove { }
  }
  public event Action on_purchase_event;
  public static event Action<CraftingChestManager.CraftingChestType> on_chest_ready_to_claim_event;

  private CraftingCost m_cost;
  /// <summary>
  /// Affordability as of the last check, compared against the new check to detect the moment the
  /// chest becomes affordable.
  /// </summary>
  private bool m_can_purchase;

  public CraftingChestManager.CraftingChestType ChestType { get; private set; }
  public CraftingCost Cost { get { return m_cost; } }

  public CraftingChest(CraftingChestManager.CraftingChestType chest_type, int common_key_cost, int uncommon_key_cost, int rare_key_cost, int super_rare_key_cost) : this(chest_type, new CraftingCost(common_key_cost, uncommon_key_cost, rare_key_cost, super_rare_key_cost)) {}
  public CraftingChest(CraftingChestManager.CraftingChestType chest_type, CraftingCost cost) {
    ChestType = chest_type;
    m_cost = cost;
    // Seeded at construction, so the ready event fires only if affordability later changes from
    // this starting state.
    m_can_purchase = m_cost.can_purchase();
  }

  /// <summary>
  /// Returns false without deducting anything when the chest is unaffordable; otherwise it deducts
  /// all four amounts, raises the purchase event and returns true.
  /// </summary>
  public bool purchase() {
    if(!m_cost.can_purchase()) {
      return false;
    }

    PlayerResourceManager resource_manager =MonoBehaviourSingleton<PlayerResourceManager>.Instance;
    resource_manager.remove_amount(PlayerResourceType.CraftingItemCommon,    m_cost.Common,    PlayerResourceChangeType.CraftingRewardPurchase);
    resource_manager.remove_amount(PlayerResourceType.CraftingItemUncommon,  m_cost.Uncommon,  PlayerResourceChangeType.CraftingRewardPurchase);
    resource_manager.remove_amount(PlayerResourceType.CraftingItemRare,      m_cost.Rare,      PlayerResourceChangeType.CraftingRewardPurchase);
    resource_manager.remove_amount(PlayerResourceType.CraftingItemSuperRare, m_cost.SuperRare, PlayerResourceChangeType.CraftingRewardPurchase);

    if(on_purchase_event != null) {
      on_purchase_event();
    }

    return true;
  }

  /// <summary>
  /// Only the crafting currency types listed here trigger a re-check; the amount passed in is not
  /// read, since can_purchase decides affordability. For example, unaffordable followed by
  /// affordable raises the event, while affordable followed by affordable does not.
  /// </summary>
  public void update_key_cost(PlayerResourceType resource_type, int new_amount) {
    switch(resource_type) {
      case PlayerResourceType.CraftingItemCommon:
      case PlayerResourceType.CraftingItemUncommon:
      case PlayerResourceType.CraftingItemRare:
      case PlayerResourceType.CraftingItemSuperRare:
      case PlayerResourceType.CraftingItemSpecialEvent:
        // True when the chest was unaffordable at the previous check.
        bool was_purchasable = !m_can_purchase;
        m_can_purchase = m_cost.can_purchase();
        if(m_can_purchase && was_purchasable && on_chest_ready_to_claim_event != null) {
          on_chest_ready_to_claim_event(ChestType);
        }
        break;
      default:
        break;
    }
  }
}
