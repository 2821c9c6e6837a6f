using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Container class that contains offer content and logic for the Big Deal UI.
/// </summary>
public abstract class OfferPackBase : MonoBehaviour
{
	/// <summary>
	/// How many IAP-offers we can have in an in app purchase.
	/// </summary>
	public const int MAX_IAP_OFFER_ELEMENTS = 4;

	/// <summary>
	/// Save keys for pack saving.
	/// </summary>
	private const string START_DATE_SAVE_KEY = "OfferPackManager::{0}::StartDate";
	private const string EXPIRE_DATE_SAVE_KEY = "OfferPackManager::{0}::ExpireDate";
	private const string IS_OFFER_ACTIVE_START_DATE_SAVE_KEY = "OfferPackManager::{0}::IsOfferActive";
	private const string TIMES_ACTIVATED_KEY = "OfferPackManager::{0}::TimesActivated";
	private const string TIMES_PURCHASED_KEY = "OfferPackManager::{0}::TimesPurchased";

	/// <summary>
	/// A save game key for saving/loading this pack. Needs to be unique across all pack instances.
	/// </summary>
	[SerializeField] protected string m_save_key = null;

	/// <summary>
	///  The default Title string.
	/// </summary>
	[SerializeField] private string m_title;

	/// <summary>
	///  The plural Title string.
	/// </summary>
	[SerializeField] private string m_title_plural;

	/// <summary>
	///  Packs to check for depdencies on pack activation.
	/// </summary>
	[SerializeField] private OfferPackBase[] m_activate_on_any_dependant_pack = null;

	/// <summary>
	///  Used to active or deactivate the IAP requirement check in IsActiviationRequirementMet().
	/// </summary>
	[SerializeField] private ConversionCheck m_conversion_check = ConversionCheck.Any;
	
	/// <summary>
	///  The Leanplum variable that controls how long this pack lasts for.
	/// </summary>
	[SerializeField] private string m_offer_duration_hours_leanplum_id;

	/// <summary>
	/// Individual IAP objects that make up this offer pack.
	/// </summary>
	[SerializeField] private OfferPackIAPElement[] m_offer_pack_iap_elements;

	[SerializeField] private string m_offer_text_leanplum_id = null;

	[SerializeField] private string m_offer_value_text_leanplum_id = null;

	/// <summary>
	/// Whether we're showing icons as small(false) or large(true).
	/// </summary>
	[SerializeField] private bool m_use_larger_icons = true;

	/// <summary>
	/// Whether to show this pack's dialog on activation or not.
	/// This shouldn't be changed on runtime as it is only
	/// checked once on activation.
	/// </summary>
	[SerializeField] private bool m_can_show_dialog = true;

	/// <summary>
	/// Whether or not this pack can appear in the Out Of Coins placement.
	/// </summary>
    [SerializeField] private bool m_can_show_placement_out_of_coins = true;

	/// <summary>
	/// Whether or not this pack can show itself in the game if players
	/// are still in the OnBoard and above the conversion phase.
	/// Some big deals should not access the game if players are still
	/// in their onboarding process.
	/// </summary>
	[SerializeField] private bool m_can_show_during_onboarding = true;
	
	/// <summary>
	/// Debug variables.
	/// </summary>
	protected DateTime m_debug_next_activation = DateTime.MinValue;

	/// <summary>
	///  An event that is fired off when any product of this pack is successfully purchased.
	/// </summary>
	public static event Action on_offer_awarded_event;

	/// <summary>
	///  A string showing what the current status of this offer is. Useful for debugging.
	/// </summary>
	public string Status { get; private set; }

	/// <summary>
	/// Whether the game has shown this big deal for Out of Coins placement yet or not.
	/// </summary>
	public bool HasShownPlacementOutOfCoin { get; set; }

    /// <summary>
    /// How many times this deal has been activated for this player.
    /// </summary>
    public int TimesActivated { get; private set; }

