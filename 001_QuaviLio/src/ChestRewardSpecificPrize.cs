using UnityEngine;

/// <summary>
/// This is effectively a chest reward for specific prizes (has nothing to do with generic prize chests). This allows us to easily add prizes to open chests that are not sourced from
/// generic prize sources. This doesn't use the collections manager to get a list of valid prizes, instead it picks a prefab member variable for each specific instance of this component
/// </summary>
public class ChestRewardSpecificPrize : ChestReward
{
    [SerializeField] private ItemCollectableID m_prize_id;

    #region Properties
    public override string Identifier
    {
        // The enum name serves as the identifier, so renaming an enum member changes it.
        get { return this.m_prize_id.ToString(); }
    }
    public override string DisplayName
    {
        // Falls back to "Prize" when the collections manager has no collectable for this id.
        get { ItemCollectable collectable = MonoBehaviourSingleton<CollectionsManager>.Instance.get_specific_prize(this.m_prize_id); if (collectable != null) { return collectable.DisplayName; } return "Prize"; }
    }
    #endregion

    #region Unity Lifecycle
    void Awake()
    {
    }
    #endregion

    #region Public Methods
    public override void generate_new_reward()
    {
        // May store null when the collections manager has no prize for this id.
        this.m_current_reward_item = MonoBehaviourSingleton<CollectionsManager>.Instance.get_specific_prize(this.m_prize_id);
    }
    #endregion

    #region Debug Functionality
    public override void debug_toggle_guaranteed_reward_type(string allowed_reward_type)
    {
    }

    /// <summary>
    /// Always true, so this reward type reports a guaranteed spawn whatever identifier is passed.
    /// </summary>
    public override bool debug_is_reward_type_guaranteed_spawn_enabled(string reward_type)
    {
        return true;
    }
    #endregion
}
