using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is effectively a chest reward for coins that aren't normal coins for the current machine. Instead, these are special coins on
/// specific machines that have special functionality (i.e Mystic Mule Forrest Lucky Clover Coins).
///
/// I realized that these chests abilities shouldn't be limited to these specific coins, and instead this class should
/// generalize to any coin type that may exist on a machine outside of the standard coins.
/// </summary>
public class ChestRewardSpecialCoin : ChestReward
{
    [SerializeField] private string m_coin_group_id = string.Empty; // Unique identifier name for coin (analogous to the chest reward name field for chests) - used also in LP var name
    [SerializeField] private int m_spawn_num_range_min = 1;         // The amount of the special coin to spawn: minimum of random range
    [SerializeField] private int m_spawn_num_range_max = 5;         // The amount of the special coin to spawn: maximum of random range
    [SerializeField] private bool m_ignore_feature_prerequisites;   // Overrides the editor to ignore feature prerequisites for the chest, so that the chest can spawn the special coin

    // Debug variable to enable guaranteed coin spawn
    private static List<string> s_debug_guaranteed_coin_rewards = new List<string>();

    // Universal identifier name for this chest reward type
    private string LEANPLUM_VARIABLE_IDENTIFIER_TYPE = "Coin";

    #region Properties
    public override string Identifier
    {
        // The identifier is the coin group id itself, so two components with the same group id
        // share one debug toggle entry.
        get { return m_coin_group_id; }
    }
    public override string VariableIdentifier
    {
        // For example a group id of "Clover" gives the variable identifier "Coin.Clover".
        get { return string.Format("{0}.{1}", LEANPLUM_VARIABLE_IDENTIFIER_TYPE, m_coin_group_id); }
    }

    public override bool IsAvailable
    {
        get
        {
            // Override option for general conditioning scenarios
            // +Note: I also added this for checking "Fortune Coins" on the Mystic Mule Town. Given previously used prefab had its machine disabled, and now we're grabbing from MachineProxy w/ the correct machine
            //        (in this case, Town) still enabled, "are_feature_prerequisites_met" always returned false.
            if (m_ignore_feature_prerequisites || m_guaranteed) { return true; }

            // Retrieves the feature prerequisites of the special coin prefab
            return FeaturePrerequisite.are_feature_prerequisites_met(MachineProxy.CurrentMachine.get_coin_prefab_from_type(m_coin_group_id));
        }
    }

    public override int NumToSpawn
    {
        // The int overload of Random.Range excludes its upper bound, hence the +1; with min 1 and
        // max 5 this yields 1 to 5 inclusive.
        get { return Random.Range(m_spawn_num_range_min, m_spawn_num_range_max + 1); }
    }

    public override string DisplayName
    {
        get
        {
            ItemCollectable coin = get_coin_collectable();
            string display_name = coin != null ? coin.DisplayName : "Special Coin";
            // Pluralising depends on the configured minimum, not the rolled amount, so a 1 to 5
            // range always shows the singular name.
            if (m_spawn_num_range_min > 1)
            {
                display_name += "s";
            }
            return display_name;
        }
    }
    #endregion

    #region Public Methods
    // Retrieves the first item collectable component from the prefab object
    private ItemCollectable get_coin_collectable()
    {
        GameObject prefab = MachineProxy.CurrentMachine.get_coin_prefab_from_type(m_coin_group_id);
        // A machine without a prefab for this group id gives null, which DisplayName replaces with
        // a fallback and generate_new_reward stores as is.
        if (prefab != null)
        {
            return prefab.GetComponent<ItemCollectable>();
        }
        return null;
    }

    public override void generate_new_reward()
    {
        // Save collectable reference with prefab component retrieval function
        // +Note: If I want to update this for StandardCoins, then we'd have to modify "CommonCoinUtil" or figure out another way to go about it.
        m_current_reward_item = get_coin_collectable();
    }
    #endregion

    #region Debug Functionality
    public override void debug_toggle_guaranteed_reward_type(string identifier)
    {
        // Toggling adds the id when absent and removes it when present, so the list never holds
        // the same id twice.
        if (!s_debug_guaranteed_coin_rewards.Contains(identifier))
            s_debug_guaranteed_coin_rewards.Add(identifier);
        else
            s_debug_guaranteed_coin_rewards.Remove(identifier);
    }

    public override bool debug_is_reward_type_guaranteed_spawn_enabled(string identifier)
    {
        return s_debug_guaranteed_coin_rewards.Contains(identifier);
    }

    // Clears guaranteed coin spawn when we win a prize from a dead chest
    // The alt function is needed because chests use s_debug_guaranteed rewards as declared above
    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_clear_guaranteed_rewards()
    {
        // Compiled out unless DEBUG or UNITY_EDITOR is defined.
        s_debug_guaranteed_coin_rewards.Clear();
    }
    #endregion
}
