/*
 * Prompts the player to spin the fortune wheel once the cooldown has expired, the wheel is
 * unlocked and a spin can be made. Awake loads duration, cooldown and priority from A/B variables,
 * sets the last-display marker and builds the checks. Each check returns false to veto and null to
 * abstain.
 */
using LitJson;

public class BonusTestSpinWheel : BonusTest
{
	// PUBLIC MEMBERS

	// PRIVATE MEMBERS

	// -------------------------------------------
	// INITIALIZATION
	// -------------------------------------------
	#region INITIALIZATION

	protected override void Awake()
	{
		Duration = ABVariables.TOAST_SPIN_WHEEL_DURATION.Value;
		DisplayCooldown = ABVariables.TOAST_SPIN_WHEEL_DISPLAY_COOLDOWN.Value;
		Priority = ABVariables.TOAST_SPIN_WHEEL_PRIORITY.Value;

		// Must come after DisplayCooldown is set; a cooldown of 3 starts the marker at -3.
		LastDisplayCountValue = -DisplayCooldown;

		m_show_conditionals = generate_show_conditionals();
	}

	public override System.Collections.Generic.List<ShowConditionalInfo> generate_show_conditionals()
	{
		// The spin check asks has_amount for one spin. It blocks only when the player has no spins
		// and also cannot watch a video for more.
		System.Collections.Generic.List<ShowConditionalInfo> ret_val = new System.Collections.Generic.List<ShowConditionalInfo>{
			new BonusTest.ShowConditionalInfo("Cooldown Expired", "IsCooldownExpired", () => { return IsCooldownExpired ? default(bool?) : false; }),
			new BonusTest.ShowConditionalInfo("Fortune Wheel Unlocked", "SpinWheelManager.Instance.IsUnlocked", () => { return SpinWheelManager.Instance.IsUnlocked ? default(bool?) : false; }),
			new BonusTest.ShowConditionalInfo("Can Spin Fortune Wheel", "PlayerResourceManager.Instance.has_amount(PlayerResourceType.SpinWheelSpins) OR SpinWheelManager.Instance.CanWatchVideoForSpins", 
				() => { return !PlayerResourceManager.Instance.has_amount(PlayerResourceType.SpinWheelSpins, 1) && !SpinWheelManager.Instance.CanWatchVideoForSpins ? false : default(bool?); }
			)
		};

		return ret_val;
	}
	#endregion INITIALIZATION
}
