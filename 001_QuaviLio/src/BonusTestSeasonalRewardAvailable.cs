/*
 * Shows the seasonal-reward toast while a seasonal bundle is active and the current seasonal
 * content has a reward to claim. Awake builds the three checks; each returns false to veto and
 * null to abstain.
 */
using LitJson;

public class BonusTestSeasonalRewardAvailable : BonusTest
{
	// PUBLIC MEMBERS

	// PRIVATE MEMBERS

	// -------------------------------------------
	// INITIALIZATION
	// -------------------------------------------
	#region INITIALIZATION

	public override System.Collections.Generic.List<ShowConditionalInfo> generate_show_conditionals()
	{
		System.Collections.Generic.List<ShowConditionalInfo> ret_val = new System.Collections.Generic.List<ShowConditionalInfo>{
			new BonusTest.ShowConditionalInfo("Cooldown Expired", "IsCooldownExpired", () => { return IsCooldownExpired ? default(bool?) : false; }),
			new BonusTest.ShowConditionalInfo("Seasonal Event Active", "SeasonalContentManager.Instance.ActiveAssetBundle != AssetBundleType.Invalid", () => { return SeasonalContentManager.Instance.ActiveAssetBundle == AssetBundleType.Invalid ? false : default(bool?); }),
			new BonusTest.ShowConditionalInfo("Pending Seasonal Reward", "SeasonalContentManager.Instance.CurrentSeasonalContent != null AND CurrentSeasonalContent.HasClaimableReward",
				() => {
					SeasonalContentBase seasonalContent = SeasonalContentManager.Instance.CurrentSeasonalContent;
					// Checks for null before reading HasClaimableReward, so having no current
					// seasonal content blocks the toast instead of throwing.
					return (seasonalContent == null || !seasonalContent.HasClaimableReward) ? false : default(bool?);
				}
			)
		};

		return ret_val;
	}

	protected override void Awake()
	{
		// Only the marker and the checks are set here. DisplayCooldown is used as it stands,
		// because this Awake does not assign it.
		LastDisplayCountValue = -DisplayCooldown;

		m_show_conditionals = generate_show_conditionals();
	}
	#endregion INITIALIZATION
}