	/// <summary>
	/// How many items players have purchased from this pack.
	/// </summary>
	public int TimesPurchased { get; private set; }

	/// <summary>
	///  Start and expire dates of this offer.
	/// </summary>
	public DateTime StartDate { get; private set; }

	/// <summary>
	///  Variable used to calculate the time remain because StartDate can be modified by debug methods.
	/// </summary>
	public DateTime ExpireDate { get; private set; }
	
	/// <summary>
	///  Whether this offer is currently active or not.
	/// </summary>
	public bool IsOfferActive { get; set; }

	/// <summary>
	/// Returns true if all the elements in this pack are sold out.
	/// </summary>
	public bool AllSoldOut
	{
		get
		{
			for(int i = 0; i < m_offer_pack_iap_elements.Length; i++)
			{
				if(!m_offer_pack_iap_elements[i].IsSoldOut)
				{
					return false;
				}
			}

			return true;
		}
	}

	/// <summary>
	/// Whether we're showing icons as small(false) or large(true).
	/// </summary>
	public bool UseLargerIcons { get { return m_use_larger_icons; }}

	/// <summary>
	///  Text shown at the top of the dialog.
	/// </summary>
	public virtual string Title
	{ 
		get 
		{
			// Either return the singular or plural version of our title depending on how many offers are available.
			if (m_offer_pack_iap_elements.Length == 1 || !OfferPackManager.GroupOffersEnabled)
			{
				return m_title;
			}
			else
			{
				return m_title_plural;
			}
		}
	}

	/// <summary>
	/// This property must return a 4 element string array whose elements are filled up with what is causing the activation requirement to not be met.
	/// </summary>
	public virtual string[] RequirementsDebugInfo { get { return new string[] {"None"}; }}
	
	/// <summary>
	///  Whether this pack is currently waiting for to be activated.
	/// </summary>
	public bool IsWaitingForActivation { get { return StartDate == DateTime.MinValue; } }
	
	/// <summary>
	///  Calculates if the timer has expired for this offer.
	/// </summary>
	public bool IsTimerExpired { get { return StartDate + DefaultDuration < DateTime.Now; } }

	/// <summary>
	///  Whether this offer is eligible to automatically show up or not.
	/// </summary>
	public virtual bool CanShowDialog { get { return m_can_show_dialog; } }
	
	/// <summary>
	///  Returns the first dependent pack of the array or null if it is empty.
	/// </summary>
	protected OfferPackBase FirstDependantPack
	{
		get
		{
			if (m_activate_on_any_dependant_pack.Length > 0)
			{
				return m_activate_on_any_dependant_pack[0];
			}
			else
			{
				return null;
			}
		}
	}
	
	/// <summary>
	/// This pack can show in the placement whenever the bank runs out of funds.
	/// </summary>
	public virtual bool CanShowPlacementOutOfCoins
	{ 
		get
		{
			// The per-session flag goes back to false on a new session through
			// on_application_resume_listener, so this placement shows at most once per session.
			if(!m_can_show_placement_out_of_coins || HasShownPlacementOutOfCoin)
			{
				return false;
			}

			// If the offer is already active, we should not need to check for requirements since the offer is already live.
			if(IsOfferActive)
			{
				return true;
			}

			// If the offer is not active, we need to check the requirements since the offer can potentially activate.
			return IsActivationRequirementMet;
		}
	}
	
	/// <summary>
	/// This pack is converted because it has a predefined tie to an offer pack.
	/// </summary>
	protected bool IsConversionRequirementMet
	{
		get
		{
			// Converted means at least one lifetime purchase and NotConverted means none; Any
			// skips the check.
			return m_conversion_check == ConversionCheck.Any || 
				(m_conversion_check == ConversionCheck.NotConverted && Statistics.PurchasesCompletedLifetime == 0) ||
				(m_conversion_check == ConversionCheck.Converted && Statistics.PurchasesCompletedLifetime > 0);
		}
	}
		
