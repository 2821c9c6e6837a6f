/*
 * Defines an offer pack that runs only inside a weekend window from a Friday hour to a Monday
 * hour. It skips the first weekend of the month and any weekend that overlaps a seasonal sale. Its
 * duration is the time left in that window, measured from its start date and cached in a field
 * that init and activate refresh.
 */
using UnityEngine;
using System;

public class WeekendPack : OfferPackBase
{
	/// <summary>
	/// These are the window bounds, as hours, passed to the weekend helpers; they are serialized so
	/// each instance can set them.
	/// </summary>
	[SerializeField] private float m_requirement_friday_minimum_hour = 17;
	[SerializeField] private float m_requirement_monday_maximum_hour = 6;
	private TimeSpan m_time_left_in_weekend = TimeSpan.Zero;

	public WeekendPack()
		{
		}

	public override bool IsActivationRequirementMet
		{
		get
			{
			DateTime end_of_weekend = get_end_of_current_or_next_weekend(GCDateTime.Now, m_requirement_monday_maximum_hour);

			return base.IsActivationRequirementMet 
				&& is_weekend(GCDateTime.Now, m_requirement_friday_minimum_hour, m_requirement_monday_maximum_hour)
				&& !MonoBehaviourSingleton<ShopSaleManager>.Instance.is_during_seasonal_sale(GCDateTime.Now, end_of_weekend)
				&& !is_first_weekend_of_month(GCDateTime.Now, m_requirement_friday_minimum_hour, m_requirement_monday_maximum_hour)
				;
			}
		}
	public override string[] RequirementsDebugInfo
		{
		get
			{
			DateTime end_of_weekend = get_end_of_current_or_next_weekend(GCDateTime.Now, m_requirement_monday_maximum_hour);

			return new string[]{
				string.Format("IsWeekend: {0}", is_weekend(GCDateTime.Now, m_requirement_friday_minimum_hour, m_requirement_monday_maximum_hour) ? "T" : "F"),
				string.Format("NoThemeSale: {0}", !MonoBehaviourSingleton<ShopSaleManager>.Instance.is_during_seasonal_sale(
					GCDateTime.Now, end_of_weekend) ? "T" : "F"),
				string.Format("Not 1st Weekend: {0}", !is_first_weekend_of_month(
					GCDateTime.Now, m_requirement_friday_minimum_hour, m_requirement_monday_maximum_hour) ? "T" : "F"),
				};
			}
		}
	public override TimeSpan DefaultDuration
		{
		get
			{
			// While waiting for activation the pack reports zero duration; otherwise it reports
			// the cached weekend remainder computed at init or activate.
			if (IsWaitingForActivation)
				return TimeSpan.Zero;
			else
				return m_time_left_in_weekend;
			}
		}
	public override DateTime NextActivationDate
		{
		get
			{
			DateTime friday_kickoff_time = get_start_of_next_weekend(GCDateTime.Now, m_requirement_friday_minimum_hour);
			DateTime end_of_weekend = get_end_of_current_or_next_weekend(friday_kickoff_time, m_requirement_monday_maximum_hour);

			// Activation is scheduled for the next Friday kickoff only if that weekend is neither
			// a seasonal-sale weekend nor the month's first; otherwise the default DateTime means
			// there is no date.
			if (IsReadyRequirementMet
				&& !MonoBehaviourSingleton<ShopSaleManager>.Instance.is_during_seasonal_sale(friday_kickoff_time, end_of_weekend)
				&& !is_first_weekend_of_month(friday_kickoff_time, m_requirement_friday_minimum_hour, m_requirement_monday_maximum_hour)
				)
				return friday_kickoff_time;

			return new DateTime();
			}
		}

	public override void init()
		{
		base.init();

		// A pack left active with an expired timer is reset before the remaining time is
		// recomputed from StartDate.
		if (!IsWaitingForActivation && IsTimerExpired)
			reset();

		m_time_left_in_weekend = get_time_left_in_weekend(StartDate, m_requirement_friday_minimum_hour, m_requirement_monday_maximum_hour);
		}
	public override void activate()
		{
		base.activate();
		m_time_left_in_weekend = get_time_left_in_weekend(StartDate, m_requirement_friday_minimum_hour, m_requirement_monday_maximum_hour);
		}
	public override void deactivate()
		{
		base.deactivate();
		reset();
		}
}
