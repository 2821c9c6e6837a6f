/// <summary>
/// Dumb class to hold the loot table UI logic, I just wanted to move it out of the RewardedChestDialogUI so it wasn't so immense. You can rip this class later
/// and move it into a component that's responsible for it once I finish the System Tuner.
///
/// Honestly, it may even be better to allow this behavior to display loot tables of standard chests and slot the magic chests in under the RewardedChestDialogUI.
/// </summary>
public class RewardedChestLootTableUI
{
	/// <summary>
	/// Upper bound on loot table rows shown.
	/// </summary>
	private const int MAX_LOOT_TABLE_ROW_COUNT = 14;
	private NamedValueString[] m_reward_type_names;
	private NamedValueInt[] m_reward_type_weights;
	private NamedValueInt m_total_reward_count;
	private NamedValueInt m_reward_primary_currency_min;
	private NamedValueInt m_reward_primary_currency_max;
	private NamedValueInt m_reward_secondary_currency_min;
	private NamedValueInt m_reward_secondary_currency_max;
	private NamedValueString m_reward_title;

	// Constructor
	public RewardedChestLootTableUI(string named_value_prefix)
	{
		
	}

    /// <summary>
    /// Update the values each time chest loot generation occurs
    /// </summary>
    public void update_loot_table_values(Chest chest)
    {
	}
}
