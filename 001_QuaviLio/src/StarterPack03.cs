/*
 * Third starter pack, offered only to players with no completed purchases. It is timed like the
 * second pack, from the first dependant pack's expiry plus a cooldown, and moved past an
 * overlapping themed sale. Activation starts the second discount. init advances a PostSecondCycle
 * player to PostThirdCycle once this pack's timer has expired.
 */
using System;

public class StarterPack03 : OfferPackBase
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

	private bool IsActivationRequirementDateMet
	{
		get { return GCDateTime.Now >= NextActivationDate; }
	}

	#endregion

	public override DateTime NextActivationDate
	{
		get
		{
			// Any completed purchase, or a pack that is not ready, returns default, which the
			// current time always reaches.
			if (!IsReadyRequirementMet || Statistics.PurchasesCompletedLifetime != 0)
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
			var updated_date = date.AddHours(ABVariables.ONBOARDING_CYCLE_COOLDOWN.Value);
			var duration = updated_date.Add(DefaultDuration);

			// If the planned run touches the themed window at either end, activation waits until
			// the themed sale ends.
			if(MonoBehaviourSingleton<ShopSaleManager>.Instance.is_during_seasonal_sale(updated_date, duration))
			{
				// if we're going to expire into a seasonal sale return the time the seasonal sale ends
				updated_date = MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleEndDate;
			}

			return updated_date;
		}
	}

	public override void activate()
	{
		base.activate();
		// Takes effect only from PostFirstCycle, which the first discount method sets.
		MonoBehaviourSingleton<ShopSaleManager>.Instance.try_to_activate_discount_sale2(DefaultDuration);
	}

	public override void init()
	{
		base.init();

		// While the timer is still running, onboarding is left as it is.
		if(!IsTimerExpired)
		{
			return;
		}

		if (MonoBehaviourSingleton<ShopSaleManager>.Instance.CurrentOnBoardState == ShopSaleManager.OnBoardingState.PostSecondCycle)
		{
			MonoBehaviourSingleton<ShopSaleManager>.Instance.CurrentOnBoardState = ShopSaleManager.OnBoardingState.PostThirdCycle;
		}
	}
}
