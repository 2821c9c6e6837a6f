/*
 * Decides what to show when a session starts: a starter pack offer, the shop during a timed coin
 * sale, or a new-session interstitial. Sale timing is persisted through TimeUtility under keys
 * with "::StartDate" and "::ActivationDate" suffixes. The first sale starts 1 or 3 days after the
 * player is seen as new or on a new version, depending on the A/B case. A second sale then recurs
 * with 5- or 12-day spacing, and each sale lasts one day from when it is first shown. The state
 * lives in static fields, so init must run before the sale and starter-pack methods, which
 * dereference the tutorial popup and the named values that init creates.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ProductSaleManager : MonoBehaviourSingleton<ProductSaleManager> {
	
	/// <summary>
	/// Which product values the coin sales use: the original sale values for every sale, or the
	/// original ones for the first sale and new ones after it.
	/// </summary>
	public enum SaleProductTypes
	{
		OriginalOnly,
		OriginalThenNew
	}

	/// <summary>
	/// Serialized on the scene instance; read by other code only through the static SaleType.
	/// </summary>
	[SerializeField] private SaleProductTypes m_sale_type = SaleProductTypes.OriginalOnly;

	/// <summary>
	/// The product values the sales use, as set on the manager in the scene.
	/// </summary>
	public static SaleProductTypes SaleType
	{
		// Reading this depends on the scene's manager having set the singleton Instance in Awake.
		get { return MonoBehaviourSingleton<ProductSaleManager>.Instance.m_sale_type; }
	}

	/// <summary>
	/// Both flags are written only by calculate_is_sale_active, so they reflect its most recent
	/// run.
	/// </summary>
	public static bool IsFirstSaleActive { get; private set; }
	public static bool IsSecondSaleActive { get; private set; }
	/// <summary>
	/// The debug flag counts as a sale, so a debug sale opens the shop like a real one.
	/// </summary>
	public static bool IsAnySaleActive
	{
		get {return IsFirstSaleActive || IsSecondSaleActive || IsDebugSaleActive;}
	}
	/// <summary>
	/// DateTime.MaxValue until a sale is shown; afterwards holds the exposure time of whichever
	/// sale is active, and the countdown adds the one-day duration to it.
	/// </summary>
	public static DateTime CurrSaleActivationDate
	{
		get {return m_curr_sale_activation_date;}
		private set {m_curr_sale_activation_date = value;}
	}
	public static bool IsDebugSaleActive
	{
		get {return m_is_debug_sales_active;}
		private set {m_is_debug_sales_active = value;}
	}
	/// <summary>
	/// Each read recomputes the countdown first, so the value is fresh; the string is also stored
	/// in the named-value registry for other readers.
	/// </summary>
	public static string SaleTimeRemaining 
	{
		get {
			update_time_remaining_on_sale();
			return s_sale_time_remaining.Value;
		}
		private set {s_sale_time_remaining.Value = value;}
	}
	public static bool StarterPackEnabled
	{
		get {return s_starter_pack_enabled.Value;}
		private set {s_starter_pack_enabled.Value = value;}
	}
	/// <summary>
	/// s_starter_pack_type must be one of the four keys added in the constructor, because the
	/// Dictionary indexer throws for any other key.
	/// </summary>
	public string StarterPackOffer
	{
		get {return string.IsNullOrEmpty(m_starter_pack_offer_names[s_starter_pack_type])?
				string.Empty : m_starter_pack_offer_names[s_starter_pack_type];}
	}

	public ProductSaleManager()
	{
		m_starter_pack_offer_names = new Dictionary<string, string>
		{
			{"StarterPack", "offer.starter.pack.one"},
			{"StarterPackA", "offer.starter.pack.two"},
			{"StarterPackB", "offer.starter.pack.three"},
			{"StarterPackC", "offer.starter.pack.four"}
		};
	}

	private static int s_days_until_first_sale_start = 0;
	private static int s_days_until_second_sale_start = 0;
	/// <summary>
	/// Holds this default until calc_if_starter_pack_is_enabled copies the A/B variation in.
	/// </summary>
	private static string s_starter_pack_type = "StarterPackA";
	private static TutorialPopup s_tutorial_popup = null;
	private static NamedValueString s_sale_time_remaining = null;
	private static NamedValueBool s_starter_pack_enabled = null;
	private static DateTime m_curr_sale_activation_date = DateTime.MaxValue;
	private static bool m_is_debug_sales_active = false;
	/// <summary>
	/// Used for both expiry checks and the countdown, so a sale lasts 24 hours from when it is
	/// first shown.
	/// </summary>
	private const int SALE_DURATION_IN_DAYS = 1;
	private const string ACTIVIATION_DATE_SAVE_KEY_SUFFIX = "::ActivationDate";
	private const string START_DATE_SAVE_KEY_SUFFIX = "::StartDate";

	private DialogManager m_dialog_manager;
	private AdSystemCoinDozer m_ad_system;
	private Dictionary<string, string> m_starter_pack_offer_names;
	public static event Action<string> on_show_starter_pack_event = null;

	private void Awake()
	{
		MonoBehaviourSingleton<ProductSaleManager>.Instance = this;
	}

	/// <summary>
	/// Creates the registry values that the static setters write through, reads the A/B day counts,
	/// computes the starter-pack flag, and only then subscribes to resume and IAP events.
	/// </summary>
	public void init(DialogManager dialog_manager, TutorialPopup tutorial_popup)
	{
		this.m_dialog_manager = dialog_manager;
		ProductSaleManager.s_tutorial_popup = tutorial_popup;
		 
		ProductSaleManager.s_sale_time_remaining = NamedValueRegistry.Root.set_string(
			"ProductSaleManager.SaleTimeRemaining",
		    string.Empty);
		ProductSaleManager.s_starter_pack_enabled = NamedValueRegistry.Root.set_bool(
				"ProductSaleManager.StarterPackEnabled", false);
		setup_coin_sale_ab_tests();
		calc_if_starter_pack_is_enabled();
		
		SessionManager.OnApplicationResumeEvent += this.on_application_resume_listener;
		IAPManager.on_purchase_successful_event += this.on_purchase_successful_listener;
		IAPManager.on_initialized_event += this.on_iap_initialized_listener;
	}

	public void set_ad_system(AdSystemCoinDozer ad_system)
	{
		this.m_ad_system = ad_system;
	}

	private void setup_coin_sale_ab_tests()
	{
		// Each test's Value is the day count of the assigned case: 1 or 3 here, and 5 or 12 for
		// the second sale.
		MultivariativeTest<int> first_sale_ab = new MultivariativeTest<int>(
			0,
			"FirstSale", "AB::IAP::FirstSale", new []{
				new VariativeCase<int>("1Day", 0, 1),
				new VariativeCase<int>("3Days", 1, 3)}, true);
		ProductSaleManager.s_days_until_first_sale_start = first_sale_ab.Value;
		MultivariativeTest<int> second_sale_ab = new MultivariativeTest<int>(
			0,
			"SecondSale", "AB::IAP::SecondSale", new []{
				new VariativeCase<int>("5Days", 0, 5),
				new VariativeCase<int>("12Days", 1, 12)}, true);
		ProductSaleManager.s_days_until_second_sale_start = second_sale_ab.Value;
	}

	private void on_purchase_successful_listener(IAPOffer offer)
	{
		Dictionary<string, List<string>> entitlement_info = offer.entitlement_info;
		// A purchase granting RemoveAds stores the flag value 1, which makes every later
		// starter-pack check return early.
		if(entitlement_info.ContainsKey("RemoveAds"))
		{
			PlayerPrefs.SetInt(GameSaveKeys.get_save_key(GameSaveKeys.Ids.StarterPackDisabledFromPurchase),1);
		}
		calc_if_starter_pack_is_enabled();
	}

	private void on_iap_initialized_listener()
	{
		calc_if_starter_pack_is_enabled();
	}

	private void on_application_resume_listener(bool new_session_started)
	{
		IAPManager.Instance.process_sales();
	}

	/// <summary>
	/// Priority order: starter pack first, then the shop if a sale is active, otherwise an
	/// interstitial. Returns true only when an offer or the shop was opened. IsAnySaleActive is not
	/// recomputed here.
	/// </summary>
	public bool try_to_execute_sales_logic()
	{
		if(try_to_show_starter_pack())
		{
			return true;
		}
		if(IsAnySaleActive)
		{
			DialogShop.open_shop(ShopDisplaySource.AutoOpen);
			return true;
		}
		this.m_ad_system.show_new_session_interstitial();
		return false;
	}

	/// <summary>
	/// iOS and the purchase flag both return early without changing StarterPackEnabled. Otherwise
	/// the A/B value is applied, but during the first app session disable_time stays MaxValue, so
	/// curr &lt; disable_time holds and the pack is turned off. In later sessions disable_time
	/// equals curr, the test fails, and the A/B value stands.
	/// </summary>
	private void calc_if_starter_pack_is_enabled()
	{
		if(Platforms.IsiOS)
		{
			return;
		}
		if(PlayerPrefs.HasKey(GameSaveKeys.get_save_key(GameSaveKeys.Ids.StarterPackDisabledFromPurchase)) &&
			PlayerPrefs.GetInt(GameSaveKeys.get_save_key(GameSaveKeys.Ids.StarterPackDisabledFromPurchase),0)==1)
		{
			return;
		}
		StarterPackEnabled = ABVariables.STARTER_PACK_ENABLED.Value;
		s_starter_pack_type = ABVariables.STARTER_PACK_VARIATION.Value;
		DateTime curr = DateTime.UtcNow;

		DateTime disable_time = DateTime.MaxValue;
		if (!StateScript.IsFirstAppSession)
		{
			disable_time = curr;
		}

		if (curr < disable_time)
		{
			if(IAPManager.Instance.MadePurchaseEver)
			{
				Debug.Log("----- Starter Pack Disabled because a purchase has been made before. -----");
				PlayerPrefs.SetInt(GameSaveKeys.get_save_key(GameSaveKeys.Ids.StarterPackDisabledFromPurchase),1);
			}
			StarterPackEnabled = false;
		}
	}
	
	/// <summary>
	/// The pack is offered at most three times, at least 48 hours apart. A missing last-shown date
	/// defaults to MinValue, so the first offer can show at once.
	/// </summary>
	private bool try_to_show_starter_pack()
	{
		Debug.Log("--- try_to_show_starter_pack ---");
		calc_if_starter_pack_is_enabled();
		if(!StarterPackEnabled || s_tutorial_popup.IsNewTutorialActive)
		{
			return false;
		}

		//Show Test Starter Pack with variables from server
		DateTime curr = DateTime.UtcNow;
		int times_shown = PlayerPrefs.GetInt(GameSaveKeys.get_save_key(GameSaveKeys.Ids.StarterPackSaleTimesShown), 0 );
		if(times_shown < 3)
		{
			DateTime dateLastShown = TimeUtility.get_date_from_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.StarterPackSaleLastShown), DateTime.MinValue);
			DateTime dateForNextShow = dateLastShown.Add (new TimeSpan (0, 48, 0, 0)); //wait 48 hours to show
			if(curr >= dateForNextShow)
			{
				// The count and date are saved before the loader is looked up, so a showing is
				// counted even if no loader is found.
				TimeUtility.save_date_with_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.StarterPackSaleLastShown), curr);
				PlayerPrefs.SetInt(GameSaveKeys.get_save_key(GameSaveKeys.Ids.StarterPackSaleTimesShown), times_shown + 1 );
				// Looks for a scene object named after the type, e.g. "StarterPackA_Loader".
				GameObject loader_go = GameObject.Find(s_starter_pack_type + "_Loader");
				if (loader_go != null)
				{
					ResourceLoader loader = loader_go.GetComponent<ResourceLoader>();
					if (loader != null)
					{
						this.m_dialog_manager.open_from_loader(loader);
						if (ProductSaleManager.on_show_starter_pack_event != null)
						{
							ProductSaleManager.on_show_starter_pack_event(s_starter_pack_type);
						}
						return true;
					}
				}
			}

		}
				
		return false;
	}

	private static string create_activation_save_key(GameSaveKeys.Ids id)
	{
		return GameSaveKeys.get_save_key(id) + ACTIVIATION_DATE_SAVE_KEY_SUFFIX;
	}
	
	private static string create_start_save_key(GameSaveKeys.Ids id)
	{
		return GameSaveKeys.get_save_key(id) + START_DATE_SAVE_KEY_SUFFIX;
	}

	public static bool calculate_is_sale_active()
	{
		if(IsDebugSaleActive)
		{
			return true;
		}
		string activate_date_save_key_first = create_activation_save_key(GameSaveKeys.Ids.PrimaryCoinSale);
		string start_date_save_key_first = create_start_save_key(GameSaveKeys.Ids.PrimaryCoinSale);
		string activate_date_save_key_second = create_activation_save_key(GameSaveKeys.Ids.SecondaryCoinSale);
		string start_date_save_key_second = create_start_save_key(GameSaveKeys.Ids.SecondaryCoinSale);
		//save/load activation date
		DateTime curr = DateTime.UtcNow;
		DateTime start_date_first_sale = TimeUtility.get_date_from_key(start_date_save_key_first, DateTime.MaxValue);
		DateTime start_date_second_sale = TimeUtility.get_date_from_key(start_date_save_key_second, DateTime.MaxValue);
		// The first sale's start date is written only once: now plus 1 or 3 days, and only for a
		// new player or a new version.
		if(StateScript.IsNewPlayer || sGame.IsNewVersion)
		{
			if(!TimeUtility.has_date_with_key(start_date_save_key_first))
			{
				TimeUtility.save_date_with_key(start_date_save_key_first,curr.Add (new TimeSpan(s_days_until_first_sale_start, 0,0,0)));
			}
		}

		// Returns before the flags are reset below, so they keep their earlier values until the
		// FTUE tutorial is done.
		if(!s_tutorial_popup.IsFTUETutorialDone)
		{
			return false;
		}
				
		//first sale
		DateTime first_sale_activation_date = TimeUtility.get_date_from_key( start_date_save_key_first, DateTime.MaxValue );
		DateTime first_sale_expiration_date = DateTime.MaxValue;
		DateTime first_sale_exposure_date = TimeUtility.get_date_from_key( activate_date_save_key_first, DateTime.MaxValue );

		IsFirstSaleActive = false;
		IsSecondSaleActive = false;
		
		// The first_sale_exposure_date wasn't found in PlayerPrefs/the player has not received "first exposure timing" this play session
		if(first_sale_exposure_date == DateTime.MaxValue)
		{
			//The first sale hasn't started yet
			if(first_sale_activation_date > curr)
			{
				return false;
			}
			else
			{
				//The first sale should've started during this play session and this is the first time we're deciding to show the first IAP
				first_sale_exposure_date = curr;
				TimeUtility.save_date_with_key(activate_date_save_key_first, first_sale_exposure_date);
				IsFirstSaleActive = true;
				CurrSaleActivationDate = first_sale_exposure_date;
				return true;
			}
		}
		
		// For example, an exposure at Monday 10:00 expires Tuesday 10:00; any time up to then, the
		// first sale stays active.
		first_sale_expiration_date = first_sale_exposure_date.Add (new TimeSpan (SALE_DURATION_IN_DAYS, 0,0,0));
		bool has_expired = first_sale_expiration_date < curr;
		IsFirstSaleActive = first_sale_exposure_date <= curr && !has_expired;

		if(IsFirstSaleActive)
		{
			CurrSaleActivationDate = first_sale_exposure_date;
			return IsFirstSaleActive;
		}
		
		//second sale
		DateTime second_sale_activation_date = TimeUtility.get_date_from_key( start_date_save_key_second, DateTime.MaxValue );
		DateTime second_sale_exposure_date = TimeUtility.get_date_from_key( activate_date_save_key_second, DateTime.MaxValue );
		
		DateTime second_sale_expiration_date = DateTime.MaxValue;
		
		// The first time this point is reached, the second sale is scheduled after the first one's
		// expiry, e.g. Tuesday 10:00 plus 5 days gives Sunday 10:00.
		if(second_sale_activation_date == DateTime.MaxValue)
		{
			second_sale_activation_date = first_sale_expiration_date.Add(new TimeSpan(s_days_until_second_sale_start, 0,0,0));
			TimeUtility.save_date_with_key(start_date_save_key_second, second_sale_activation_date);
		}

		// A stored exposure that has not expired keeps the second sale active. The bare block
		// below runs only when that return did not, and clears the exposure so a new round can
		// start.
		if(second_sale_exposure_date != DateTime.MaxValue)
		{
			second_sale_expiration_date = second_sale_exposure_date.Add (new TimeSpan (SALE_DURATION_IN_DAYS, 0,0,0));
			//second sale is active and being displayed
			if(second_sale_expiration_date >= curr)
			{
				IsSecondSaleActive = true;
				CurrSaleActivationDate = second_sale_exposure_date;
				return true;
			}
			{
				second_sale_exposure_date = DateTime.MaxValue;
				TimeUtility.save_date_with_key(activate_date_save_key_second, second_sale_exposure_date);
			}
		}

		// Starts a new round of the second sale and schedules the next start one day plus the
		// spacing later. With 5-day spacing, a sale shown Sunday 10:00 expires Monday 10:00 and
		// the next one can start Saturday 10:00.
		if(second_sale_activation_date <= curr && second_sale_exposure_date == DateTime.MaxValue)
		{
			//The second sale should've started and this is the first time we're deciding to show it
			second_sale_exposure_date = curr;
			second_sale_expiration_date = second_sale_exposure_date.Add (new TimeSpan (SALE_DURATION_IN_DAYS, 0,0,0));
			TimeUtility.save_date_with_key(activate_date_save_key_second, second_sale_exposure_date);

			//Add second sale spacing after second sale expiration date
			second_sale_activation_date = second_sale_expiration_date.Add(new TimeSpan(s_days_until_second_sale_start, 0,0,0));
			TimeUtility.save_date_with_key(start_date_save_key_second, second_sale_activation_date);
			IsSecondSaleActive = true;
			CurrSaleActivationDate = second_sale_exposure_date;
			return true;
		}
				
		return false;
	}

	/// <summary>
	/// Counts down to activation plus one day, formatted from the Hours, Minutes and Seconds
	/// components, e.g. 3h 25m 4s gives "03:25:04". Once the end has passed, it shows zero and asks
	/// IAPManager to reprocess sales.
	/// </summary>
	public static void update_time_remaining_on_sale()
	{
		if(!IsAnySaleActive)
		{
			return;
		}
		DateTime first_exp = CurrSaleActivationDate.Add (new TimeSpan (SALE_DURATION_IN_DAYS, 0,0,0));
		TimeSpan left = first_exp - DateTime.UtcNow;
		//force process sales to take place
		if(left < TimeSpan.Zero)
		{
			left = TimeSpan.Zero;
			IAPManager.Instance.process_sales();
		}
		SaleTimeRemaining = string.Format("{0:D2}:{1:D2}:{2:D2}", left.Hours, left.Minutes,  left.Seconds);
	}

	/// <summary>
	/// These calls are compiled out unless DEBUG is defined. A debug sale makes
	/// calculate_is_sale_active return true at once, with the countdown starting now.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	public void activate_sale_now_debug()
	{
		IsDebugSaleActive = true;
		CurrSaleActivationDate = DateTime.UtcNow;
		IAPManager.Instance.process_sales();
		
	}
	[System.Diagnostics.Conditional("DEBUG")]
	public void deactivate_all_sales_now_debug()
	{
		IsDebugSaleActive = false;
		IAPManager.Instance.process_sales();
	}
	[System.Diagnostics.Conditional("DEBUG")]
	public void force_1_minute_sale()
	{
	}
}
