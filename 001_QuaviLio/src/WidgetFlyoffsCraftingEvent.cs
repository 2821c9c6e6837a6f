using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Plays key flyoffs and the impact effect when the special event chest is bought. The timing
/// follows WidgetCraftingCost.
/// </summary>
public class WidgetFlyoffsCraftingEvent : MonoBehaviour
{
    private const int COST_ITEM_TYPES_MAX = 3;

    /// <summary>
    /// Resources that can show a flyoff when purchased.
    /// </summary>
    [Serializable]
    public sealed class FlyoffData
    {
        public ResourceID ResourceID;
        public Transform Origin;
    }

    [SerializeField]
    private FlyoffData[] m_flyoffs;                                     // Filled with resources that should have flyoffs when purchased.
    [SerializeField]
    private Transform m_flyoff_destination;                             // Fill with location currency should flyoff to.
    [SerializeField]
    private UITweener m_tween_impact;                                   // Scale/Alpha for impact area.
    [SerializeField]
    private UIParticleHandler m_fx_impact;

    [SerializeField, Range(0f, 20f)]                                    // Max flyoffs spawned per material.
    private int m_max_flyoffs_per_resource = 5;
    [SerializeField, Range(0f, 10f)]                                    // Delay between each flyoff being initiated. Can be used in conjunction with on purchase sfx (maybe)?
    private float m_delay_between_flyoffs = 0.2f;
    [SerializeField, Range(0f, 10f)]                                    // Extra time tacked onto the impact vfx duration after we stop spawning new flyoffs.
    private float m_base_impact_duration = 0.2f;
    [SerializeField]                                                    // Number of seconds past the flyoff duration to wait before kicking off the impact FX.
    private float m_impact_delay_offset = 0f;
    private WaitForSeconds m_impact_delay;
    private WaitForSeconds[] m_impact_duration_by_item_count;           // Duration of the vfx based on the most number of items displayed for any cost line
    private int m_num_active_impacts = 0;

    private readonly Dictionary<FlyoffBase, bool> m_active_flyoffs = new Dictionary<FlyoffBase, bool>();

    private void Start()
    {
        calculate_yields();

        CraftingChestManager.on_chest_purchased_event += on_chest_purchased_listener;
        FlyoffBase.s_on_dismiss_event += on_flyoff_dismiss_listener;
    }

    /// <summary>
    /// Same timing as WidgetCraftingCost: the shortest flyoff duration plus the offset, and a table
    /// indexed by item count with slot 0 unused.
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

    private void OnDestroy()
    {
        CraftingChestManager.on_chest_purchased_event -= on_chest_purchased_listener;
        FlyoffBase.s_on_dismiss_event -= on_flyoff_dismiss_listener;

        // If any flyoffs are still active then forcefully remove them since the
        // object is being destroyed
        foreach (KeyValuePair<FlyoffBase, bool> active_flyoff in m_active_flyoffs)
        {
            active_flyoff.Key.gameObject.SetActive(false);
        }
        m_active_flyoffs.Clear();
    }

    private void OnDisable()
    {
        m_num_active_impacts = 0;
        TweenHelper.Stop(m_tween_impact);
        // Unity stops coroutines on disable, so the counter is reset along with the effects.
        m_fx_impact.set_enabled(false);
    }

    private void on_chest_purchased_listener(CraftingChestManager.CraftingChestType chest_type)
    {
        // They now have a key!
        if (chest_type != CraftingChestManager.CraftingChestType.SpecialEventChest)
        {
            return;
        }

        if (CraftingEventManager.Instance.CurrentCraftingEventContent == null)
        {
            return;
        }

        // Determine the correct tier to spawn flyoffs from
        CraftingEventRewardTier tier_data = null;
        if (CraftingEventManager.Instance.HasEarnedGrandPrize)
        {
            // No save required since they are done with this event
            tier_data = CraftingEventManager.Instance.CurrentCraftingEventContent.CurrentTier;
        }
        else
        {
            // The player may have reached the next tier if they have just purchased a chest
            // and this widget is active on the crafting screen
            List<CraftingEventRewardTier> tier_data_list = CraftingEventManager.Instance.CurrentCraftingEventContent.get_reward_tiers(MachineProxy.CurrentMachine);
            int tier_index = CraftingEventManager.Instance.CurrentCraftingEventContent.CurrentTierIndex;
            // A new purchase may already have moved the index forward, so the tier just finished
            // is one before it. At index 0 the first tier is used.
            if (tier_index > 0)
            {
                tier_data = tier_data_list[tier_index - 1];
            }
            else
            {
                tier_data = tier_data_list[0];
            }
        }

        if (tier_data == null)
        {
            return;
        }

        bool no_items_spawned = true;
        int num_resources = Mathf.Min(m_flyoffs.Length, COST_ITEM_TYPES_MAX);
        int most_items_spawned = 0;

        for (int i = 0; i < num_resources; ++i)
        {
            // Key slot i lines up with m_flyoffs[i] and the "CraftingEvent.Key{i}" sprite name.
            // Slots are not packed here.
            int cost = tier_data.get_key_cost(i);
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
                    SpriteName = NamedValueRegistry.Root.get_named_value_data_as_string(string.Format("CraftingEvent.Key{0}.SpriteName", i))
                };

                // Example: a cost of 3 shows three flyoffs, spaced m_delay_between_flyoffs apart.
                int num_flyoffs_to_show = Mathf.Min(cost, m_max_flyoffs_per_resource);
                most_items_spawned = Mathf.Max(most_items_spawned, num_flyoffs_to_show);

                for (int j = 0; j < num_flyoffs_to_show; ++j)
                {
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
            // Only plays while the crafting screen is showing, but the flyoffs above are started
            // either way.
            StartCoroutine(trigger_fx(m_impact_duration_by_item_count[most_items_spawned]));
        }
    }

    private void on_flyoff_dismiss_listener(FlyoffBase flyoff)
    {
        m_active_flyoffs.Remove(flyoff);
    }

    private IEnumerator trigger_fx(WaitForSeconds fx_duration)
    {
        yield return m_impact_delay;
        m_tween_impact.PlayForward();
        m_fx_impact.set_enabled(true);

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
            m_fx_impact.set_enabled(false);
        }
    }
}
