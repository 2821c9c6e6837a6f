using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Wellezo.Core.Util;

public class OfferPackManager : MonoBehaviourSingleton<OfferPackManager>, INamedValueProvider, ICallbackProvider
{
	#region Constants
	private static bool s_group_offers_enabled = false;
	#endregion

	#region Editor Members
	[SerializeField] private ResourceID m_starter_pack_dialog;
	[SerializeField] private ResourceID m_starter_pack_group_dialog;
	[SerializeField] private ResourceID m_single_offer_shop_object_resource_id;
	[SerializeField] private ResourceID m_multiple_offer_shop_object_resource_id;
	[SerializeField] private OfferPackBase m_default_shop_pack;
	[SerializeField] private OfferPackBase[] m_offer_packs_by_priority;
	[SerializeField] private float m_time_remaining_update_frequency = 0.9f;
	[SerializeField] private float m_activation_coroutine_frequency = 10; //time in seconds	
	[SerializeField] private float m_miss_out_button_wait_time = 5; //time in seconds
	#endregion

	#region Named Values
	private NamedValueBool m_offer_is_active;
	private NamedValueBool m_offer_use_larger_icons;
	private NamedValueString m_offer_title;
	private NamedValueString m_offer_time_remaining;
	private NamedValueString m_offer_text;
	private NamedValueString m_offer_value;
	private NamedValueBool m_offer_miss_out_enabled;

	//focused member fields (each offer has an on sale spot but they can't ALL be on sale)
	private NamedValueString m_default_offer_strike_through_price;
	private NamedValueString m_default_offer_price;
	private NamedValueInt m_default_offer_primary_currency;
	private NamedValueInt m_default_offer_premium_currency;
	private NamedValueInt m_default_offer_secondary_currency;
	private NamedValueBool m_default_offer_secondary_currency_available;
	private NamedValueBool m_default_offer_primary_currency_available;
	private NamedValueBool m_default_offer_premium_currency_available;

	private NamedValueString m_focused_offer_strike_through_price;
	private NamedValueString m_focused_offer_price;
	private NamedValueInt m_focused_offer_primary_currency;
	private NamedValueInt m_focused_offer_premium_currency;
	private NamedValueInt m_focused_offer_secondary_currency;
	private NamedValueBool m_focused_offer_secondary_currency_available;
	private NamedValueBool m_focused_offer_primary_currency_available;
	private NamedValueBool m_focused_offer_premium_currency_available;
	private NamedValueBool m_focused_offer_is_sold_out;

	//All offer package values are the length of a dialog
	// the item is set to active false when not in use
	private NamedValueString[] m_offer_strike_through_price;
	private NamedValueString[] m_offer_price;
	private NamedValueInt[] m_offer_primary_currency;
	private NamedValueInt[] m_offer_premium_currency;
	private NamedValueInt[] m_offer_secondary_currency;
	private NamedValueBool[] m_offer_secondary_currency_available;
	private NamedValueBool[] m_offer_is_sold_out;

	//static values that apply to all offer packs
	private NamedValueObject m_offer_secondary_currency_atlas;
	private NamedValueString m_offer_secondary_currency_sprite_name;
	private NamedValueObject m_offer_bundle_shop_object;
	#endregion

	private GameObject m_offer_pack_dialog_instance;
	private bool m_coroutine_active;
	private int m_focused_iap_element_position = -1;

	public OfferPackBase ActivatedOfferThisSession
	{
		get; private set;
	}

	public OfferPackBase CurrentPack
	{
		get; private set;
	}

	public PlayerResourceType SecondaryCurrencyType
	{
		get; private set;
	}

	public static bool GroupOffersEnabled
	{
		get { return s_group_offers_enabled; }
		set
		{
			s_group_offers_enabled = value;
			MonoBehaviourSingleton<OfferPackManager>.Instance.update_offer_bundle();
		}
	}

	public OfferPackBase[] Packs
	{
		get { return m_offer_packs_by_priority; }
	}

	public OfferPackBase DefaultShopPack
	{
		get { return m_default_shop_pack; }
	}

	public bool IsOfferActive
	{
		get
		{
			if (m_offer_is_active == null)
			{
#if LOGGING_ENABLED
				Logger.Log("Trying to access a null offer on the OfferPackManager!");
#endif
				return false;
			}

			return m_offer_is_active.get_value();
		}
	}

