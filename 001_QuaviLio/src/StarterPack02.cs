/*
 * Starter pack that activates once the current time reaches a date derived from the first
 * dependant pack's expiry plus a cooldown. That date moves to the themed sale's end if the pack's
 * run would overlap the sale. Activating it starts the first onboarding discount in
 * ShopSaleManager.
 */
using System;

public class StarterPack02 : OfferPackBase
{
	#region Properties

	public override bool IsEnabled
	{
		get { return true; }
	}

	public override bool IsActivationRequirementMet
	{
		get { return base.IsActivationRequirementMet && IsActivationRequirementDateMet; }
	}

    public override string[] RequirementsDebugInfo
    {
        get
        {
            return new string[]
			{
				string.Format("Convert Req Met: {0}", IsConversionRequirementMet ? "T" : "F"),
				string.Format("Date Req Met: {0}", IsActivationRequirementDateMet ? "T" : "F"),
			};
        }
    }

	private TimeSpan DaysInstalled
	{
		get { return GCDateTime.Now - TimeManager.InstallDate; }
	}

	private bool IsActivationRequirementDateMet
	{
		get { return GCDateTime.Now >= NextActivationDate; }
	}

	/// <summary>
	/// Returns default, which any current time reaches, when the pack is not ready or has no
	/// dependant pack; a debug date overrides the calculation.
	/// </summary>
	public override DateTime NextActivationDate
	{
		get
		{
			if (!IsReadyRequirementMet)
			{
				return default(DateTime);
			}

			if(m_debug_next_activation != default(DateTime))
			{
				return m_debug_next_activation;
			}
			// priority goes to starter pack 1
			if(FirstDependantPack == null)
			{
				return default(DateTime);
			}
			var date = FirstDependantPack.ExpireDate;
			// Cooldown hours are added to the expiry, so a 24-hour cooldown after a noon expiry
			// gives noon the next day. The run then spans DefaultDuration from that point.
			var updated_date = date.AddHours(ABVariables.ONBOARDING_CYCLE_COOLDOWN.Value);
			var duration = updated_date.Add(DefaultDuration);
			if(MonoBehaviourSingleton<ShopSaleManager>.Instance.is_during_seasonal_sale(updated_date, duration))
			{
				// if we're going to expire into a seasonal sale return the time the seasonal sale ends
				updated_date = MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleEndDate;
			}

			return updated_date;
		}
	}
	#endregion

	public override void activate()
	{
		base.activate();
		// Only a NewUser advances here; later activations leave onboarding unchanged.
		MonoBehaviourSingleton<ShopSaleManager>.Instance.try_to_activate_discount_sale1(DefaultDuration);
	}
}
