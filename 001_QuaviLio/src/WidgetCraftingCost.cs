/*
 * Abstract base for widgets that show up to three crafting cost lines for an IHasCraftingCost and
 * animate them on purchase. Start calls the derived init, which supplies Data. It then creates the
 * per-slot named values under Identifier, precomputes wait times and subscribes to the resource,
 * cost, lock and flyoff events. refresh packs the nonzero tier costs into consecutive slots. A
 * purchase spawns flyoffs for each filled slot and, while the crafting screen is showing, runs the
 * impact effect coroutine. OnDestroy unsubscribes and hides flyoffs not yet dismissed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Given an item with a crafting cost, displays the costs in a standardized format.
/// </summary>
/// <seealso cref="NamedValue"/>
public abstract class WidgetCraftingCost : MonoBehaviour
{
    /// <summary>
    /// There are four tiers but only three slots. If all four costs are nonzero, the fourth reaches
    /// refresh with index 3 and is not shown.
    /// </summary>
    private const int COST_ITEM_TYPES_MAX = 3;
    private NamedValueBool m_can_purchase;

    /// <summary>
    /// Resources that can show a flyoff when purchased.
    /// </summary>
    [Serializable]
    public sealed class FlyoffData
    {
        /// <summary>
        /// m_flyoffs[i] pairs with cost slot i, not with a fixed tier, because refresh packs the
        /// slots.
        /// </summary>
        public ResourceID ResourceID;
        public Transform Origin;
    }

    [SerializeField]
    private FlyoffData[] m_flyoffs;
    [SerializeField]
    private Transform m_flyoff_destination;
    [SerializeField]
    private UITweener m_tween_impact;
    [SerializeField]
    private ParticleSystem m_fx_impact;
    [SerializeField, Range(0f, 20f)]
    private int m_max_flyoffs_per_resource = 5;
    [SerializeField, Range(0f, 10f)]
    private float m_delay_between_flyoffs = 0.2f;
    [SerializeField, Range(0f, 10f)]
    private float m_base_impact_duration = 0.2f;
    /// <summary>
    /// Added to the shortest flyoff duration among m_flyoffs to give m_impact_delay.
    /// </summary>
    [SerializeField]
    private float m_impact_delay_offset = 0f;
    private WaitForSeconds m_impact_delay;
    /// <summary>
    /// Indexed by flyoff count, 1 to m_max_flyoffs_per_resource; entry 0 is never filled.
    /// </summary>
    private WaitForSeconds[] m_impact_duration_by_item_count;
    /// <summary>
    /// Counts trigger_fx runs that have started their effect but not finished it.
    /// </summary>
    private int m_num_active_impacts = 0;

    /// <summary>
    /// Keys are the flyoffs this widget spawned; the bool is never read. Entries are removed on
    /// dismissal, and OnDestroy hides any that remain.
    /// </summary>
    private readonly Dictionary<FlyoffBase, bool> m_active_flyoffs = new Dictionary<FlyoffBase, bool>();

    public abstract string Identifier
    {
        get;
    }

    public abstract IHasCraftingCost Data
    {
        get;
    }

    protected WidgetCraftingCost()
    {
    }

    /// <summary>
    /// Do not call base from derived implmentations.
    /// </summary>
    protected virtual void init()
    {
    }

    /// <summary>
    /// Called at the end of on_purchase_listener only when at least one slot had a cost, whether or
    /// not the crafting screen is showing.
    /// </summary>
    protected virtual void on_purchased()
    {
    }

    /// <summary>
    /// Parallel arrays: index i of each array describes cost slot i.
    /// </summary>
    private readonly NamedValueBool[] m_array_meets_requirement = new NamedValueBool[COST_ITEM_TYPES_MAX];
    private readonly NamedValueBool[] m_array_is_unlocked = new NamedValueBool[COST_ITEM_TYPES_MAX];
    private readonly NamedValueInt[] m_array_amount = new NamedValueInt[COST_ITEM_TYPES_MAX];
    private readonly NamedValueInt[] m_array_cost = new NamedValueInt[COST_ITEM_TYPES_MAX];
    private readonly NamedValueString[] m_array_sprite_name = new NamedValueString[COST_ITEM_TYPES_MAX];

    /// <summary>
    /// Order matters. init must set up Data before the registrations, the named values must exist
    /// before refresh writes them, and calculate_yields must finish before any purchase event reads
    /// its tables.
    /// </summary>
    private void Start()
    {
        init();

        NamedValueRegistry registry = NamedValueRegistry.Root;
        // With Identifier "KeyChest" this key is "CraftingSystem.KeyChest.CanPurchase"; {1:00}
        // turns slot 0 into "Cost00", as in "CraftingSystem.KeyChest.Cost00.Amount".
        m_can_purchase = registry.set_bool(string.Format("CraftingSystem.{0}.CanPurchase", Identifier), false);
        for (int i = 0; i < COST_ITEM_TYPES_MAX; ++i)
        {
            m_array_meets_requirement[i] = registry.set_bool(string.Format("CraftingSystem.{0}.Cost{1:00}.MeetsRequirement", Identifier, i), false);
            m_array_is_unlocked[i] = registry.set_bool(string.Format("CraftingSystem.{0}.Cost{1:00}.IsUnlocked", Identifier, i), false);
            m_array_amount[i] = registry.set_int(string.Format("CraftingSystem.{0}.Cost{1:00}.Amount", Identifier, i), 0);
            m_array_cost[i] = registry.set_int(string.Format("CraftingSystem.{0}.Cost{1:00}.Cost", Identifier, i), 0);
            m_array_sprite_name[i] = registry.set_string(string.Format("CraftingSystem.{0}.Cost{1:00}.SpriteName", Identifier, i), string.Empty);
        }

        calculate_yields();

        PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;
        // Data is read again in OnDestroy to unsubscribe, so it must return the same object then.
        Data.on_refresh_cost_event += refresh;
        Data.on_purchase_event += on_purchase_listener;
        CraftingManager.on_super_rare_lock_state_changed_event += refresh;
        FlyoffBase.s_on_dismiss_event += on_flyoff_dismiss_listener;

        refresh();
    }

    /// <summary>
    /// Example: flyoff durations 0.8 and 1.0 with an offset of 0.1 give an impact delay of 0.9.
    /// With the defaults (max 5, base 0.2, step 0.2), entries 1 to 5 are 0.2, 0.4, 0.6, 0.8 and
    /// 1.0; for i = 3 that is 0.2 + 0.2 * 2 = 0.6.
    /// </summary>
    private void calculate_yields()
    {
        // Calculate the wait offset needed before displaying the impact noting(also taking into account an offset
        // to ensure the flyoffs trigger the impact as intended)
        float flyoff_duration = float.PositiveInfinity;
        for (int i = 0; i < m_flyoffs.Length; ++i)
        {
            flyoff_duration = Mathf.Min(flyoff_duration, MonoBehaviourSingleton<FlyoffManager>.Instance.get_flyoff_duration(m_flyoffs[i].ResourceID));
        }
        m_impact_delay = new WaitForSeconds(flyoff_duration + m_impact_delay_offset);

        // Calculate approximate length of the impact duration for each item(based on hand spun calculations
        // that emulate the time between flyoffs)
        m_impact_duration_by_item_count = new WaitForSeconds[m_max_flyoffs_per_resource + 1];
        for (int i = 1; i < m_impact_duration_by_item_count.Length; ++i)
        {
            m_impact_duration_by_item_count[i] = new WaitForSeconds(m_base_impact_duration + (m_delay_between_flyoffs * (i - 1)));
        }
    }

    /// <summary>
    /// Mirrors every subscription made in Start.
    /// </summary>
    private void OnDestroy()
    {
        PlayerResource.on_player_resource_changed_event -= on_player_resource_changed_listener;
        Data.on_refresh_cost_event -= refresh;
        Data.on_purchase_event -= on_purchase_listener;
        CraftingManager.on_super_rare_lock_state_changed_event -= refresh;
        FlyoffBase.s_on_dismiss_event -= on_flyoff_dismiss_listener;

        // If any flyoffs are still active then forcefully remove them since the
        // object is being destroyed
        foreach (KeyValuePair<FlyoffBase, bool> active_flyoff in m_active_flyoffs)
        {
            active_flyoff.Key.gameObject.SetActive(false);
        }
        m_active_flyoffs.Clear();
    }

    /// <summary>
    /// Unity stops this component's coroutines on disable, so the counter is reset to match and the
    /// tween and particles are stopped directly.
    /// </summary>
    private void OnDisable()
    {
        m_num_active_impacts = 0;
        TweenHelper.Stop(m_tween_impact);
        m_fx_impact.Stop();
    }

    /// <summary>
    /// Returns 1 when it fills a slot and 0 when the cost is not positive or the slot is out of
    /// range, so the caller can add the result to advance its slot index.
    /// </summary>
    public int refresh(int index, int cost, int amount, string sprite_name, bool is_unlocked = true)
    {
        if (cost <= 0)
        {
            return 0;
        }

        if (index >= COST_ITEM_TYPES_MAX)
        {
            return 0;
        }

        m_array_meets_requirement[index].set_value(amount >= cost);
        m_array_is_unlocked[index].set_value(is_unlocked);
        m_array_amount[index].set_value(amount);
        m_array_cost[index].set_value(cost);
        m_array_sprite_name[index].set_value(sprite_name);
        return 1;
    }

    /// <summary>
    /// Example: costs Common 0, Uncommon 4, Rare 2, SuperRare 1. Common returns 0, Uncommon fills
    /// slot 0, Rare slot 1 and SuperRare slot 2, ending at index 3. With only Rare 2, slot 0 is
    /// filled and slots 1 and 2 are zeroed below.
    /// </summary>
    public void refresh()
    {
        int refresh_index = 0;

        CraftingCost crafting_cost = Data.Cost;
        PlayerResourceManager resource_manager = MonoBehaviourSingleton<PlayerResourceManager>.Instance;

        refresh_index += refresh(refresh_index, crafting_cost.Common, resource_manager.get_amount(PlayerResourceType.CraftingItemCommon), CraftingManager.SpriteNameCommon);
        refresh_index += refresh(refresh_index, crafting_cost.Uncommon, resource_manager.get_amount(PlayerResourceType.CraftingItemUncommon), CraftingManager.SpriteNameUncommon);
        refresh_index += refresh(refresh_index, crafting_cost.Rare, resource_manager.get_amount(PlayerResourceType.CraftingItemRare), CraftingManager.SpriteNameRare);
        // Only the super rare line can show as locked; the other tiers use the default is_unlocked
        // of true.
        refresh_index += refresh(refresh_index, crafting_cost.SuperRare, resource_manager.get_amount(PlayerResourceType.CraftingItemSuperRare), CraftingManager.SpriteNameSuperRare, MonoBehaviourSingleton<CraftingManager>.Instance.SuperRareUnlocked);

        // Comes from CraftingCost itself, not from the per-slot MeetsRequirement flags.
        m_can_purchase.set_value(crafting_cost.can_purchase());

        // Zero out the other indices just in case this widget is being reset/reused
        for (int i = refresh_index; i < COST_ITEM_TYPES_MAX; ++i)
        {
            // Only the cost is cleared. A cost of 0 is what on_purchase_listener reads as an empty
            // slot.
            m_array_cost[i].set_value(0);
        }
    }

    /// <summary>
    /// The arguments are ignored; any resource change triggers a full refresh.
    /// </summary>
    private void on_player_resource_changed_listener(PlayerResourceType type, int amount, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
    {
        refresh();
    }

    /// <summary>
    /// Works only on the first min(m_flyoffs.Length, 3) slots. Each slot with a cost spawns
    /// min(cost, max) flyoffs, each delayed by one more step. For example, a cost of 8 with a max
    /// of 5 spawns 5 flyoffs at +0, +0.2, +0.4, +0.6 and +0.8 seconds. most_items_spawned then
    /// picks the impact duration.
    /// </summary>
    private void on_purchase_listener()
    {
        bool no_items_spawned = true;
        int num_resources = Mathf.Min(m_flyoffs.Length, COST_ITEM_TYPES_MAX);
        int most_items_spawned = 0;
        for (int i = 0; i < num_resources; ++i)
        {
            int cost = m_array_cost[i].get_value();
            if (cost > 0)
            {
                no_items_spawned = false;

                FlyoffData flyoff_data = m_flyoffs[i];
                Choreography.Options options = new Choreography.Options()
                {
                    BezierOptions = new BezierPath.Options()
                    {
                        End = m_flyoff_destination,
                        IsEndMoving = true
                    },
                    ChoreographyOrigin = flyoff_data.Origin,
                    SpriteName = m_array_sprite_name[i].get_value()
                };

                int num_flyoffs_to_show = Mathf.Min(cost, m_max_flyoffs_per_resource);
                most_items_spawned = Mathf.Max(most_items_spawned, num_flyoffs_to_show);

                for (int j = 0; j < num_flyoffs_to_show; ++j)
                {
                    // The flyoff returned by show_flyoff becomes a key, so it can be hidden in
                    // OnDestroy if it is still alive.
                    m_active_flyoffs[MonoBehaviourSingleton<FlyoffManager>.Instance.show_flyoff(flyoff_data.ResourceID, options)] = true;

                    // Setup the delay for animating the next flyoff
                    options.ShowDelay += m_delay_between_flyoffs;
                }
            }
        }

        if (no_items_spawned)
        {
            return;
        }

        // Trigger impact vfx
        if (MonoBehaviourSingleton<CraftingManager>.Instance.CraftingScreenShowing)
        {
            // Flyoffs are spawned regardless; only the impact effect depends on the crafting
            // screen.
            StartCoroutine(trigger_fx(m_impact_duration_by_item_count[most_items_spawned]));
        }

        on_purchased();
    }

    private void on_flyoff_dismiss_listener(FlyoffBase flyoff)
    {
        // Dismissals of flyoffs this widget does not track also arrive here; Remove ignores keys
        // it does not have.
        m_active_flyoffs.Remove(flyoff);
    }

    /// <summary>
    /// Overlapping purchases share one effect. For example, two runs make the counter 1 and then 2;
    /// when the first finishes it drops to 1 and the effect continues, and the second stops it at
    /// 0.
    /// </summary>
    private IEnumerator trigger_fx(WaitForSeconds fx_duration)
    {
        yield return m_impact_delay;
        m_tween_impact.PlayForward();
        m_fx_impact.Play();

        // There could be multiple combos pushed into this
        m_num_active_impacts++;

        // Delay to match the time it takes for all dropped items to be removed and the final amount
        // to be added to the inventory
        yield return fx_duration;
        m_num_active_impacts--;

        // Last one to finish, reset
        if (m_num_active_impacts == 0)
        {
            TweenHelper.Stop(m_tween_impact);
            m_fx_impact.Stop();
        }
    }
}