	public OfferPackBase LastExpiredPack
	{
		get
		{
			OfferPackBase expired = null;
			DateTime date = new DateTime();
			for (int i = 0; i < MonoBehaviourSingleton<OfferPackManager>.Instance.Packs.Length; ++i)
			{
				OfferPackBase package = Packs[i];
				if (package.ExpireDate > date)
				{
					date = package.ExpireDate;
					expired = package;
				}
			}
			return expired;
		}
	}

	public int FocusOfferPosition
	{
		get { return m_focused_iap_element_position; }
	}

	public static event Action on_offer_activated_event;
	public static event Action on_offer_deactivated_event;

	private void update_offer_bundle()
	{
		if (CurrentPack != null)
		{
			bool multiple = CurrentPack.OfferPackIAPElements.Length > 1 && GroupOffersEnabled;
			m_offer_bundle_shop_object.set_value(MonoBehaviourSingleton<ResourceManager>.Instance.load_prefab(multiple ? m_multiple_offer_shop_object_resource_id : m_single_offer_shop_object_resource_id));
		}
	}

	public void register_named_values()
	{
		m_offer_is_active = NamedValueRegistry.Root.set_bool("OfferPackManager.IsOfferActive", false);
		m_offer_use_larger_icons = NamedValueRegistry.Root.set_bool("OfferPackManager.UseLargerIcons", false);
		m_offer_title = NamedValueRegistry.Root.set_string("OfferPackManager.OfferTitle", string.Empty);
		m_offer_value = NamedValueRegistry.Root.set_string("OfferPackManager.OfferValue", string.Empty);
		m_offer_text = NamedValueRegistry.Root.set_string("OfferPackManager.OfferText", string.Empty);
		m_offer_miss_out_enabled = NamedValueRegistry.Root.set_bool("OfferPackManager.MissOutEnabled", false);

		m_offer_primary_currency = new NamedValueInt[4];
		m_offer_premium_currency = new NamedValueInt[4];
		m_offer_secondary_currency = new NamedValueInt[4];
		m_offer_strike_through_price = new NamedValueString[4];
		m_offer_price = new NamedValueString[4];
		m_offer_secondary_currency_available = new NamedValueBool[4];
		m_offer_is_sold_out = new NamedValueBool[4];

		m_default_offer_strike_through_price = NamedValueRegistry.Root.set_string("OfferPackManager.StrikeThroughPrice", string.Empty);
		m_default_offer_price = NamedValueRegistry.Root.set_string("OfferPackManager.Price", string.Empty);
		m_default_offer_primary_currency = NamedValueRegistry.Root.set_int("OfferPackManager.PrimaryCurrencyAmount", 0);
		m_default_offer_premium_currency = NamedValueRegistry.Root.set_int("OfferPackManager.PremiumCurrencyAmount", 0);
		m_default_offer_secondary_currency = NamedValueRegistry.Root.set_int("OfferPackManager.SecondaryCurrencyAmount", 0);
		m_default_offer_secondary_currency_available = NamedValueRegistry.Root.set_bool("OfferPackManager.SecondaryCurrencyAvailable", false);
		m_default_offer_primary_currency_available = NamedValueRegistry.Root.set_bool("OfferPackManager.PrimaryCurrencyAvailable", false);
		m_default_offer_premium_currency_available = NamedValueRegistry.Root.set_bool("OfferPackManager.PremiumCurrencyAvailable", false);

		m_focused_offer_strike_through_price = NamedValueRegistry.Root.set_string("OfferPackManager.StrikeThroughPrice.Focused", string.Empty);
		m_focused_offer_price = NamedValueRegistry.Root.set_string("OfferPackManager.Price.Focused", string.Empty);
		m_focused_offer_primary_currency = NamedValueRegistry.Root.set_int("OfferPackManager.PrimaryCurrencyAmount.Focused", 0);
		m_focused_offer_premium_currency = NamedValueRegistry.Root.set_int("OfferPackManager.PremiumCurrencyAmount.Focused", 0);
		m_focused_offer_secondary_currency = NamedValueRegistry.Root.set_int("OfferPackManager.SecondaryCurrencyAmount.Focused", 0);
		m_focused_offer_secondary_currency_available = NamedValueRegistry.Root.set_bool("OfferPackManager.SecondaryCurrencyAvailable.Focused", false);
		m_focused_offer_primary_currency_available = NamedValueRegistry.Root.set_bool("OfferPackManager.PrimaryCurrencyAvailable.Focused", false);
		m_focused_offer_premium_currency_available = NamedValueRegistry.Root.set_bool("OfferPackManager.PremiumCurrencyAvailable.Focused", false);
		m_focused_offer_is_sold_out = NamedValueRegistry.Root.set_bool("OfferPackManager.IsSoldOut.Focused", false);

		m_offer_bundle_shop_object = NamedValueRegistry.Root.set_object("OfferPackManager.CurrentOfferBundleObject", null as GameObject);

		//set positional named values
		for (int i = 0; i < 4; ++i)
		{
			m_offer_primary_currency[i] = NamedValueRegistry.Root.set_int(string.Format("OfferPackManager.PrimaryCurrencyAmount.Position{0}", i), 0);
			m_offer_premium_currency[i] = NamedValueRegistry.Root.set_int(string.Format("OfferPackManager.PremiumCurrencyAmount.Position{0}", i), 0);
			m_offer_secondary_currency[i] = NamedValueRegistry.Root.set_int(string.Format("OfferPackManager.SecondaryCurrencyAmount.Position{0}", i), 0);
			m_offer_strike_through_price[i] = NamedValueRegistry.Root.set_string(string.Format("OfferPackManager.StrikeThroughPrice.Position{0}", i), string.Empty);
			m_offer_price[i] = NamedValueRegistry.Root.set_string(string.Format("OfferPackManager.Price.Position{0}", i), string.Empty);
			m_offer_secondary_currency_available[i] = NamedValueRegistry.Root.set_bool(string.Format("OfferPackManager.SecondaryCurrencyAvailable.Position{0}", i), false);
			m_offer_is_sold_out[i] = NamedValueRegistry.Root.set_bool(string.Format("OfferPackManager.IsSoldOut.Position{0}", i), false);
		}

		m_offer_secondary_currency_atlas = NamedValueRegistry.Root.set_object("OfferPackManager.SecondaryCurrencySpriteAtlas", null as GameObject);
		m_offer_secondary_currency_sprite_name = NamedValueRegistry.Root.set_string("OfferPackManager.SecondaryCurrencySpriteName", string.Empty);
		m_offer_time_remaining = NamedValueRegistry.Root.set_string("OfferPackManager.TimeRemaining", string.Empty);
	}

