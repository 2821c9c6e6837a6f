/*
 * Sets the boost-of-the-day toast from A/B variables and allows it only when its cooldown has
 * expired, crafting is unlocked, the optimization boost is ready and the boost's cost can be paid.
 * The first check that returns false stops conditions_are_met.
 */
using UnityEngine;
using System.Collections.Generic;

public class BonusTestCraftingBoostReady : BonusTest
{
	protected override void Awake()
	{
		Duration = ABVariables.TOAST_CRAFTING_BOOST_READY_DURATION.Value;
		DisplayCooldown = ABVariables.TOAST_CRAFTING_BOOST_READY_DISPLAY_COOLDOWN.Value;
		Priority = ABVariables.TOAST_CRAFTING_BOOST_READY_PRIORITY.Value;
		// Set after DisplayCooldown, because this negated value is what makes the toast eligible
		// right away.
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
				"Boost of Day Toast Enabled",
				"ABVariables.CRAFTING_OPTIMIZATION_BOOST_READY.Value (\"CraftingManager.OptimizationBoostReady\")",
				() =>
				{
					// This reads CraftingManager.Instance.OptimizationBoostReady directly; the
					// detail string above only describes the check.
					return !CraftingManager.Instance.OptimizationBoostReady ? (bool?)false : null;
				}
			),
			new ShowConditionalInfo
			(
				"Can Afford Boost of Day",
				"CraftingManager.BoostOfTheDay.Cost.can_purchase",
				() =>
				{
					return !CraftingManager.BoostOfTheDay.Cost.can_purchase() ? (bool?)false : null;
				}
			)
		};
	}
}
