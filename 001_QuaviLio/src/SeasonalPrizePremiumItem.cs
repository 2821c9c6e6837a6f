/*
 * Premium item that spawns the active seasonal prize. Its price grows with a purchase count that
 * drops back to zero a configured number of hours after the first purchase of a run. init
 * registers a display string for the prize name, loads the counter and reset date, then refreshes
 * the cost and the name. Later phase changes refresh the name, and the save event writes both
 * values back. Video reward events are subscribed in init and removed in OnDestroy.
 */
using UnityEngine;

public class SeasonalPrizePremiumItem : PremiumItem
{
	public const string IDENTIFIER = "SeasonalPrize";

	private const string BOOSTS_SEASONAL_PRIZE_PURCHASE_COUNTER_SAVE_KEY = "Boosts.SeasonalPrizePurchaseCounter";
	private const string BOOSTS_SEASONAL_PRIZE_PURCHASE_RESET_DATE_SAVE_KEY = "Boosts.SeasonalPrizePurchaseResetDate";

	private System.DateTime m_last_purchase_reset_date;
	private int m_purchase_counter;
	private NamedValueString m_prize_name;

	public override int PremiumCurrencyBaseCost
	{
		get
		{
			// Reading the cost can change state: once the window from the stored date has passed,
			// this getter zeroes the counter. Example: with a 24-hour reset and a first purchase
			// at 09:00, reads from 09:00 the next day see a count of 0.
			if(m_last_purchase_reset_date.AddHours(ABVariables.SEASONAL_CONTENT_PURCHASE_RESET_TIME_IN_HOURS.Value) < GCDateTime.Now)
			{
				m_purchase_counter = 0;
			}

			// There is no cap here. Base 5, increment 2 and a counter of 3 give 11.
			int cost_with_increment = ABVariables.SEASONAL_CONTENT_PURCHASE_PREMIUM_COST_BASE.Value + (m_purchase_counter * ABVariables.SEASONAL_CONTENT_PURCHASE_INCREMENT.Value);
			return cost_with_increment;
		}
	}

	public override bool IsVideoAvailable
	{
		get { return SeasonalContentManager.Instance.IsSeasonalPrizeVideoEnabled && MonoBehaviourSingleton<IncentiveManager>.Instance.IsCachedVideoAvailable && MonoBehaviourSingleton<IncentivizedInfo>.Instance.placement_available(IncentVideoPlacement.SeasonalPrize); }
	}

	public override void init()
	{
		base.init();
		// The string is registered under a key built from m_identifier. It holds "Holiday" until
		// an active prize prefab supplies a name.
		m_prize_name = NamedValueRegistry.Root.set_string(string.Format("Boost.{0}.PrizeName", m_identifier), "Holiday");
		SeasonalContentManager.on_phase_changed_event += on_seasonal_content_phase_changed_listener;
		load();
		Main.on_before_save_event += on_before_save_listener;
		update_cost();
		update_prize_name();
		IncentiveRewardSeasonalPrize.on_video_complete_event += on_video_complete_listener;
		IncentiveRewardSeasonalPrize.on_video_failed_event += on_video_failed_listener;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		SeasonalContentManager.on_phase_changed_event -= on_seasonal_content_phase_changed_listener;
		Main.on_before_save_event -= on_before_save_listener;
		IncentiveRewardSeasonalPrize.on_video_complete_event -= on_video_complete_listener;
		IncentiveRewardSeasonalPrize.on_video_failed_event -= on_video_failed_listener;
	}

	private void update_prize_name()
	{
		ItemCollectable seasonal_prize_prefab = MonoBehaviourSingleton<SeasonalPrizeManager>.Instance.get_active_seasonal_prize_prefab();
		// With no active prize prefab, the previous name is kept.
		if(seasonal_prize_prefab != null)
		{
			m_prize_name.set_value(seasonal_prize_prefab.DisplayName);
		}
	}

	private void on_seasonal_content_phase_changed_listener()
	{
		update_prize_name();
	}

	/// <summary>
	/// Unlike the expiry check, this restarts pricing without touching the stored reset date.
	/// </summary>
	public void reset_purchase_counter()
	{
		m_purchase_counter = 0;
		update_cost();
	}

	public override void purchase_completed()
	{
		// Only a purchase made while the counter is zero stamps the date. The window therefore
		// runs from the start of a run, not from the latest purchase.
		if(m_purchase_counter == 0)
			m_last_purchase_reset_date = GCDateTime.Now;
		
		m_purchase_counter++;
		update_cost();
	}

	public override void apply_effects()
	{
		MonoBehaviourSingleton<SeasonalPrizeManager>.Instance.spawn_seasonal_prize();
		ActivationsLifetime++;
	}

	private void load()
	{
		m_purchase_counter = SaveSystemHelper.get_int(BOOSTS_SEASONAL_PRIZE_PURCHASE_COUNTER_SAVE_KEY, 0);
		// If no date is stored, the default fallback lies far in the past. The first cost read
		// then clears any loaded counter.
		m_last_purchase_reset_date = SaveSystemHelper.get_date(BOOSTS_SEASONAL_PRIZE_PURCHASE_RESET_DATE_SAVE_KEY, default(System.DateTime));
	}

	private void save()
	{
		SaveSystemHelper.set_int(BOOSTS_SEASONAL_PRIZE_PURCHASE_COUNTER_SAVE_KEY, m_purchase_counter);
		SaveSystemHelper.set_date(BOOSTS_SEASONAL_PRIZE_PURCHASE_RESET_DATE_SAVE_KEY, m_last_purchase_reset_date);
	}

	private void on_before_save_listener()
	{
		save();
	}
}
