/*
 * Defines the impulse toast's metrics labels and a check list that blocks it unconditionally.
 */
using LitJson;

public class BonusTestImpulse : BonusTest
{
	// PUBLIC MEMBERS

	public override string MetricsIdentifier
	{
		get
		{
			string ret_val = "DDSaveToaster"; // currently there's only one impulse prompt so we're just hard-coding it in
			return ret_val;
		}
	}

	public override string MetricsModifier
	{
		get
		{
			// Falls back to the literal text "Null" when no item is set, instead of dereferencing
			// the missing item.
			string ret_val = ImpulseSavePremiumItem.ItemToSave == null ? "Null" : ImpulseSavePremiumItem.ItemToSave.SystemID;
			return ret_val;
		}
	}

	// PRIVATE MEMBERS

	// -------------------------------------------
	// INITIALIZATION
	// -------------------------------------------
	#region INITIALIZATION

	public override System.Collections.Generic.List<ShowConditionalInfo> generate_show_conditionals()
	{
		// The only check returns false on every call, so none of the state around it can clear
		// this veto.
		System.Collections.Generic.List<ShowConditionalInfo> ret_val = new System.Collections.Generic.List<ShowConditionalInfo>{
			new BonusTest.ShowConditionalInfo("NEVER SHOW", "Impulse Save Toast is currently disabled.", () => { return false; })
		};

		return ret_val;
	}
	#endregion INITIALIZATION
}