	public void register_callbacks(bool for_validation = false)
	{
		DefaultCallbackRegistry.Instance.register_callback("OfferPackManager.on_purchase_starter_pack", on_purchase_starter_pack);
		DefaultCallbackRegistry.Instance.register_callback("OfferPackManager.on_purchase_focus_offer_pack", on_purchase_focus_offer_pack);
		DefaultCallbackRegistry.Instance.register_callback("OfferPackManager.on_purchase_position0_offer_pack", on_purchase_position0_offer_pack);
		DefaultCallbackRegistry.Instance.register_callback("OfferPackManager.on_purchase_position1_offer_pack", on_purchase_position1_offer_pack);
		DefaultCallbackRegistry.Instance.register_callback("OfferPackManager.on_purchase_position2_offer_pack", on_purchase_position2_offer_pack);
		DefaultCallbackRegistry.Instance.register_callback("OfferPackManager.on_purchase_position3_offer_pack", on_purchase_position3_offer_pack);
		DefaultCallbackRegistry.Instance.register_callback("OfferPackManager.on_open_starter_pack_dialog", on_open_starter_pack_dialog);
	}

	public void init()
	{
		StopwatchHelper.Start(string.Empty);

		GroupOffersEnabled = ABVariables.GROUPPACKS_ENABLED.Value;

		register_named_values();
		register_callbacks();

		IAPManager.on_purchase_successful_event += on_purchase_successful_listener;
		Main.on_before_save_event += on_before_save_listener;
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;

		if (!IAPManager.Instance.Initialized)
		{
			IAPManager.on_initialized_event += on_iap_manager_initialized_listener;
		}

		foreach (OfferPackBase pack in Packs)
		{
			pack.init();

			if (pack.IsOfferActive)
			{
				update_offer_values(pack, true);
			}
		}

		if (CurrentPack == null)
		{
			update_offer_values(m_default_shop_pack, false);
		}

		StartCoroutine(activation_check_coroutine());
		StartCoroutine(countdown_update_coroutine());

		StopwatchHelper.Stop(string.Empty);
	}

	public void activate_pack(OfferPackBase offer, string status_msg)
	{
		//starter pack being deactivated while the MOTD is open will cause it to break
		if (!DialogWelcomeBack.IsDisplayed && offer.CanShowDialog && !MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing)
		{
			open_starter_pack_dialog(offer);
		}

		offer.activate();
		ActivatedOfferThisSession = offer;
		update_offer_values(offer, true);
	}

