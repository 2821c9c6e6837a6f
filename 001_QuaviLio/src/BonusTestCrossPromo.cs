/*
 * Sets up the cross-promo toast from A/B variables and allows it once its cooldown has expired, a
 * promo is available and no crafting event is in its Active phase.
 */
using UnityEngine;
using System.Collections.Generic;

public class BonusTestCrossPromo : BonusTest
{
	protected override void Awake()
	{
		Duration = ABVariables.TOAST_CROSS_PROMO_DURATION.Value;
		DisplayCooldown = ABVariables.TOAST_CROSS_PROMO_DISPLAY_COOLDOWN.Value;
		Priority = ABVariables.TOAST_CROSS_PROMO_PRIORITY.Value;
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
				"Promo Available",
				"CrossPromoManager.Instance.is_promo_available",
				() =>
				{
					// This is reached only when the cooldown check returned null; the manager is
					// reached through the generic Singleton accessor.
					return !Singleton<CrossPromoManager>.Instance.is_promo_available() ? (bool?)false : null;
				}
			),
			new ShowConditionalInfo
			(
				"Crafting Event Active",
				"CraftingEventManager.Instance.CurrentPhase == EventContentManager.EventContentPhase.Active",
				() =>
				{
					// This check is inverted compared with the others: the Active phase blocks the
					// toast, and every other phase passes it on.
					return (CraftingEventManager.Instance.CurrentPhase == EventContentManager.EventContentPhase.Active) ? (bool?)false : null;
				}
			)
		};
	}
}
