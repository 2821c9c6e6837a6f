/*
 * Sets this toast's timing and priority from A/B variables in Awake, and allows it only on the
 * vanilla platform, once its cooldown has expired and while the machine-two notification is
 * visible. Each check returns false to block the toast or null to pass it on to the next check.
 */
using UnityEngine;
using System.Collections.Generic;

public class BonusTestChipDozerUnlock : BonusTest
{
	protected override void Awake()
	{
		Duration = ABVariables.TOAST_CHIP_DOZER_UNLOCK_DURATION.Value;
		DisplayCooldown = ABVariables.TOAST_CHIP_DOZER_UNLOCK_DISPLAY_COOLDOWN.Value;
		Priority = ABVariables.TOAST_CHIP_DOZER_UNLOCK_PRIORITY.Value;
		// This starts the toast outside its cooldown, so DisplayCooldown must be assigned first:
		// with a cooldown of 3 and ToastCounter at 0, 0 - (-3) = 3 >= 3.
		LastDisplayCountValue = -DisplayCooldown;
		m_show_conditionals = this.generate_show_conditionals();
	}

	public override List<ShowConditionalInfo> generate_show_conditionals()
	{
		return new List<ShowConditionalInfo>()
		{
			new ShowConditionalInfo
			(
				"Is Vanilla",
				"Platforms.IsVanilla",
				() =>
				{
					return !Platforms.IsVanilla ? (bool?)false : null;
				}
			),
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
				"New Machine Unlocked",
				"MenuNotifications.Instance.IsMachineTwoNotificationVisible",
				() =>
				{
					return !MenuNotifications.Instance.IsMachineTwoNotificationVisible ? (bool?)false : null;
				}
			)
		};
	}
}
