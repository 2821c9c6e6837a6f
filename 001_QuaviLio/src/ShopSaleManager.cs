/*
 * Tracks which shop sale is running and publishes it through named values. There are two kinds: a
 * themed sale configured by A/B variables, and a discount sale tied to onboarding, which moves
 * from NewUser through three cycles to Converted. init registers the values, loads saved state,
 * reads the theme and its dates, polls for the themed sale when the player is eligible, and
 * resumes an unexpired discount. Starter packs advance onboarding through the two discount
 * methods. A coroutine ends the discount once DiscountSaleEndDate passes, and any successful
 * purchase marks the player Converted. The state is saved before each game save.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ShopSaleManager : MonoBehaviourSingleton<ShopSaleManager>, INamedValueProvider
{
	#region Enums

	/// <summary>
	/// Saved as its int value, so reordering members changes what saved games load back.
	/// </summary>
	public enum OnBoardingState
	{
		NewUser,
		PostFirstCycle,
		PostSecondCycle,
		PostThirdCycle,
		Converted
	}

	/// <summary>
	/// Also saved as an int, so the member order is part of the save format.
	/// </summary>
	public enum ShopSaleType
	{
		None,
		Discount1,
		Discount2,
		Seasonal,
	}

	/// <summary>
	/// The int values are compared with the A/B theme number and the Shop.ThemeType named value, so
	/// January through December are 1 to 12.
	/// </summary>
	public enum ShopThemeType
	{
		Normal,
		January,
		February,
		March,
		April,
		May,
		June,
		July,
		August,
		September,
		October,
		November,
		December,
		TreeOfSaving, // 13, themes after the months
		PermanentCoins
	}
	#endregion

	#region Data Structures

	[Serializable]
	public class ShopThemeData
	{
		public ShopThemeType ShopThemeType = ShopThemeType.Normal;

		public string DisplayName = string.Empty;

		public UIOverrideSettings UISettings;
	}

	#endregion

	#region Events

	/// <summary>
	/// Raised whenever a discount sale starts, and when a themed sale first turns on or changes
	/// theme.
	/// </summary>
	public static event System.Action on_sale_enabled_event;

	#endregion

	#region Consts

	const string ONBOARDING_STATE_SAVE_KEY = "ShopSaleManager.OnBoardingState";
	const string ONBOARDING_DISCOUNT_SALE_END_DATE_SAVE_KEY = "ShopSaleManager.DiscountSaleEndDate";
	const string SALES_ENABLED_KEY = "SalesEnabled";
	const string CURRENT_SALE_TYPE_SAVE_KEY = "CurrentSaleType";
	/// <summary>
	/// Seconds between themed sale start checks in themed_sale_check_coroutine.
	/// </summary>
	const float SALE_START_CHECK_INTERVAL = 10f;

	#endregion

	#region Control Properties

	/// <summary>
	/// Set true in init unless automation overrides it; when false, try_to_activate_theme_sale
	/// resets the theme to Normal.
	/// </summary>
	public bool IsThemedSaleEnabled { get; set; }

	public ShopThemeType ThemedSaleShopType { get; set; }

	public DateTime ThemedSaleStartDate { get; set; }

	public DateTime ThemedSaleEndDate { get; set; }

	public DateTime DiscountSaleEndDate { get; set; }

	public ShopSaleType CurrentSaleType { get; private set; }

	public OnBoardingState CurrentOnBoardState
	{
		get { return m_onboard_state; }
		set { m_onboard_state = value; }
	}
	
	#endregion
	#region Status Properties

	public bool IsThemedSaleActive
	{
		get { return m_is_themed_sale_active.get_value(); }
	}

	public bool IsDiscountSaleActive
	{
		get { return m_is_discount_sale_active.get_value(); }
	}

	/// <summary>
	/// The debug flag is set only by the debug methods, whose calls compile away outside DEBUG or
	/// UNITY_EDITOR builds.
	/// </summary>
	public bool IsAnySaleActive
	{
		get { return IsThemedSaleActive || IsDiscountSaleActive || m_is_debug_sale_active; }
	}

	/// <summary>
	/// Looks the theme up by the published Shop.ThemeType value, which lags ThemedSaleShopType
	/// until try_to_activate_theme_sale publishes it; it is null when nothing matches.
	/// </summary>
	public ShopThemeData CurrentThemeData
	{
		get
		{
			return m_shop_theme_data.FirstOrDefault(x => (int)x.ShopThemeType == m_shop_theme.get_value());
		}
	}

	public string ShopSaleText
	{
		get { return m_shop_sale_text.get_value(); }
	}

	public string ThemedSaleDisplayName
	{
		get
		{
			var theme_data = m_shop_theme_data.FirstOrDefault(x => x.ShopThemeType == ThemedSaleShopType);
			return theme_data != null ? theme_data.DisplayName : "None";
		}
	}

	/// <summary>
	/// Null when m_shop_theme_data has no entry for ThemedSaleShopType, which is how
	/// is_themed_sale_available refuses to start.
	/// </summary>
	private ShopThemeData CurrentThemedSaleData
	{
		get
		{
			var theme_data = m_shop_theme_data.FirstOrDefault(x => x.ShopThemeType == ThemedSaleShopType);
			return theme_data;
		}
	}

	/// <summary>
	/// Uses the themed sale's end whenever that sale is active, even if a discount also runs; both
	/// results clamp at zero.
	/// </summary>
	public TimeSpan SaleTimeRemaining
	{
		get
		{
			// update the time remaining in this sale
			if (IsThemedSaleActive)
			{
				return get_time_left_in_seasonal_sale(GCDateTime.Now);
			}
			else
			{
				return get_time_left_in_discount_sale(GCDateTime.Now);
			}
		}
	}

	public string SaleTimeRemainingText
	{
		get
		{
			// Uses total hours, floored, so spans over a day do not wrap: 1 day 2 h 5 min 9 s
			// gives 26:05:09.
			return string.Format("{0:00}:{1:00}:{2:00}", Math.Floor(SaleTimeRemaining.TotalHours), SaleTimeRemaining.Minutes, SaleTimeRemaining.Seconds);
		}
	}

	#endregion

	#region Data
	// all possible themes
	[SerializeField]
	private List<ShopThemeData> m_shop_theme_data = new List<ShopThemeData>();

	/// <summary>
	/// Handles into the named value registry, set by register_named_values; the status properties
	/// read through them, so init must run first.
	/// </summary>
	private NamedValueBool m_is_themed_sale_active;
	private NamedValueBool m_is_discount_sale_active;
	private NamedValueInt m_shop_theme;
	private NamedValueString m_sale_time_remaining;
	private NamedValueString m_shop_sale_text;

	// on-boarding state
	OnBoardingState m_onboard_state = OnBoardingState.NewUser;

	// debug state
	private bool m_is_debug_sale_active;

	/// <summary>
	/// Repeating timer driven from Update; it stays null until init.
	/// </summary>
	Timer m_sale_timer;

	#endregion

	#region Methods

	public void init()
	{
		StopwatchHelper.Start(string.Empty);
		Main.on_before_save_event += on_before_save_listener;
		// ab and named values
		register_named_values();
		// timers
		m_sale_timer = new Timer();
		// Once a second this writes SaleTimeRemainingText into the
		// ShopSaleManager.SaleTimeRemaining named value.
		m_sale_timer.init_repeating_timer(1.0f, on_sale_timer_expired_listener);
		// events
		IAPManager.on_purchase_successful_event += on_iap_purchase_sucessful_listener;
		// load save data
		load();
		// set the initial value
		IsThemedSaleEnabled = true;

		// try to load the sale enabled if it's defined
		bool sales_enabled;
		// A SalesEnabled automation value, when present, replaces the default of true.
		if (Automation.Instance.game_specific_bool(SALES_ENABLED_KEY, out sales_enabled))
		{
			IsThemedSaleEnabled = sales_enabled;
		}

		// A theme number outside the enum, such as 99, falls back to Normal.
		if (Enum.IsDefined(typeof(ShopThemeType), ABVariables.THEMED_SALES_THEME.Value))
		{
			ThemedSaleShopType = (ShopThemeType)ABVariables.THEMED_SALES_THEME.Value;
		}
		else
		{
			ThemedSaleShopType = ShopThemeType.Normal;
		}

		// A second-cycle player whose discount ran out while the game was closed moves on here.
		// This must come before the eligibility check, which needs PostThirdCycle or Converted.
		if(CurrentOnBoardState == OnBoardingState.PostSecondCycle && GCDateTime.Now >= DiscountSaleEndDate)
		{
			CurrentOnBoardState = OnBoardingState.PostThirdCycle;
		}

		DateTime start = DateTime.MinValue;
		// A failed parse leaves DateTime.MinValue, which try_to_activate_theme_sale treats as
		// having no start date.
		if (!DateTime.TryParse(ABVariables.THEMED_SALES_START_DATE.Value, out start))
		{
		}
		ThemedSaleStartDate = start;

		DateTime end = DateTime.MinValue;
		// A failed parse gives MinValue, and no current time lies before it, so the themed sale
		// cannot activate.
		if (!DateTime.TryParse(ABVariables.THEMED_SALES_END_DATE.Value, out end))
		{
		}
		ThemedSaleEndDate = end;

		// This class starts the polling coroutine only here, so eligibility is judged once per
		// init.
		if (is_themed_sale_available())
		{
			StartCoroutine(themed_sale_check_coroutine());
		}

		// Resumes a saved discount sale if its end date is still ahead.
		activate_discount_sale();

		StopwatchHelper.Stop(string.Empty);
	}

	/// <summary>
	/// The sale text starts as SHOP_SALE_TEXT and the theme as 0, which is Normal.
	/// </summary>
	public void register_named_values()
	{
		m_sale_time_remaining = NamedValueRegistry.Root.set_string("ShopSaleManager.SaleTimeRemaining", string.Empty);
		m_shop_sale_text = NamedValueRegistry.Root.set_string("Shop.SaleText", ABVariables.SHOP_SALE_TEXT.Value);
		m_is_themed_sale_active = NamedValueRegistry.Root.set_bool("Shop.Sale.IsThemedSaleActive", false);
		m_shop_theme = NamedValueRegistry.Root.set_int("Shop.ThemeType", 0);
		m_is_discount_sale_active = NamedValueRegistry.Root.set_bool("Shop.Sale.IsDiscountSaleActive", false);
	}

	void on_sale_timer_expired_listener()
	{
		m_sale_time_remaining.set_value(SaleTimeRemainingText);
	}

	void on_before_save_listener()
	{
		save();
	}

	private void load()
	{
		CurrentOnBoardState = (OnBoardingState)SaveSystemHelper.get_int(ONBOARDING_STATE_SAVE_KEY);

		DiscountSaleEndDate = SaveSystemHelper.get_date(ONBOARDING_DISCOUNT_SALE_END_DATE_SAVE_KEY);

		CurrentSaleType = (ShopSaleType)SaveSystemHelper.get_int(CURRENT_SALE_TYPE_SAVE_KEY);

		// A discount end date that has already passed clears the sale type, but Seasonal is kept
		// because it does not depend on DiscountSaleEndDate.
		if (DiscountSaleEndDate <= GCDateTime.Now && CurrentSaleType != ShopSaleType.Seasonal)
		{
			CurrentSaleType = ShopSaleType.None;
		}
	}

	private void save()
	{
		SaveSystemHelper.set_int(ONBOARDING_STATE_SAVE_KEY, (int)CurrentOnBoardState);
		SaveSystemHelper.set_date(ONBOARDING_DISCOUNT_SALE_END_DATE_SAVE_KEY, DiscountSaleEndDate);
		SaveSystemHelper.set_int(CURRENT_SALE_TYPE_SAVE_KEY, (int)CurrentSaleType);
	}

	// utility functions

	/// <summary>
	/// Determines whether during seasonal sale the specified start_date end_date.
	/// Make sure all dates are in the same timezone for this to work
	/// </summary>
	/// <returns><c>true</c> if start_date or end_date is during a seasonal sale; otherwise, <c>false</c>.</returns>
	public bool is_during_seasonal_sale(DateTime start_date, DateTime end_date)
	{
		// bail out without sales enabled
		if (!MonoBehaviourSingleton<ShopSaleManager>.Instance.IsThemedSaleEnabled ||
		    start_date == default(DateTime) || end_date == default(DateTime))
		{
			// Unset dates equal default(DateTime) and count as no range.
			return false;
		}

		// bail out with wrong ordering
		if (end_date < start_date)
		{
			return false;
		}

		// Either endpoint inside the themed window counts, and both bounds are inclusive. With a
		// window from day 10 to day 20, a range from day 18 to day 25 matches through its start.
		if (start_date >= ThemedSaleStartDate && start_date <= ThemedSaleEndDate ||
		    end_date >= ThemedSaleStartDate && end_date <= ThemedSaleEndDate)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Clamps at zero, so a past end date, or an unset MinValue one, yields zero rather than a
	/// negative span.
	/// </summary>
	public TimeSpan get_time_left_in_seasonal_sale(DateTime date_to_compare)
	{
		var time_to_end = ThemedSaleEndDate - date_to_compare;
		return time_to_end > TimeSpan.Zero ? time_to_end : TimeSpan.Zero;
	}

	public TimeSpan get_time_left_in_discount_sale(DateTime date_to_compare)
	{
		var time_to_end = DiscountSaleEndDate - date_to_compare;
		return time_to_end > TimeSpan.Zero ? time_to_end : TimeSpan.Zero;
	}

	/// <summary>
	/// Eligible only when themed sales are on, onboarding is PostThirdCycle or Converted, and theme
	/// data exists for ThemedSaleShopType.
	/// </summary>
	bool is_themed_sale_available()
	{
		// no valid theme for this date
		if (!MonoBehaviourSingleton<ShopSaleManager>.Instance.IsThemedSaleEnabled ||
			(CurrentOnBoardState != OnBoardingState.Converted && CurrentOnBoardState != OnBoardingState.PostThirdCycle))
		{
			return false;
		}

		// no theme data found
		if (CurrentThemedSaleData == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns true only when the window holds the current time and the sale is switched on. A
	/// false result leaves the polling coroutine to try again after SALE_START_CHECK_INTERVAL.
	/// </summary>
	public bool try_to_activate_theme_sale()
	{
		MonoBehaviourSingleton<OfferPackManager>.Instance.update_current_pack();

		if (!IsThemedSaleEnabled)
		{
			m_is_themed_sale_active.set_value(false);
			// also change the shop's theme back to the default
			ThemedSaleShopType = ShopThemeType.Normal;
			// ThemedSaleShopType is now Normal, so this needs a Normal entry in m_shop_theme_data.
			if (CurrentThemedSaleData.UISettings != null)
			{
				CurrentThemedSaleData.UISettings.set_active(true);
			}

			m_shop_theme.set_value((int)ThemedSaleShopType);
			return false;
		}
		else if (ThemedSaleStartDate != DateTime.MinValue && ThemedSaleStartDate < GCDateTime.Now && ThemedSaleEndDate > GCDateTime.Now)
		{
			// cache off these states so if the theme changes we can properly notify shop maanger
			var prev_sale_active = m_is_themed_sale_active.get_value();
			var prev_theme = m_shop_theme.get_value();

			// Reaching here means the current time lies strictly between a parsed start date and
			// the end date.
			m_is_themed_sale_active.set_value(true);
			// enable the discount sale if the user has onboarded and is transitioning between seasonal sales or 
			//	we have someone with a disc2 boarding state and it's a dependant ret pay of that expiry time
			if (CurrentOnBoardState == OnBoardingState.PostThirdCycle || (CurrentSaleType == ShopSaleType.Discount2 && DiscountSaleEndDate > GCDateTime.Now))
			{
				// The discount stacks on the themed sale as Discount2, and its end moves to the
				// themed sale's end.
				m_is_discount_sale_active.set_value(true);
				m_shop_sale_text.set_value(ABVariables.SHOP_DISCOUNT_2_OFFER_TEXT.Value);
				CurrentSaleType = ShopSaleType.Discount2;
				// update the discount sale's end date to the seasonal sale end date
				DiscountSaleEndDate = ThemedSaleEndDate;
			}
			else
			{
				// Otherwise the themed sale runs alone with the regular sale text, typed Seasonal.
				m_is_discount_sale_active.set_value(false);
				m_shop_sale_text.set_value(ABVariables.SHOP_SALE_TEXT.Value);
				CurrentSaleType = ShopSaleType.Seasonal;
			}

			// Publishing the theme lets CurrentThemeData resolve to the themed sale's entry.
			m_shop_theme.set_value((int)ThemedSaleShopType);

			if (CurrentThemedSaleData != null && CurrentThemedSaleData.UISettings != null)
			{
				CurrentThemedSaleData.UISettings.set_active(true);
			}

			// only fire this if there's actually been a change
			if (on_sale_enabled_event != null &&
				(!prev_sale_active || prev_theme != m_shop_theme.get_value()))
			{
				on_sale_enabled_event();
			}
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Works only from NewUser, so repeat calls do nothing. It moves to PostFirstCycle and starts a
	/// discount lasting duration from now.
	/// </summary>
	public void try_to_activate_discount_sale1(TimeSpan duration)
	{
		// check the onboard state for post first cycle
		if (CurrentOnBoardState != OnBoardingState.NewUser)
		{
			return;
		}
		CurrentOnBoardState = OnBoardingState.PostFirstCycle;
		DiscountSaleEndDate = GCDateTime.Now.Add(duration);
		activate_discount_sale();
	}

	/// <summary>
	/// Works only from PostFirstCycle; it moves to PostSecondCycle with a fresh end date.
	/// </summary>
	public void try_to_activate_discount_sale2(TimeSpan duration)
	{
		// check the onboard state for name campaign - pack 1 onboarding state
		if (CurrentOnBoardState != OnBoardingState.PostFirstCycle)
		{
			return;
		}
		CurrentOnBoardState = OnBoardingState.PostSecondCycle;
		DiscountSaleEndDate = GCDateTime.Now.Add(duration);
		activate_discount_sale();
	}

	/// <summary>
	/// Skips NewUser players and past end dates. It maps the cycle to a sale type, picks the text,
	/// starts the end check and raises on_sale_enabled_event. For Converted players CurrentSaleType
	/// keeps its earlier value.
	/// </summary>
	void activate_discount_sale()
	{
		if (CurrentOnBoardState == OnBoardingState.NewUser || GCDateTime.Now >= DiscountSaleEndDate)
		{
			return;
		}

		m_is_discount_sale_active.set_value(true);
		// set the current sale type
		if(CurrentOnBoardState == OnBoardingState.PostFirstCycle)
		{
			CurrentSaleType = ShopSaleType.Discount1;
		}
		else if (CurrentOnBoardState == OnBoardingState.PostSecondCycle || CurrentOnBoardState == OnBoardingState.PostThirdCycle)
		{
			CurrentSaleType = ShopSaleType.Discount2;
		}

		// switch the copy depending on the sale type
		if(CurrentSaleType == ShopSaleType.Discount1)
		{
			m_shop_sale_text.set_value(ABVariables.SHOP_DISCOUNT_1_OFFER_TEXT.Value);
		}
		else
		{
			m_shop_sale_text.set_value(ABVariables.SHOP_DISCOUNT_2_OFFER_TEXT.Value);
		}

		// Each successful call starts its own end-check coroutine.
		StartCoroutine(discount_sale_end_check_coroutine());

		if (on_sale_enabled_event != null)
		{
			on_sale_enabled_event();
		}
	}

	/// <summary>
	/// Retries until the themed sale activates and then stops; it never switches the themed sale
	/// off.
	/// </summary>
	IEnumerator themed_sale_check_coroutine()
	{
		while (true)
		{
			// start the themed sale if it needs starting
			if (try_to_activate_theme_sale())
			{
				yield break;
			}

			yield return new WaitForSeconds(SALE_START_CHECK_INTERVAL);
		}
	}

	/// <summary>
	/// Polls once a second, refreshing the countdown until the end date passes, then finishes the
	/// discount and tells ShopManager whether any sale remains.
	/// </summary>
	IEnumerator discount_sale_end_check_coroutine()
	{
		while (true)
		{
			// check if the sale is done
			if (GCDateTime.Now > DiscountSaleEndDate)
			{
				if(CurrentOnBoardState == OnBoardingState.PostSecondCycle)
				{
					CurrentOnBoardState = OnBoardingState.PostThirdCycle;
				}

				m_is_discount_sale_active.set_value(false);

				// PostThirdCycle keeps the second discount text even after the discount itself
				// ends.
				if (CurrentOnBoardState == OnBoardingState.PostThirdCycle)
				{
					m_shop_sale_text.set_value(ABVariables.SHOP_DISCOUNT_2_OFFER_TEXT.Value);
				}
				else
				{
					m_shop_sale_text.set_value(ABVariables.SHOP_SALE_TEXT.Value);
				}

				CurrentSaleType = ShopSaleType.None;
				// The default date reads as expired on the next load.
				DiscountSaleEndDate = default(DateTime);

				MonoBehaviourSingleton<ShopManager>.Instance.set_sale_enabled(IsAnySaleActive);

				yield break;
			}

			// update the time remaining in the sale
			m_sale_time_remaining.set_value(SaleTimeRemainingText);

			yield return new WaitForSeconds(1.0f);
		}
	}
	#endregion

	#region Notification Handlers

	/// <summary>
	/// Registers the singleton instance when the object loads, ahead of init.
	/// </summary>
	void Awake()
	{
		Instance = this;
	}

	void on_iap_purchase_sucessful_listener(IAPOffer offer)
	{
		// Any successful purchase ends onboarding. Converted players remain eligible for themed
		// sales.
		CurrentOnBoardState = OnBoardingState.Converted;
	}

	/// <summary>
	/// Drives the one-second countdown timer once init has created it.
	/// </summary>
	void Update()
	{
		if(m_sale_timer != null)
		{
			m_sale_timer.update();
		}
	}

	#endregion

	#region DEBUG

	/// <summary>
	/// Calls to these methods compile away unless DEBUG or UNITY_EDITOR is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_force_activate_sale()
	{
		m_is_debug_sale_active = true;
	}

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_force_deactivate_sale()
	{
		m_is_debug_sale_active = false;
	}

	#endregion
}