	protected IEnumerator activation_check_coroutine()
	{
		m_coroutine_active = true;
		while (true)
		{
			foreach (OfferPackBase o in Packs)
			{
				if (o.IsActivationRequirementMet && IsReadyForActivation)
				{
					MonoBehaviourSingleton<OfferPackManager>.Instance.activate_pack(o, "Show (Coroutine)");
					m_coroutine_active = false;
					yield break;
				}
			}

			yield return new WaitForSeconds(m_activation_coroutine_frequency);
		}
	}

	public bool show_placement_out_of_coins()
	{
		foreach (OfferPackBase pack in Packs)
		{
			if (pack.CanShowPlacementOutOfCoins)
			{
				activate_pack(pack, "Show (Out of Coins)");
				pack.HasShownPlacementOutOfCoin = true;
				return true;
			}
		}

		return false;
	}

	public void update_current_pack()
	{
		if (CurrentPack != null)
		{
			update_offer_values(CurrentPack, false);
		}
	}

	private void update_offer_values(OfferPackBase offer, bool has_offer_activated_activate)
	{
		m_offer_use_larger_icons.set_value(offer.UseLargerIcons);
		m_offer_title.set_value(offer.Title);
		m_offer_text.set_value(offer.OfferText);
		m_offer_value.set_value(offer.OfferValueText);

		for (int i = 0; i < 4; ++i)
		{
			OfferPackIAPElement element = offer.get_iap_element_by_position(i);
			if (element != null)
			{
				m_offer_is_sold_out[i].set_value(element.IsSoldOut);
				m_offer_primary_currency[i].set_value(element.PrimaryCurrency);
				m_offer_premium_currency[i].set_value(element.PremiumCurrency);
				m_offer_secondary_currency[i].set_value(element.SecondaryCurrency);
				m_offer_secondary_currency_available[i].set_value(element.SecondaryCurrency > 0 && SecondaryCurrencyType != PlayerResourceType.Invalid);
				m_offer_strike_through_price[i].set_value(element.StrikeThroughPriceText);
				m_offer_price[i].set_value(string.IsNullOrEmpty(element.PriceText) ? "Buy" : element.PriceText);
			}
			else
			{
				m_offer_is_sold_out[i].set_value(true);//not active, so sold out
			}
		}

		//set data for default item
		OfferPackIAPElement default_element = offer.get_default_iap_element();
		update_default_offer_values(default_element);

		//set data for focused item
		if (GroupOffersEnabled)
		{
			OfferPackIAPElement selected_element = offer.get_iap_element_by_position(m_focused_iap_element_position);
			if (selected_element == null || selected_element.IsSoldOut)
			{
				m_focused_iap_element_position = offer.get_random_available_iap_element_position();
			}
		}
		else
		{
			m_focused_iap_element_position = default_element.Position;
		}

		if (m_focused_iap_element_position > -1)
		{
			update_focused_offer_values(offer.get_iap_element_by_position(m_focused_iap_element_position));
		}

		if (has_offer_activated_activate)
		{
			m_offer_is_active.set_value(true);
			CurrentPack = offer;
			ActivatedOfferThisSession = offer;
			update_offer_bundle();
			if (on_offer_activated_event != null)
			{
				on_offer_activated_event();
			}
		}
	}

	private void update_default_offer_values(OfferPackIAPElement iap_element)
	{
		m_default_offer_primary_currency.set_value(iap_element.PrimaryCurrency);
		m_default_offer_premium_currency.set_value(iap_element.PremiumCurrency);
		m_default_offer_secondary_currency.set_value(iap_element.SecondaryCurrency);
		m_default_offer_secondary_currency_available.set_value(iap_element.SecondaryCurrency > 0 && SecondaryCurrencyType != PlayerResourceType.Invalid);
		m_default_offer_primary_currency_available.set_value(iap_element.PrimaryCurrency > 0);
		m_default_offer_premium_currency_available.set_value(iap_element.PremiumCurrency > 0);
		m_default_offer_strike_through_price.set_value(iap_element.StrikeThroughPriceText);
		m_default_offer_price.set_value(string.IsNullOrEmpty(iap_element.PriceText) ? "Buy" : iap_element.PriceText);
	}

