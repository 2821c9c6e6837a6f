/*
 * Gates the special-offer toast on the cooldown, an active offer pack or sale, and the
 * crafting-event phase. It also publishes the offer's display name through a named string value.
 * Awake registers that value, loads timing from A/B variables and builds the checks. bonus_shown
 * then overwrites the name each time the toast is shown.
 */
using LitJson;

public class BonusTestSpecialOffer : BonusTest
{
	// PUBLIC MEMBERS

	// PRIVATE MEMBERS

	private NamedValueString m_special_offer_name;

	// -------------------------------------------
	// INITIALIZATION
	// -------------------------------------------
	#region INITIALIZATION

	protected override void Awake()
	{
		// Registers "Toast.SpecialOffer.Name" with "Welcome Pack" as its value until bonus_shown
		// replaces it.
		m_special_offer_name = NamedValueRegistry.Root.set_string("Toast.SpecialOffer.Name", "Welcome Pack");

		Duration = ABVariables.TOAST_SPECIAL_OFFER_DURATION.Value;
		DisplayCooldown = ABVariables.TOAST_SPECIAL_OFFER_DISPLAY_COOLDOWN.Value;
		Priority = ABVariables.TOAST_SPECIAL_OFFER_PRIORITY.Value;

		LastDisplayCountValue = -DisplayCooldown;

		m_show_conditionals = generate_show_conditionals();
	}

	public override System.Collections.Generic.List<ShowConditionalInfo> generate_show_conditionals()
	{
		// The shop check passes if either an offer pack is active or a sale is on. The crafting
		// check returns false while the crafting phase is Active, so the toast is blocked during
		// an active crafting event.
		System.Collections.Generic.List<ShowConditionalInfo> ret_val = new System.Collections.Generic.List<ShowConditionalInfo>{
			new BonusTest.ShowConditionalInfo("Cooldown Expired", "IsCooldownExpired", () => { return IsCooldownExpired ? default(bool?) : false; }),
			new BonusTest.ShowConditionalInfo("Shop Event Active", "OfferPackManager.Instance.IsOfferActive OR ShopManager.Instance.IsSaleEnabled",
				() => { return !OfferPackManager.Instance.IsOfferActive && !ShopManager.Instance.IsSaleEnabled ? false : default(bool?); }
			),
			new BonusTest.ShowConditionalInfo("Crafting Event Active", "CraftingEventManager.Instance.CurrentPhase == EventContentManager.EventContentPhase.Active",
				() => { return CraftingEventManager.Instance.CurrentPhase == EventContentManager.EventContentPhase.Active ? false : default(bool?); }
			)
		};

		return ret_val;
	}

	public override void bonus_shown()
	{
		// Uses the current pack's title when a pack exists, and otherwise the text "Sale!".
		if (OfferPackManager.Instance.CurrentPack != null)
		{
			m_special_offer_name.set_value(OfferPackManager.Instance.CurrentPack.Title);
		}
		else
		{
			m_special_offer_name.set_value("Sale!");
		}
	}
	#endregion INITIALIZATION
}
