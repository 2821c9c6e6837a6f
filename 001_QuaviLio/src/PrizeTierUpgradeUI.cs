using UnityEngine;

/// <summary>
/// Responsible for the logic of the prize tier upgrade ui that appears when the user decides to
/// upgrade their prize tier
/// </summary>
public class PrizeTierUpgradeUI : MonoBehaviour, INamedValueProvider
{
    [SerializeField]
    private ResourceID m_fly_off_prize_tier_upgrade;            // The fly off parameters for the upgrade
    [SerializeField]
    private Transform[] m_fly_off_tier_targets;                 // Transforms for where the current tier label is
    [SerializeField]
    private Transform m_fly_off_start_position;                 // Transform for where the fly off starts

    // Named Values
    private NamedValueBool m_tier_upgrade_purchased;            // If the player has purchased a tier upgrade
    private NamedValueInt m_current_tier_level;                 // The players current tier

    void Awake()
    {
        register_named_values();
    }

    public void register_named_values()
    {
        m_tier_upgrade_purchased = NamedValueRegistry.Root.set_bool("PrizeTierUpgradeUI.TierUpgradePurchased", false);
        m_current_tier_level = NamedValueRegistry.Root.set_int("PrizeTierUpgradeUI.PrizeTier", 0);
    }

    /// <summary>
    /// Sets everything to their default values. Basically a reset function that makes the logic for this class a bit easier
    /// to manage.
    /// </summary>
    /// <param name="current_tier"></param>
    public void reset(int current_tier)
    {
        m_tier_upgrade_purchased.set_value(false);
        m_current_tier_level.set_value(current_tier);
    }

    /// <summary>
    /// Plays the fly off of the price tier upgrade flying from the position its at now to the corresponding 
    /// transform
    /// </summary>
    public void play_fly_off(int target_index)
    {
        Choreography.Options options = new Choreography.Options()
        {
            BezierOptions = new BezierPath.Options()
            {
                Start = m_fly_off_start_position.position,
                End = m_fly_off_tier_targets[target_index].position
            }
        };

        // The tier number goes up only when the flight ends, not when it starts.
        options.BezierOptions.OnFinishedEvent += on_fly_off_complete;

        // Kick off the fly off
        MonoBehaviourSingleton<FlyoffManager>.Instance.show_flyoff(m_fly_off_prize_tier_upgrade, options);

        // Set this so that the animation for the purchase of the tier upgrade will play
        m_tier_upgrade_purchased.set_value(true);
    }

    /// <summary>
    /// Called when the fly off is done, bumps up the current tier value
    /// </summary>
    private void on_fly_off_complete()
    {
        // Bump the current tier value, this will start the animation for the crank 
        int tier = m_current_tier_level.get_value() + 1;
        m_current_tier_level.set_value(tier);
    }

}   // End of PrizeTierUpgradeUI class.
