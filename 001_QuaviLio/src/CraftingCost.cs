/*
 * Holds how many common, uncommon, rare and super-rare crafting items a chest costs, filled from a
 * four-element A/B array or given directly, and checks those counts against the player's current
 * amounts.
 */
using UnityEngine;

[System.Serializable]
public sealed class CraftingCost
{
	const int NUM_COST_TYPES = 4;  // this is the number of cost types on the AB

	public int Common;
	public int Uncommon;
	public int Rare;
	public int SuperRare;

	public CraftingCost() : this(0, 0, 0, 0) { }

	public CraftingCost(ABVariableArrayInt costs_variable)
	{
		int[] values_from_ab = costs_variable.Value;
	
		// A null array or one not exactly four long falls back to the default value; indices 0 to
		// 3 then map to common, uncommon, rare and super rare.
		if (values_from_ab == null || values_from_ab.Length != NUM_COST_TYPES)
		{
			values_from_ab = costs_variable.DefaultValue;
		}

		Common = values_from_ab[0];
		Uncommon = values_from_ab[1];
		Rare = values_from_ab[2];
		SuperRare = values_from_ab[3];
	}

	public CraftingCost(int common, int uncommon, int rare, int super_rare)
	{
		Common = common;
		Uncommon = uncommon;
		Rare = rare;
		SuperRare = super_rare;
	}

	/// <summary>
	/// Every one of the four amounts must be at least its cost; e.g. cost 5/2/0/0 with 5/1/9/9 held
	/// fails on uncommon. Special-event items are not checked.
	/// </summary>
	public bool can_purchase()
	{
		PlayerResourceManager manager = MonoBehaviourSingleton<PlayerResourceManager>.Instance;
		return (manager.get_amount(PlayerResourceType.CraftingItemCommon) >= Common)
			&& (manager.get_amount(PlayerResourceType.CraftingItemUncommon) >= Uncommon)
			&& (manager.get_amount(PlayerResourceType.CraftingItemRare) >= Rare)
			&& (manager.get_amount(PlayerResourceType.CraftingItemSuperRare) >= SuperRare);
	}
}
