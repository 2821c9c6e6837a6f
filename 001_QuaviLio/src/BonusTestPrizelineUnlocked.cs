/*
 * Shows the new-prizeline toast when the collections menu has a new badge and the unlocked prize's
 * collection belongs to the current machine or to the shared machine name. Awake sets only the
 * last-display marker and the check list.
 */
using LitJson;

public class BonusTestPrizelineUnlocked : BonusTest
{
	// PUBLIC MEMBERS

	// PRIVATE MEMBERS

	// -------------------------------------------
	// INITIALIZATION
	// -------------------------------------------
	#region INITIALIZATION

	protected override void Awake()
	{
		// This Awake assigns none of Duration, DisplayCooldown or Priority, so it negates whatever
		// DisplayCooldown holds at this point.
		LastDisplayCountValue = -DisplayCooldown;

		m_show_conditionals = generate_show_conditionals();
	}

	public override System.Collections.Generic.List<ShowConditionalInfo> generate_show_conditionals()
	{
		System.Collections.Generic.List<ShowConditionalInfo> ret_val = new System.Collections.Generic.List<ShowConditionalInfo>{
			new BonusTest.ShowConditionalInfo("Cooldown Expired", string.Empty, () => { return IsCooldownExpired ? default(bool?) : false; }),
			new BonusTest.ShowConditionalInfo("New Prizeline Unlocked",
				"CollectionsManagerUI.Instance.IsMenuScreenNewBadgeActive " +
					"AND CollectionsManagerUI.Instance.UnlockedPrizeName's collection.MachineName " +
						"IS \"Shared\" OR MachineProxy.CurrentMachineIdentifier",
				() => {
					// The lookup uses the name of the unlocked prize. If nothing matches, the
					// check below treats the result as a veto.
					Collection tmp_collection = CollectionsManager.Instance.find_collection_by_identifier(CollectionsManagerUI.Instance.UnlockedPrizeName);
					// Returns false in any of three cases: no collection is found, no new badge is
					// active, or the collection's machine is neither "Shared" nor the current
					// machine. Otherwise it returns null.
					return tmp_collection == null || !CollectionsManagerUI.Instance.IsMenuScreenNewBadgeActive ||
						(
							tmp_collection.MachineName != "Shared" &&
							tmp_collection.MachineName != MachineProxy.CurrentMachineIdentifier
						) ? false : default(bool?);
				}
			)
		};

		return ret_val;
	}
	#endregion INITIALIZATION
}
