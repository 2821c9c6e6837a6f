/*
 * Base for in-game interstitials that sell one IAP offer and move its price point based on how the
 * player responds. The constructor reads per-identifier config from
 * InternalInterstitialIAPSerialData and registers button callbacks and UI named values. When a
 * dismiss time is set, it also creates a countdown timer and hooks its events and per-frame
 * updates. show resolves the offer, opens the dialog and reveals the back button after a delay.
 * Closing by back button, timer expiry or debug dismiss counts a view without purchase and may
 * lower the price point, while a purchase raises it. The view counter and its threshold are
 * static, so every subclass shares them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CyleBex;

public abstract class InternalInterstitialIAP : InternalInterstitialBase, ICallbackProvider, INamedValueProvider
{
	/// <summary>
	/// Each member name matches the Identifier string returned by one of the subclasses in this
	/// document.
	/// </summary>
	public enum InterstitialType
	{
		BonusMode = 0x0,
		ChestPackOne = 0x1,
		ChestPackTwo = 0x2,
		OfflineRegenBoost = 0x3,
		PuzzleSpawn = 0x4,
		RarePrizeChest = 0x5
	}
	
	/// <summary>
	/// Format strings whose {0} takes Identifier, giving for example
	/// InternalInterstitial.BonusMode.Buy; the dismiss-timer string names both the timer and the
	/// countdown named value.
	/// </summary>
	const string DISMISS_TIMER_IDENTIFIER = "InternalInterstitial.{0}.DismissTimer";
	const string DISMISS_BUTTON_ACTIVE_IDENTIFIER = "InternalInterstitial.{0}.DismissButtonActive";
	const string BUY_BUTTON_IDENTIFIER = "InternalInterstitial.{0}.Buy";
	const string BACK_BUTTON_IDENTIFIER = "InternalInterstitial.{0}.Back";
	const string PRICE_IDENTIFIER = "InternalInterstitial.{0}.Price";
	/// <summary>
	/// A single five-second wait object, shared by the dismiss-button coroutine of every instance.
	/// </summary>
	static readonly WaitForSeconds DISMISS_BUTTON_DELAY = new WaitForSeconds(5);
	const string NUM_VIEWS_WITHOUT_PURCHASE_KEY = "InternalInterstitial.NumViewsWithoutPirchase";
	
	/// <summary>
	/// -1 marks the count as not yet loaded; the first constructor that finds it at -1 reads the
	/// saved value.
	/// </summary>
	static int s_num_views_without_purchase = -1;
	
	/// <summary>
	/// Dismissals without purchase needed before the price point drops; rewritten by each
	/// constructor and after each purchase, so the last write applies to every subclass.
	/// </summary>
	static int s_max_views_before_price_point_shift = 5;

	ResourceID m_interstitial_resource_id;
	string m_offer_name;
	NamedValueBool m_dismiss_button_active;
	NamedValueInt m_time_remaining;
	NamedValueString m_offer_price;
	protected IAPOffer m_iap_offer;
	TimerStopwatch m_dismiss_timer;
	DialogBase m_idle_interstitial_dialog;
	object m_coroutine_object;
	
	public static int NumViewsWithoutPurchase
	{
		get 
		{ 
			return s_num_views_without_purchase;  
		}
		
		private set 
		{ 
			s_num_views_without_purchase = value;
			SaveSystem.set_int(NUM_VIEWS_WITHOUT_PURCHASE_KEY, s_num_views_without_purchase);
		}
	}

	/// <summary>
	/// Identifier and register_named_values are virtual, so the subclass overrides run here, before
	/// the subclass constructor body; config for Identifier must already be registered or setup
	/// stops after the defaults.
	/// </summary>
	public InternalInterstitialIAP()
	{
		m_offer_name = string.Empty;
		m_coroutine_object = new object();	 
		
		if(!Application.isPlaying)
		{
			return;
		}
		
		
		InternalInterstitialIAPSerialData serial_data = InternalInterstitialIAPSerialData.get_serial_data(Identifier);
		
		if(serial_data == null)
		{
			return;
		}
		
		m_interstitial_resource_id = serial_data.InterstitialResourceId;
		
		m_offer_name = serial_data.OfferName;
		
		m_ab_variable_name = serial_data.AbVariableName;
		
		register_callbacks();
		register_named_values();
		
		// register_named_values applies the same positive-time test, so the countdown named value
		// exists exactly when the timer does.
		if(serial_data.DismissTime > 0)
		{
			// These timer events are static and fire for every stopwatch, so the listeners compare
			// against this instance's timer identifier.
			TimerStopwatch.on_timer_finished_event += on_timer_finished_listener;			
			TimerStopwatch.on_timer_alert_reached_event += on_timer_alert_reached_listener;
			UnityEventManager.Instance.on_unity_update_event += on_unity_update_listener;
			m_dismiss_timer = TimerManager.add_stopwatch_timer(string.Format(DISMISS_TIMER_IDENTIFIER, Identifier), TimeSpan.FromSeconds(serial_data.DismissTime), TimeSpan.FromSeconds(serial_data.DismissWarningTime), false, true, false);
		}	
		
		IAPPricePointManager.on_price_point_group_updated += on_price_point_group_updated_listener;
		
		
		update_max_views_before_price_point_change();
		
		if(NumViewsWithoutPurchase == -1)
		{
			// Writes the field directly rather than through the setter, so loading does not save
			// the value back.
			s_num_views_without_purchase = SaveSystem.get_int(NUM_VIEWS_WITHOUT_PURCHASE_KEY, 0);
		}
	}
	
	public virtual void register_callbacks(bool for_validation = false)
	{
		DefaultCallbackRegistry.Instance.register_callback(string.Format(BUY_BUTTON_IDENTIFIER, Identifier), on_buy_clicked);
		DefaultCallbackRegistry.Instance.register_callback(string.Format(BACK_BUTTON_IDENTIFIER, Identifier), on_back_clicked);
	}
	
	public virtual void register_named_values()
	{
		m_dismiss_button_active = NamedValueRegistry.Root.set_bool(string.Format(DISMISS_BUTTON_ACTIVE_IDENTIFIER, Identifier), false);
		m_offer_price = NamedValueRegistry.Root.set_string(string.Format(PRICE_IDENTIFIER, Identifier), "Buy");
		
		InternalInterstitialIAPSerialData serial_data = InternalInterstitialIAPSerialData.get_serial_data(Identifier);
		
		if(serial_data.DismissTime > 0)
		{
			m_time_remaining = NamedValueRegistry.Root.set_int(string.Format(DISMISS_TIMER_IDENTIFIER, Identifier), 0);
		}
	}
	
	void on_price_point_group_updated_listener(IAPPricePoint source_price_point)
	{
		update_offer();
	}
	
	/// <summary>
	/// Players who have ever bought get the paid-user cool-down, all others the free-user one.
	/// </summary>
	void update_max_views_before_price_point_change()
	{
		s_max_views_before_price_point_shift = IAPManager.Instance.MadePurchaseEver ? ABVariables.INTERSTITIAL_INTERNAL_PRICE_POINT_COOL_DOWN_PAID_USER.Value : ABVariables.INTERSTITIAL_INTERNAL_PRICE_POINT_COOL_DOWN_FREE_USER.Value;
	}
	
	/// <summary>
	/// Called only after update_offer has found an offer, so overrides may read m_iap_offer without
	/// a null check.
	/// </summary>
	protected virtual void update_reward_visuals()
	{
	}
	
	/// <summary>
	/// Unsubscribes from the previous offer first so the purchase listener is never attached twice.
	/// The price point offer is preferred, with the offer by name as fallback. If both are null,
	/// m_iap_offer stays null and the price text is unchanged.
	/// </summary>
	void update_offer()
	{
		if(m_iap_offer != null)
		{
			m_iap_offer.on_purchase_successful_event -= on_purchase_successful_listener;
		}
		
		m_iap_offer = IAPPricePointManager.Instance.get_current_price_point_offer(m_offer_name);
		
		if(m_iap_offer == null)
		{
			m_iap_offer = IAPManager.Instance.get_offer_by_name(m_offer_name);
		}
		
		if(m_iap_offer == null)
		{
			return;
		}
		
		m_offer_price.Value = m_iap_offer.Price;
		
		m_iap_offer.on_purchase_successful_event += on_purchase_successful_listener;
		
		update_reward_visuals();
	}
	
	/// <summary>
	/// Beyond the base checks, needs a network connection and a store ready for purchases, except
	/// in the editor.
	/// </summary>
	public override bool can_show()
	{
		var base_result = base.can_show();
		if(!base_result)
		{
			return base_result;
		}
		
		if(!NetworkStateManager.isConnected)
		{
			return false;
		}
		
		if(!IAPManager.Instance.ReadyForPurchases && !Application.isEditor)
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// With no resolvable offer the placement fails before the banner is hidden or a dialog opens.
	/// </summary>
	public override void show(string placement_alias, string placement_id)
	{
		update_offer();
		
		if(m_iap_offer == null)
		{
			on_fail(placement_alias, placement_id);
			return;
		}
		
		AdSystemCoinDozer.Instance.disable_banner();
		
		m_offer_price.Value = m_iap_offer.Price;
		
		m_dismiss_button_active.set_value(false);
		
		if(m_dismiss_timer != null)
		{
			// The countdown restarts from the full dismiss time on every show.
			m_dismiss_timer.reset();
			
			m_time_remaining.set_time_tracked_value((int)m_dismiss_timer.TimeRemaining.TotalSeconds);
		}
		
		m_idle_interstitial_dialog = DialogManager.Instance.open_from_id(m_interstitial_resource_id, null).GetComponent<DialogBase>();
		
		if(m_idle_interstitial_dialog != null)
		{
			m_idle_interstitial_dialog.on_destroy_event += on_destroy_listener;
		}
		
		CoroutineManager.Instance.start_coroutine(m_coroutine_object, "display_dismiss_button_coroutine", display_dismiss_button_coroutine());
		
		base.show(placement_alias, placement_id);
	}
	
	IEnumerator display_dismiss_button_coroutine()
	{
		yield return InternalInterstitialIAP.DISMISS_BUTTON_DELAY;
		
		m_dismiss_button_active.set_value(true);
	}

	/// <summary>
	/// Clicks before the dismiss button is revealed, or with no dialog open, are ignored.
	/// </summary>
	public void on_back_clicked(int index, GameObject button)
	{
		if(m_dismiss_button_active == null)
		{
			return;
		}
		
		if(m_idle_interstitial_dialog == null)
		{
			return;
		}
		
		if(m_dismiss_button_active.get_value())
		{
			DialogManager.Instance.close(m_idle_interstitial_dialog.gameObject);
			
			move_price_point_down();
			
			AdSystemCoinDozer.Instance.enable_banner(false);
		}
	}
	
	/// <summary>
	/// The dismissal that brings the count to the threshold lowers this offer's price point and
	/// stores 0. With a threshold of 5, a count of 4 gives 4 + 1 &gt;= 5 and shifts the price,
	/// while counts 0 to 3 just go up by one. The count is shared, but the shift applies only to
	/// this offer name.
	/// </summary>
	protected virtual void move_price_point_down()
	{
		if(NumViewsWithoutPurchase + 1 >= s_max_views_before_price_point_shift)
		{
			IAPPricePointManager.Instance.move_price_point(m_offer_name, -1);
			
			update_offer();
			
			NumViewsWithoutPurchase = 0;
		}
		else
		{
			NumViewsWithoutPurchase++;
		}
	}
	
	/// <summary>
	/// The threshold is re-read because after a purchase the player may now count as a paying user.
	/// </summary>
	protected virtual void move_price_point_up()
	{
		IAPPricePointManager.Instance.move_price_point(m_offer_name, +1);

		update_offer();
		
		update_max_views_before_price_point_change();
		
		NumViewsWithoutPurchase = 0;
	}
	
	void on_buy_clicked(int index, GameObject button)
	{
		on_click(BUY_BUTTON_IDENTIFIER);
		
		ShopManager.Instance.attempt_purchase(m_iap_offer, "InternalInterstitial", null);
	}

	/// <summary>
	/// The listener is attached to the offer itself, so any successful purchase of it moves the
	/// price point up, even when this dialog is not open.
	/// </summary>
	void on_purchase_successful_listener(IAPOffer offer)
	{		
		if(m_idle_interstitial_dialog != null)
		{
			DialogManager.Instance.close(m_idle_interstitial_dialog.gameObject);
		}
		
		move_price_point_up();
		
		AdSystemCoinDozer.Instance.enable_banner(false);
	}
	
	/// <summary>
	/// Refreshes the countdown about once per second while the dialog exists; seconds are
	/// truncated, so 12.7 remaining shows as 12.
	/// </summary>
	void on_unity_update_listener(float delta_time)
	{
		if(m_time_remaining != null && m_dismiss_timer != null && m_idle_interstitial_dialog != null)
		{
			if(m_time_remaining.SecondsSinceLastChange >= 1.0f)
			{
				m_time_remaining.set_time_tracked_value((int)m_dismiss_timer.TimeRemaining.TotalSeconds);
			}
		}
	}

	void on_timer_alert_reached_listener(string identifier)
	{
		if(m_idle_interstitial_dialog == null)
		{
			return;
		}
		
		if(string.Format(DISMISS_TIMER_IDENTIFIER, Identifier) != identifier)
		{
			return;
		}		
		
		
	}

	/// <summary>
	/// Running out the timer is handled like an accepted back click: close, count the view, restore
	/// the banner.
	/// </summary>
	void on_timer_finished_listener(string identifier)
	{
		if(m_idle_interstitial_dialog == null)
		{
			return;
		}
		
		if(string.Format(DISMISS_TIMER_IDENTIFIER, Identifier) != identifier)
		{
			return;
		}
		
		DialogManager.Instance.close(m_idle_interstitial_dialog.gameObject);
		
		move_price_point_down();
		
		AdSystemCoinDozer.Instance.enable_banner(false);
	}
	
	/// <summary>
	/// Hooked to the dialog's destroy event rather than to any one button, so the timer removal and
	/// dismiss() happen however the dialog went away.
	/// </summary>
	void on_destroy_listener(DialogBase obj)
	{
		if(m_dismiss_timer != null)
		{
			TimerManager.clear_timer(string.Format(DISMISS_TIMER_IDENTIFIER, Identifier));
		}
		
		dismiss();
	}
	
	/// <summary>
	/// Same as an accepted back click, but without waiting for the dismiss button.
	/// </summary>
	public override void debug_force_dismiss()
	{
		if(m_idle_interstitial_dialog != null)
		{
			DialogManager.Instance.close(m_idle_interstitial_dialog.gameObject);
			
			move_price_point_down();
			
			AdSystemCoinDozer.Instance.enable_banner(false);
		}
	}
}
