/*
 * Sets up the crafting event preview toast from A/B variables and allows it only when its cooldown
 * has expired, crafting is unlocked, the current crafting event is in its Preview phase and that
 * event's asset bundle has been downloaded. Each check returns false to block or null to pass, so
 * all four must pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class BonusTestCraftingEventPreview : BonusTest
{
	protected override void Awake()
	{
		Duration = ABVariables.TOAST_CRAFTING_EVENT_PREVIEW_DURATION.Value;
		DisplayCooldown = ABVariables.TOAST_CRAFTING_EVENT_PREVIEW_DISPLAY_COOLDOWN.Value;
		Priority = ABVariables.TOAST_CRAFTING_EVENT_PREVIEW_PRIORITY.Value;
		// The start is negative: a cooldown of 2 gives -2, and with ToastCounter at 0 the gap of 2
		// meets the cooldown at once.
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
				"Crafting Event Preview",
				"CraftingEventManager.Instance.CurrentPhase == EventContentManager.EventContentPhase.Preview",
				() =>
				{
					// Any phase other than Preview, including Active, blocks the toast.
					return (CraftingEventManager.Instance.CurrentPhase != EventContentManager.EventContentPhase.Preview) ? (bool?)false : null;
				}
			),
			new ShowConditionalInfo
			(
				"Crafting Event DLC",
				"CraftingEventManager.Instance.IsCurrentAssetBundleDownloaded",
				() =>
				{
					return !CraftingEventManager.Instance.IsCurrentAssetBundleDownloaded ? (bool?)false : null;
				}
			)
		};
	}
}