	private void update_focused_offer_values(OfferPackIAPElement iap_element)
	{
		m_focused_offer_is_sold_out.set_value(iap_element.IsSoldOut);
		m_focused_offer_primary_currency.set_value(iap_element.PrimaryCurrency);
		m_focused_offer_premium_currency.set_value(iap_element.PremiumCurrency);
		m_focused_offer_secondary_currency.set_value(iap_element.SecondaryCurrency);
		m_focused_offer_secondary_currency_available.set_value(iap_element.SecondaryCurrency > 0 && SecondaryCurrencyType != PlayerResourceType.Invalid);
		m_focused_offer_primary_currency_available.set_value(iap_element.PrimaryCurrency > 0);
		m_focused_offer_premium_currency_available.set_value(iap_element.PremiumCurrency > 0);
		m_focused_offer_strike_through_price.set_value(iap_element.StrikeThroughPriceText);
		m_focused_offer_price.set_value(string.IsNullOrEmpty(iap_element.PriceText) ? "Buy" : iap_element.PriceText);
	}

	private void on_before_save_listener()
	{
		foreach (OfferPackBase pack in Packs)
		{
			pack.save();
		}
	}

	private void on_purchase_successful_listener(IAPOffer offer)
	{
		foreach (OfferPackBase pack in Packs)
		{
			OfferPackIAPElement iap_element = pack.get_offer_iap_element_by_name(offer.Name);
			if (iap_element != null)
			{
				iap_element.award_product();

				//always get the next offer pack after a purchase
				if (pack == CurrentPack)
				{
					OfferPackIAPElement default_element = CurrentPack.get_default_iap_element();
					if (CurrentPack.AllSoldOut || (!GroupOffersEnabled && default_element.IsSoldOut))
					{
						deactivate_current_pack();
					}
					else
					{
						m_focused_iap_element_position = -1;
						update_offer_values(CurrentPack, false);
					}
				}

				//close our pop up if we finally purchased all items
				if (m_offer_pack_dialog_instance != null)
				{
					if (CurrentPack == null || CurrentPack.AllSoldOut)
					{
						MonoBehaviourSingleton<DialogManager>.Instance.close(m_offer_pack_dialog_instance);
					}
				}

				//no need to continue if we've found our match
				break;
			}
		}
	}

	private void on_application_resume_listener(bool new_session)
	{
		if (new_session && ActivatedOfferThisSession != null && ActivatedOfferThisSession.IsTimerExpired)
		{
			//start fresh after an offer has been activated (player ignores it too long)
			ActivatedOfferThisSession = null;
			deactivate_current_pack();

			//if the player has an item in the offer pack queue restart it again
			if (!m_coroutine_active)
			{
				StartCoroutine(activation_check_coroutine());
			}
		}
	}

	private void on_iap_manager_initialized_listener()
	{
		//some offers may have been passed during the resume, check again
		foreach (OfferPackBase pack in Packs)
		{
			pack.update_iap_offers();
		}

		update_offer_values((CurrentPack == null) ? m_default_shop_pack : CurrentPack, false);
	}

	public void deactivate_current_pack()
	{
		m_offer_is_active.set_value(false);
		m_offer_bundle_shop_object.set_value(null as GameObject);
		if (CurrentPack != null)
		{
			CurrentPack.deactivate();

			if (on_offer_deactivated_event != null)
			{
				on_offer_deactivated_event();
			}

			CurrentPack = null;
		}
		else
		{
#if LOGGING_ENABLED
			Logger.logError("Deactivated current pack was called, but the current pack is null");
#endif
		}

		update_offer_values(m_default_shop_pack, false);
	}

	private void on_open_starter_pack_dialog(int index_in, GameObject object_in)
	{
		if (CurrentPack == null || !CurrentPack.CanShowDialog)
		{
			DialogShop.open_shop(ShopDisplaySource.OfferPackToast);
		}
		else
		{
			open_starter_pack_dialog(CurrentPack);
		}
	}

	private void on_offer_pack_dialog_closed_listener(DialogBase dialog)
	{
		dialog.on_destroy_event -= on_offer_pack_dialog_closed_listener;

		MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner(false);
		m_offer_pack_dialog_instance = null;

		AdSystem.enable_interstitials();
	}

