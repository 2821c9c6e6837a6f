/*
 * Decides when to offer the giant-coin video toast and keeps a saved flag recording whether it has
 * been shown once. Awake reads timing from A/B variables, loads the flag and then builds the
 * checks. Most checks return false to block and null to abstain. The onboarding check instead
 * returns true while video onboarding is enabled and the flag is unset. is_force_show_active tests
 * the same condition, and bonus_shown sets and saves the flag so that condition stops holding.
 */
using LitJson;
using System.Collections.Generic;

public class BonusTestGiantCoinVideo : BonusTest
{
	// CONST MEMBERS
	// when this is set to true we'll cache to the save system so we don't do the ftue
	// more than once
	private const string HAS_DISPLAYED_ONCE_SAVE_KEY = "BonusTestGiantCoinVideo.DisplayedOnce";

	// PRIVATE MEMBERS

	private bool m_has_displayed_once;

	// -------------------------------------------
	// INITIALIZATION
	// -------------------------------------------
	#region INITIALIZATION

	protected override void Awake()
	{
		Duration = ABVariables.TOAST_GIANT_COIN_VIDEO_DURATION.Value;
		DisplayCooldown = ABVariables.TOAST_GIANT_COIN_VIDEO_DISPLAY_COOLDOWN.Value;
		Priority = ABVariables.TOAST_GIANT_COIN_VIDEO_PRIORITY.Value;

		LastDisplayCountValue = -DisplayCooldown;

		// Loaded before the checks are built. With no saved value the default is false, so a new
		// install counts as never shown.
		m_has_displayed_once = SaveSystem.get_bool(HAS_DISPLAYED_ONCE_SAVE_KEY, false);

		m_show_conditionals = generate_show_conditionals();
	}

	public override System.Collections.Generic.List<ShowConditionalInfo> generate_show_conditionals()
	{
		// The onboarding entry is the only check here that can return true. Every other entry can
		// only veto or abstain.
		System.Collections.Generic.List<ShowConditionalInfo> ret_val = new System.Collections.Generic.List<ShowConditionalInfo>{
			new BonusTest.ShowConditionalInfo("Has Internet", "NetworkStateManager.isConnected", () => { return NetworkStateManager.isConnected ? default(bool?) : false; }),
			new BonusTest.ShowConditionalInfo("Video Cached", "IncentiveManager.Instance.IsCachedVideoAvailable", () => { return IncentiveManager.Instance.IsCachedVideoAvailable ? default(bool?) : false; }),
			new BonusTest.ShowConditionalInfo("FTUE Display Enabled", "IncentiveManager.Instance.IsVideoOnboardingEnabled AND m_has_displayed_once == false - WILL FORCE SHOW IF THIS IS TRUE",
				() => { return IncentiveManager.Instance.IsVideoOnboardingEnabled && !m_has_displayed_once ? true : default(bool?); }
			),
			new BonusTest.ShowConditionalInfo("Cooldown Expired",
				"IsCooldownExpired",
				() => { return IsCooldownExpired ? default(bool?) : false; }
			),
			new BonusTest.ShowConditionalInfo("Toast Placement Available", "IncentivizedInfo.Instance.placement_available(IncentVideoPlacement.Toast)", () => { return IncentivizedInfo.Instance.placement_available(IncentVideoPlacement.Toast) ? default(bool?) : false; }),
			new BonusTest.ShowConditionalInfo("Min Items on Field", "(num_prizes + num_puzzles + num_coins) > ABVariables.TOAST_GIANT_COIN_MIN_ITEMS.Value (\"Toast.GiantCoin.MinItems\")",
				() => {
					int num_prizes = ItemStorage.Instance.count_items("Prize", null, null);
					int num_puzzles = ItemStorage.Instance.count_items("Puzzle", null, null);
					int num_coins = ItemStorage.Instance.NumCoinsOnBoard;
					// Uses the same board rule as the plain giant-coin toast: prizes, puzzles and
					// coins together must exceed TOAST_GIANT_COIN_MIN_ITEMS.
					return(num_prizes + num_puzzles + num_coins) <= ABVariables.TOAST_GIANT_COIN_MIN_ITEMS.Value ? false : default(bool?);
				}
			)
		};

		return ret_val;
	}

	public override bool is_force_show_active()
	{
		// Must stay in step with the onboarding check above, which tests exactly these two values.
		return IncentiveManager.Instance.IsVideoOnboardingEnabled && !m_has_displayed_once;
	}

	public override void bonus_shown()
	{
		// Setting the field in memory makes the onboarding check and is_force_show_active stop
		// returning true at once, without waiting for a reload from the save.
		m_has_displayed_once = true;
		SaveSystem.set_bool(HAS_DISPLAYED_ONCE_SAVE_KEY, m_has_displayed_once);
	}
	#endregion INITIALIZATION
}