	/// <summary>
	///  Checks whether the dependant pack is not waiting for activation or active.
	/// </summary>
	protected bool IsReadyRequirementMet 
	{
		get 
		{
			// Requires at least one enabled element and a start that has not happened yet, so a
			// pack that has run cannot re-activate until reset() clears StartDate.
			return IsEnabled && IsWaitingForActivation && IsPackDependancyMet && IsConversionRequirementMet ;
		}
	}
	
	/// <summary>
	///  Check to see if this pack is ready to be activated for this frame.
	///  New requirements that can ONLY be valid on a frame-by-frame basis should be put here.
	///  New requirements that needs to be checked differently should be overriden in subclasses.
	/// </summary>
	public virtual bool IsActivationRequirementMet
	{
		get 
		{
			// Only one pack may activate per session: another pack blocks this one, but the pack
			// that already activated still passes.
			return IsReadyRequirementMet && 
				IAPManager.Instance.ReadyForPurchases && 
				IsOnBoardingRequirementMet && 
				(MonoBehaviourSingleton<OfferPackManager>.Instance.ActivatedOfferThisSession == null || 
				 MonoBehaviourSingleton<OfferPackManager>.Instance.ActivatedOfferThisSession == this);
		}
	}

	public bool IsOnBoardingRequirementMet
	{
		get
		{
			// The onboarding states count only when the pack is barred during onboarding;
			// Converted and PostThirdCycle let it through regardless.
			return m_can_show_during_onboarding || 
				   MonoBehaviourSingleton<ShopSaleManager>.Instance.CurrentOnBoardState == ShopSaleManager.OnBoardingState.Converted || 
				   MonoBehaviourSingleton<ShopSaleManager>.Instance.CurrentOnBoardState == ShopSaleManager.OnBoardingState.PostThirdCycle;
		}
	}

	/// <summary>
	/// This pack is dependant on another offer pack if it is not null.
	/// </summary>
	public bool IsPackDependancyMet
	{
		get
		{
			// No dependant pack, the requirement is met.
			if(m_activate_on_any_dependant_pack.Length == 0)
			{
				return true;
			}
			
			// Loop through all the elements to see if any of them are already active to mark this as met.
			foreach (OfferPackBase pack in m_activate_on_any_dependant_pack)
			{
				// A dependency is met once any listed pack has started and is no longer active, so
				// a pack that is still running does not count yet.
				if(!pack.IsWaitingForActivation && !pack.IsOfferActive)
				{
					return true;
				}
			}
			
			return false;
		}
	}

	/// <summary>
	///  Value text from Leanplum. Site-wide promotion if !IsOfferActive, additional information if IsOfferActive.
	/// </summary>
	public string OfferValueText { get { return ABVariables.get_string(m_offer_value_text_leanplum_id); } }
	
	/// <summary>
	///  Description text from Leanplum. Used to give some impetus to the player. 
	///  Will be prepended with necessary information prior to showing.
	/// </summary>
	public string OfferText { get { return ABVariables.get_string(m_offer_text_leanplum_id); } }
	
	/// <summary>
	///  Format text to give remaining time of offer in the form of 02:00:00 (HH::MM::SS).
	/// </summary>
	public virtual string TimeRemainingText
	{
		get
		{
			// Positive while the offer runs; once elapsed exceeds DefaultDuration the remainder is
			// clamped to zero instead of going negative.
			TimeSpan time_left   = DateTime.Now - StartDate;
			TimeSpan default_dur = DefaultDuration;
					
			if (time_left > default_dur)
			{
				time_left = TimeSpan.Zero;
			}
			else
			{
				time_left = default_dur - time_left;
			}

			// TotalHours is floored so spans over a day keep counting hours, e.g. 26h 5m 3s prints
			// "26:05:03" rather than wrapping to "02:05:03".
			return string.Format("{0:00}:{1:00}:{2:00}", Math.Floor(time_left.TotalHours), time_left.Minutes, time_left.Seconds);				
		}
	}

