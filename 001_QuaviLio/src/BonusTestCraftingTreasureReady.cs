/*
 * Sets up the crafting treasure toast from A/B variables and shows it, once its cooldown has
 * expired and crafting is unlocked, when either a chest purchase is available or the boost of the
 * day is not ready yet can be afforded.
 */
using UnityEngine;
using System.Collections.Generic;

public class BonusTestCraftingTreasureReady : BonusTest
{
	protected override void Awake()
	{
		Duration = ABVariables.TOAST_CRAFTING_TREASURE_READY_DURATION.Value;
		DisplayCooldown = ABVariables.TOAST_CRAFTING_TREASURE_READY_DISPLAY_COOLDOWN.Value;
		Priority = ABVariables.TOAST_CRAFTING_TREASURE_READY_PRIORITY.Value;
		LastDisplayCountValue = -DisplayCooldown;
		m_show_conditionals = this.generate_show_conditionals();
	}

	public override List<ShowConditionalInfo> generate_show_conditionals()
	{
		return new List<ShowConditionalInfo>()
		{
			new ShowConditionalInfo
			(
				"Cooldown Expired",
				"IsCooldownExpired",
				() =>
				{
					return !IsCooldownExpired ? (bool?)false : null;
				}
			),
			new ShowConditionalInfo
			(
				"Crafting System Unlocked",
				"CraftingManager.Instance.IsUnlocked",
				() =>
				{
					return !CraftingManager.Instance.IsUnlocked ? (bool?)false : null;
				}
			),
			new ShowConditionalInfo
			(
				"Crafting Purchase Available",
				"CraftingChestManager.Instance.IsPurchaseAvailable OR (ABVariables.CRAFTING_OPTIMIZATION_BOOST_READY.Value(\"CraftingManager.OptimizationBoostReady\") == false AND CraftingManager.BoostOfTheDay.Cost.can_purchase)",
				() =>
				{
					// If the boost is ready or cannot be bought, the chest decides, and having no
					// purchase available blocks the toast. Otherwise the boost is not ready but
					// affordable, so null passes without checking the chests.
					if (CraftingManager.Instance.OptimizationBoostReady || !CraftingManager.BoostOfTheDay.Cost.can_purchase())
					{
						return !CraftingChestManager.Instance.IsPurchaseAvailable ? (bool?)false : null;
					}
					return null;
				}
			)
		};
	}
}
