using System;
using UnityEngine;

/**
 Handling of the sale on power/premium boosts
 */
public class BonusItemsSale : MonoBehaviourSingleton<BonusItemsSale>
{
	private NamedValueBool m_boost_sale_active;

	// flag for indicating if the boost sale is globally enabled or not
	private bool m_boost_sale_enabled;
	private bool m_is_hooked_up = false;	// There may be events where we will try to hook up to the events
											// more than once so this is used to track if we already did

	public static event Action on_boost_sale_changed_event;

	// start date of the sale
	public DateTime StartDate
	{
		get; set;
	}

	// end date of the sale
	public DateTime EndDate
	{
		get; set;
	}

	public float BoostSalePercentage
	{
		get {return ABVariables.BOOST_SALE_PERCENTAGE_VALUE.Value;}
	}

	/// <summary>
	/// Returns true if the boost is active or not
	/// </summary>
	public bool IsBoostSaleActive
	{
		get
		{
			if (!m_boost_sale_enabled)
			{
				return false;
			}

			return GCDateTime.Now >= this.StartDate && GCDateTime.Now <= this.EndDate;
		}
	}

	/// <summary>
	/// Returns the on/off value of the sale
	/// </summary>
	/// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
	public bool IsEnabled
	{
		get
		{
			return m_boost_sale_enabled;
		}

		set
		{
			m_boost_sale_enabled = value;
			if (value)
			{
				this.try_to_activate();
			}

			update_boost_sale();
		}
	}

	/**
	 - Initialize power sale system based on whether or not it is active
	 - Hook up to events when we are ready to query to see if the sale is active or not
	 */
	public void init()
	{
		this.m_boost_sale_enabled = ABVariables.BOOST_SALE_ENABLED.Value;	// copy this over right away

		// The percentage is stored as a whole number, e.g. 0.25 becomes 25.
		NamedValueRegistry.Root.set_int("Boost.SalePercentage", Mathf.RoundToInt((ABVariables.BOOST_SALE_PERCENTAGE_VALUE.Value * 100.0f)));

		// get the date to check out
		DateTime start_date;
		// A failed parse leaves DateTime.MinValue, which try_to_activate treats as no sale.
		if (!DateTime.TryParse(ABVariables.BOOST_SALE_START_DATE.Value, out start_date))
		{
		}

		DateTime end_date;
		if (!DateTime.TryParse(ABVariables.BOOST_SALE_END_DATE.Value, out end_date))
		{
		}

		// set the start and end time
		this.StartDate = start_date;
		this.EndDate = end_date;

		this.try_to_activate();

		// our value is not set to true until hook up activates
		// so don't actually show a boost sale date until after
		// hook up
		this.m_boost_sale_active = NamedValueRegistry.Root.set_bool("Boost.SaleActive", this.IsBoostSaleActive);
	}

	/**
	 Make sure that we are ready to hook up to the logic to activate the power and payer powers feature, otherwise give up
	 */
	public void try_to_activate()
	{
		// A sale hooks up only with both dates set and start strictly before end; equal dates
		// never activate.
		if (this.m_boost_sale_enabled && this.StartDate != DateTime.MinValue && this.EndDate != DateTime.MinValue && this.StartDate < this.EndDate)
		{
			// only hook up to app resuming event if we aren't already hooked up
			// on the event
			if (!this.m_is_hooked_up)
			{
				SessionManager.OnApplicationResumeEvent += this.on_application_resume_listener;
				this.m_is_hooked_up = true;
			}
		}
		else
		{
		}
	}

	/// <summary>
	/// Updates the boost sale. If the current state of the sale is different than the known value
	/// of the boost sale then the bool will changed and the on_boost_sale_update event will be triggered
	/// </summary>
	private void update_boost_sale()
	{
		// get the previous boost sale state
		// set the flag as either in progress or not
		bool previous_state = this.m_boost_sale_active.get_value();

		this.m_boost_sale_active.set_value(this.IsBoostSaleActive);

		// if the value is different than the previous state then send out an event to
		// indicate that the player needs to update item info based on the boost sale
		if (on_boost_sale_changed_event != null && previous_state != this.m_boost_sale_active.get_value())
		{
			on_boost_sale_changed_event();
		}
	}

	/**
	 - Caught event when the user is resuming the game, which could be a while from now
	 - we need to check to see if we should update the in progress state
	 */
	private void on_application_resume_listener(bool is_new_session)
	{
		// The sale window is only rechecked on a new session, so a plain resume keeps the old
		// state.
		if (is_new_session)
		{
			this.update_boost_sale();
		}
	}

	private void Awake()
	{
		MonoBehaviourSingleton<BonusItemsSale>.Instance = this;
	}
}