	/// <summary>
	/// How long this offer lasts by default. 
	/// The pack can be configured to expiry before this if needed via Leanplum.
	/// </summary>
	public virtual TimeSpan DefaultDuration
	{
		get
		{
			return TimeSpan.FromHours(ABVariables.get_float(m_offer_duration_hours_leanplum_id));
		}
	}

	/// <summary>
	/// Calculates the time to the next activation for this offer pack.
	/// </summary>
	public virtual DateTime NextActivationDate
	{
		get
		{
			return DateTime.MinValue;
		}
	}

	/// <summary>
	/// Whether or not this offer is eligible to display any IAP element.
	/// </summary>
	public virtual bool IsEnabled
	{
		get
		{
			for(int i = 0; i < m_offer_pack_iap_elements.Length; i++)
			{
				OfferPackIAPElement element = m_offer_pack_iap_elements[i];

				if(element.IsEnabled)
				{
					// We have at lease one enabled.
					return true;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Returns our list of IAP offers.
	/// </summary>
	public OfferPackIAPElement[] OfferPackIAPElements
	{
		get
		{
			return m_offer_pack_iap_elements;
		}
	}

	/// <summary>
	/// Loops through our list of IAP offers and returns the one that has the passed in name.
	/// </summary>
	public OfferPackIAPElement get_offer_iap_element_by_name(string iap_offer_name)
	{
		for(int i = 0; i < m_offer_pack_iap_elements.Length; i++)
		{
			OfferPackIAPElement element = m_offer_pack_iap_elements[i];

			if(element.OfferName == iap_offer_name)
			{
				return element;
			}
		}

		return null;
	}

	/// <summary>
	/// Loops through our list of IAP offers and returns the one marked as a default.
	/// </summary>
	public OfferPackIAPElement get_default_iap_element()
	{
		for(int i = 0; i < m_offer_pack_iap_elements.Length; i++)
		{
			OfferPackIAPElement element = m_offer_pack_iap_elements[i];
			
			if(element.IsDefaultOffer)
			{
				return element;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Loops through our list of IAP offers and returns one that occupies the passed in position.
	/// </summary>
	public OfferPackIAPElement get_iap_element_by_position(int position)
	{
		for(int i = 0; i < m_offer_pack_iap_elements.Length; i++)
		{
			OfferPackIAPElement element = m_offer_pack_iap_elements[i];
			
			if(element.Position == position)
			{
				return element;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Loops through our list of IAP offers and returns one that is not sold out. Used for Out Of Coins placement.
	/// </summary>
	public int get_random_available_iap_element_position()
	{		
		List<OfferPackIAPElement> list = new List<OfferPackIAPElement>();

		for(int i = 0; i < m_offer_pack_iap_elements.Length; i++)
		{
			OfferPackIAPElement element = m_offer_pack_iap_elements[i];

			if(!element.IsSoldOut)
			{
				list.Add(element);
			}
		}

		if(list.Count > 0)
		{
			// Random.Range with int bounds excludes the upper bound, so every index of the list
			// can be picked. Returns -1 when everything is sold out.
			return list[UnityEngine.Random.Range(0, list.Count)].Position;
		}

		return -1;
	}

	/// <summary>
	/// Debug method to set the status message of this offer.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void set_status(string s)
	{
		// Skips reassigning an unchanged string.
		if(Status != null && Status.Equals(s))
		{ 
			return; // Stops duplicate debug logic.
		}
		
		Status = s;
	}
	
	/// <summary>
	/// Checks to see if one of our IAP offers are set to be the default offer.
	/// </summary>
	private void validation_checks()
	{
		List<int> positions = new List<int>();

		int default_offer_count = 0;

		foreach(OfferPackIAPElement element in OfferPackIAPElements)
		{
			int current_position = element.Position;

			if(element.IsDefaultOffer)
			{
				default_offer_count++;
			}
		}
	}

	/// <summary>
	/// Initializes this pack.
	/// </summary>
	public virtual void init()
	{
		// Debug checks.
		validation_checks();

		// Default OfferPackBase implementation.
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
		
		// Loading must come before update_iap_offers because element names and purchase counts are
		// read during load.
		load();

		// Prices are fetched at init only when the store is ready; in the editor they are fetched
		// regardless, with lookups failing only to a logged error.
		if (Application.isEditor || IAPManager.Instance.Initialized)
		{
			update_iap_offers();
		}
	}

	/// <summary>
	///  Check to see if something needs to be triggered for this offer based on the passage of time.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	protected void update_status()
	{
		if(!IsEnabled)
		{
			return;
		}
		
		if (!IsWaitingForActivation)
		{
			if (IsTimerExpired)
			{
				// ExpireDate is set once, on the first check after expiry, and never moves
				// afterwards.
				if (ExpireDate == DateTime.MinValue)
				{
					ExpireDate = DateTime.Now;
				}
			}
		}
	}
	
	/// <summary>
	///  Helper function to determine is something is a weekend basing off when the week ends.
	/// </summary>
	protected static bool is_weekend(DateTime date_to_check, float friday_minimum_hour, float monday_maximum_hour)
	{
		// A Friday only counts when friday_minimum_hour is above zero; with 0 the window starts on
		// Saturday. Monday counts only before monday_maximum_hour, e.g. 6 gives Monday 00:00 to
		// 05:59.
		return ((date_to_check.DayOfWeek == DayOfWeek.Friday && date_to_check.Hour >= friday_minimum_hour && friday_minimum_hour > 0)  ||
				(date_to_check.DayOfWeek == DayOfWeek.Saturday || date_to_check.DayOfWeek == DayOfWeek.Sunday) || 
				(date_to_check.DayOfWeek == DayOfWeek.Monday && date_to_check.Hour < monday_maximum_hour));
	}
	
	/// <summary>
	///  Helper function to determine is something is a weekend basing off when the week ends and that it's in the first week of the month.
	/// </summary>
	protected static bool is_first_weekend_of_month(DateTime date_to_check, float friday_minimum_hour, float monday_maximum_hour)
	{
		if (is_weekend(date_to_check, friday_minimum_hour, monday_maximum_hour))
		{
			// Every weekend day is moved onto that weekend's Sunday, so a Friday-to-Monday window
			// is judged by one date and is never split across months.
			if (date_to_check.DayOfWeek == DayOfWeek.Friday)
			{
				date_to_check = date_to_check.AddDays(2);
			}
			else if (date_to_check.DayOfWeek == DayOfWeek.Monday)
			{
				date_to_check = date_to_check.AddDays(-1);
			}
			else if (date_to_check.DayOfWeek == DayOfWeek.Saturday)
			{
				date_to_check = date_to_check.AddDays(1);
			}

			// The weekend is first of the month when its Sunday falls on day 1 to 7, so a Friday
			// the 31st with Sunday the 2nd still qualifies.
			return date_to_check.Day <= 7; // Sunday (on the 7th day of the month) returning true means it's still a weekend! EDGE CASE WARNING!
		}
		
		return false;
	}
	
	/// <summary>
	///  Calculates the time left unitl the end of the week based off the weekend values.
	/// </summary>
	protected static TimeSpan get_time_left_in_weekend(DateTime date_to_check, float friday_minimum_hour, float monday_maximum_hour)
	{
		// Outside a weekend, or for an unset date, zero is returned so callers never see a
		// negative span.
		if (!is_weekend(date_to_check, friday_minimum_hour, monday_maximum_hour) || date_to_check == DateTime.MinValue)
		{
			return TimeSpan.Zero; // This should never happen.
		}
		
		// Inside a weekend the next Monday cutoff is the end of this weekend, e.g. Saturday 10:00
		// with cutoff 6 gives Monday 06:00, 44 hours left.
		DateTime end = get_end_of_current_or_next_weekend(date_to_check, monday_maximum_hour);
		
		return end - date_to_check;
	}

	/// <summary>
	/// Saves this offer pack out.
	/// </summary>
	public virtual void save()
	{
		SaveSystemHelper.set_date(string.Format(START_DATE_SAVE_KEY, m_save_key), StartDate);
		
		// An unset ExpireDate is not written, so a stored earlier expiry is kept instead of being
		// cleared.
		if (ExpireDate != DateTime.MinValue)
		{
			SaveSystemHelper.set_date(string.Format(EXPIRE_DATE_SAVE_KEY, m_save_key), ExpireDate);
		}
		
		// TimesPurchased is not written here; purchase counts persist through each element's own
		// save.
		SaveSystemHelper.save_bool(string.Format(IS_OFFER_ACTIVE_START_DATE_SAVE_KEY, m_save_key), IsOfferActive);
		SaveSystemHelper.set_int(string.Format(TIMES_ACTIVATED_KEY, m_save_key), TimesActivated);

		for(int i = 0; i < m_offer_pack_iap_elements.Length; i++)
		{
			m_offer_pack_iap_elements[i].save();
		}
	}

	/// <summary>
	/// Loops through our IAP offers and grabs their current prices.
	/// </summary>
	public void update_iap_offers()
	{
		for(int i = 0; i < m_offer_pack_iap_elements.Length; i++)
		{
			m_offer_pack_iap_elements[i].update_iap_offers();
		}
	}

	/// <summary>
	///  Loads this offer from disk.
	/// </summary>
	protected virtual void load()
	{
		StartDate = SaveSystemHelper.get_date(string.Format(START_DATE_SAVE_KEY, m_save_key));
		ExpireDate = SaveSystemHelper.get_date(string.Format(EXPIRE_DATE_SAVE_KEY, m_save_key));
		IsOfferActive = SaveSystemHelper.load_bool(string.Format(IS_OFFER_ACTIVE_START_DATE_SAVE_KEY, m_save_key));
		// An active flag stored earlier but whose timer has since run out is dropped, so a stale
		// pack does not come back active.
		if (IsOfferActive && IsTimerExpired)
		{
			// This activation happened on a previous session.
			IsOfferActive = false;
		}
		
		TimesActivated = SaveSystemHelper.get_int(string.Format(TIMES_ACTIVATED_KEY, m_save_key));

		TimesPurchased = SaveSystemHelper.get_int(string.Format(TIMES_PURCHASED_KEY, m_save_key));

		for(int i = 0; i < m_offer_pack_iap_elements.Length; i++)
		{
			OfferPackIAPElement element = m_offer_pack_iap_elements[i];

			element.load();

			// The pack total adds every element's count to the stored pack count, so it must not
			// be saved back under TIMES_PURCHASED_KEY or it would be counted twice.
			TimesPurchased += element.TimesPurchased;
		}
	}

	/// <summary>
	/// Listens for when the session starts or restarts.
	/// </summary>
	protected virtual void on_application_resume_listener(bool new_session_started)
	{
		if(new_session_started)
		{
			HasShownPlacementOutOfCoin = false;
		}
	}
	
	/// <summary>
	/// Resets this offer pack entirely.
	/// </summary>
	protected void reset()
	{
		// Only StartDate is cleared: ExpireDate, TimesActivated and purchase counts carry over
		// into the next activation.
		StartDate = DateTime.MinValue;
	}

	/// <summary>
	/// On deactivation callbacks.
	/// </summary>
	public virtual void deactivate()
	{
		IsOfferActive = false;
		
		// Keeps the first expiry time when deactivate is called more than once.
		if (ExpireDate == DateTime.MinValue)
		{
			ExpireDate = DateTime.Now;
		}
	}

	/// <summary>
	/// On activation callbacks.
	/// </summary>
	public virtual void activate()
	{
		// Re-activating a pack that has already started keeps its StartDate and counter, so the
		// timer does not restart.
		if (IsWaitingForActivation)
		{
			StartDate = DateTime.Now;
			TimesActivated += 1;
		}

		IsOfferActive = true;
		m_debug_next_activation = DateTime.MinValue;
	}
	
	/// <summary>
	///  Fetches the most recent monday of the weekend.
	/// </summary>
	protected static DateTime get_end_of_current_or_next_weekend(DateTime date_to_check, float monday_maximum_hour)
	{
		// Counts whole days forward to the next Monday, then adds the cutoff hour. A Monday still
		// before the cutoff keeps today; a Monday past it moves a week on.
		DateTime midnight_mon = date_to_check.Date;
		int extra_days        = 0;
		switch (midnight_mon.DayOfWeek)
		{
			case DayOfWeek.Monday:
				// Strictly later than the cutoff: a time exactly on it still maps to today's
				// cutoff, giving a zero span.
				if (date_to_check > midnight_mon.AddHours(monday_maximum_hour))
				{
					extra_days = 7;
				}
				break;
			case DayOfWeek.Tuesday:
				extra_days = 6;
				break;
			case DayOfWeek.Wednesday:
				extra_days = 5;
				break;
			case DayOfWeek.Thursday:
				extra_days = 4;
				break;
			case DayOfWeek.Friday:
				extra_days = 3;
				break;
			case DayOfWeek.Saturday:
				extra_days = 2;
				break;
			case DayOfWeek.Sunday:
				extra_days = 1;
				break;
		}
		midnight_mon = midnight_mon.AddDays(extra_days);
		midnight_mon = midnight_mon.AddHours(monday_maximum_hour);
		return midnight_mon;
	}
	
	/// <summary>
	///  Fetches the next Friday to come.
	/// </summary>
	protected static DateTime get_start_of_next_weekend(DateTime date_to_check, float friday_minimum_hour)
	{
		// Same scheme for the next Friday start; a Friday at or past the start hour moves to next
		// week's Friday.
		DateTime midnight_fri = date_to_check.Date;
		int extra_days        = 0;
		switch (midnight_fri.DayOfWeek)
		{
			case DayOfWeek.Friday:
				// Uses >= here but > in the Monday case, matching is_weekend where Friday from the
				// start hour on is inside the weekend and Monday at the cutoff hour is outside.
				if (date_to_check >= midnight_fri.AddHours(friday_minimum_hour))
				{
					extra_days = 7;
				}
				break;
			case DayOfWeek.Saturday:
				extra_days = 6;
				break;
			case DayOfWeek.Sunday:
				extra_days = 5;
				break;
			case DayOfWeek.Monday:
				extra_days = 4;
				break;
			case DayOfWeek.Tuesday:
				extra_days = 3;
				break;
			case DayOfWeek.Wednesday:
				extra_days = 2;
				break;
			case DayOfWeek.Thursday:
				extra_days = 1;
				break;
		}
		// Example: Wednesday 15:00 with start hour 18 gives 2 days on, Friday 18:00.
		midnight_fri = midnight_fri.AddDays(extra_days);
		midnight_fri = midnight_fri.AddHours(friday_minimum_hour);
		return midnight_fri;
	}

	#region Debug

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public virtual void ForceActivate(float minutes)
	{
		m_debug_next_activation = System.DateTime.Now.AddMinutes(minutes);
	}
	
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public virtual void ForceExpiry(float minutes)
	{
		// Backdates StartDate so that exactly `minutes` remain, e.g. 24h duration and 5 minutes
		// gives a start 23h55m ago.
		StartDate = (System.DateTime.Now - DefaultDuration).AddMinutes(minutes);
		MonoBehaviourSingleton<ShopSaleManager>.Instance.DiscountSaleEndDate = DateTime.Now.AddMinutes(minutes);
		
		// Zero minutes also deactivates at once, since the timer has already run out.
		if (Mathf.Approximately(minutes, 0f))
		{
			deactivate();
		}
	}
	
	#endregion
}
