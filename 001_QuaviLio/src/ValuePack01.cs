/*
 * Defines an always-enabled offer pack whose activation also waits for a computed date. That date
 * is a cooldown after the last expired pack, or after the current pack's scheduled end, and is
 * moved to the end of a themed sale if the pack's window would overlap a seasonal sale.
 */
using UnityEngine;
using System;

public class ValuePack01 : OfferPackBase
{
	public ValuePack01()
		{
		}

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
		get { 
			return new string[]{
				string.Format("Convert Req Met: {0}", IsConversionRequirementMet ? "T" : "F"),
			};}
		}
	private bool IsActivationRequirementDateMet
		{
		// An unset next date is the minimum DateTime, so this check passes whenever
		// NextActivationDate returns a default value.
		get { return (GCDateTime.Now >= NextActivationDate); }
		}
	public override DateTime NextActivationDate
		{
		get
			{
			if (!IsReadyRequirementMet)
				return new DateTime();

			if (m_debug_next_activation != new DateTime())
				return m_debug_next_activation;

			OfferPackBase last_expired_pack = MonoBehaviourSingleton<OfferPackManager>.Instance.LastExpiredPack;
			if (last_expired_pack == null)
				return new DateTime();
			DateTime date = last_expired_pack.ExpireDate == new DateTime() 
				? last_expired_pack.ExpireDate : last_expired_pack.ExpireDate;

			// A current pack takes precedence: its scheduled end (start plus its duration) is
			// used, or now if its timer has already run out.
			if (MonoBehaviourSingleton<OfferPackManager>.Instance.CurrentPack != null)
				{
				last_expired_pack = MonoBehaviourSingleton<OfferPackManager>.Instance.CurrentPack;
				date = last_expired_pack.IsTimerExpired ? GCDateTime.Now : last_expired_pack.StartDate.Add(last_expired_pack.DefaultDuration);
				}
			DateTime activate = date.AddHours(ABVariables.ONBOARDING_CYCLE_COOLDOWN.Value);
			DateTime end = activate.Add(DefaultDuration);
			if (MonoBehaviourSingleton<ShopSaleManager>.Instance.is_during_seasonal_sale(activate, end))
				{
				activate = MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleEndDate;
				}

			return activate;
			}
		}
}