	private void open_starter_pack_dialog(OfferPackBase offer)
	{
		m_offer_miss_out_enabled.set_value(false);

		if (GroupOffersEnabled && offer.OfferPackIAPElements.Length > 1)
		{
			m_offer_pack_dialog_instance = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_starter_pack_group_dialog, null);
		}
		else
		{
			m_offer_pack_dialog_instance = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_starter_pack_dialog, null);
		}

		//register to dialog
		m_offer_pack_dialog_instance.GetComponent<DialogBase>().on_destroy_event += on_offer_pack_dialog_closed_listener;

		MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.disable_banner();
		AdSystem.disable_interstitials();

		GameHelper.wait_to_call(this, wait_for_miss_out_button, m_miss_out_button_wait_time, false);
	}

	private void on_purchase_starter_pack(int index_in, GameObject object_in)
	{
		purchase_current_pack((IAPPurchaseSource)index_in, -1);
	}

	private void on_purchase_focus_offer_pack(int index_in, GameObject object_in)
	{
		purchase_current_pack((IAPPurchaseSource)index_in, m_focused_iap_element_position);
	}

	private void on_purchase_position0_offer_pack(int index_in, GameObject object_in)
	{
		purchase_current_pack((IAPPurchaseSource)index_in, 0);
	}

	private void on_purchase_position1_offer_pack(int index_in, GameObject object_in)
	{
		purchase_current_pack((IAPPurchaseSource)index_in, 1);
	}

	private void on_purchase_position2_offer_pack(int index_in, GameObject object_in)
	{
		purchase_current_pack((IAPPurchaseSource)index_in, 2);
	}

	private void on_purchase_position3_offer_pack(int index_in, GameObject object_in)
	{
		purchase_current_pack((IAPPurchaseSource)index_in, 3);
	}

	private void wait_for_miss_out_button()
	{
		m_offer_miss_out_enabled.set_value(true);
	}

	public void purchase_current_pack(IAPPurchaseSource source, int element_position)
	{
		//this can be called on the default pack too, adjust
		OfferPackBase offer = m_default_shop_pack;
		if (CurrentPack != null)
		{
			offer = CurrentPack;
		}

		OfferPackIAPElement iap_element = offer.get_default_iap_element();

		if (element_position >= 0)
		{
			iap_element = offer.get_iap_element_by_position(element_position);
		}

		if (iap_element == null)
		{
#if LOGGING_ENABLED
			Logger.logError("Cannot purchase the current pack, OfferPackIAPElement is null");
#endif
			return;
		}

		iap_element.purchase(source);
	}

	IEnumerator countdown_update_coroutine()
	{
		while (true)
		{
			if (CurrentPack != null)
			{
				m_offer_time_remaining.set_value(CurrentPack.TimeRemainingText);
			}
			yield return new WaitForSeconds(m_time_remaining_update_frequency);
		}
	}

	private void Awake()
	{
		MonoBehaviourSingleton<OfferPackManager>.Instance = this;
	}

	public OfferPackBase find_offer_pack_by_leanplum_id(string offer_name_leanplum_id)
	{
		foreach (OfferPackBase pack in Packs)
		{
			for (int i = 0; i < pack.OfferPackIAPElements.Length; ++i)
			{
				if (pack.OfferPackIAPElements[i].OfferName == ABVariables.get_string(offer_name_leanplum_id, null))
				{
					return pack;
				}
			}
		}

#if LOGGING_ENABLED
		Logger.logWarning("No offer pack was found that meets the leanplum id of " + offer_name_leanplum_id);
#endif

		return null;
	}

	public void set_current_secondary_currency_type(PlayerResourceType resource_type, UIAtlas atlas, string sprite_name)
	{
		SecondaryCurrencyType = resource_type;
		m_offer_secondary_currency_atlas.set_value(atlas.gameObject);
		m_offer_secondary_currency_sprite_name.set_value(sprite_name);

		for (int i = 0; i < 4; ++i)
		{
			m_offer_secondary_currency_available[i].set_value(CurrentPack != null && i < CurrentPack.OfferPackIAPElements.Length && CurrentPack.OfferPackIAPElements[i].SecondaryCurrency > 0 && SecondaryCurrencyType != PlayerResourceType.Invalid);
		}
	}

	public void clear_current_secondary_currency_type(PlayerResourceType resource_type)
	{
		if (SecondaryCurrencyType == resource_type)
		{
			SecondaryCurrencyType = PlayerResourceType.Invalid;
			for (int i = 0; i < 4; ++i)
			{
				m_offer_secondary_currency_available[i].set_value(false);
			}
		}
	}

	private bool IsReadyForActivation
	{
		get { return Menus.CurrentScreen == ScreenType.Main && MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs == 0 && !Menus.IsScreenLocked && !Mathf.Approximately(Time.timeScale, 0); }
	}

	public bool IsStarterPackDialogDisplayed
	{
		get { return m_offer_pack_dialog_instance != null; }
	}
}
