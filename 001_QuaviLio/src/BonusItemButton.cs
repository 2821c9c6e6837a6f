using UnityEngine;
using System;

/**
 Button for in game power store and a store dialog
 wrapper for helping to handle clicks with buttons and
 updating costs
 */
public class BonusItemButton : MonoBehaviour, ICallbackRegistry
{
	/// <summary>
	/// This is a premium item identifier from premium_items.xml
	/// </summary>
	[SerializeField] protected string m_premium_item_identifier;

	/// This is a unique identifier for this button that can be used
	/// elsewhere
	[SerializeField] protected string m_identifier;

	/// Identifies where the purchase originated from to be used with metrics
	/// for measuring spend locations
	[SerializeField] protected string m_purchase_source;

	/// <summary>
	/// Info for the confirmation dialog that opens when the button is pressed.
	/// if info is not set then it will not open the confirmation dialog
	/// </summary>
	[SerializeField] protected BonusItemConfirmationInfo m_confirmation_dialog_info;

	// Named values that the buttons will be updating and the confirmation dialog.
	// are expected to be listening to
	protected NamedValueInt m_base_cost;
	protected NamedValueInt m_cost;
	protected NamedValueBool m_item_affordable;
	protected NamedValue<ComparableColor> m_text_color;

	// reference to the premium item in the manager
	protected PremiumItem m_premium_item;

	// flag to indicate if this button should show the confirmation dialog when
	// pressed. If this is true then a confirmation dialog will show.
	protected bool m_show_confirmation;

	protected CallbackRegistry m_callbacks = new CallbackRegistry();

	// set once init has run, so Start does not set up a button that its Awake already set up
	private bool m_initialized;

	public event Action<string, bool> on_button_pressed_event;
	public event Action<string, string> on_purchase_made_event;
	public static event Action<string, string> s_on_button_pressed_event;
	public static event Action<string, string, int> s_on_purchase_made_event;
	public event Action<string> on_confirmation_cancelled_event;
	public event Action<string> on_watch_ad_event;

	public string Identifier
	{
		get {return this.m_identifier;}
	}

	public string PremiumIdentifier
	{
		get {return this.m_premium_item_identifier;}
	}

	/// <summary>
	/// Metrics identifier to differentiate the various sub-networks that can be shown,
	/// for example Cross Promo is a sub type of Plunder in that it is a network that
	/// is shown via Plunder toasts.
	/// </summary>
	/// <value>The metrics identifier.</value>
	public virtual string MetricsIdentifier
	{
		get {return this.m_identifier;}
	}

	/// <summary>
	/// Nothing is set up at Awake here; a subclass that must be set up before Start overrides this
	/// and calls init itself.
	/// </summary>
	public virtual void Awake()
	{
	}

	private void Start()
	{
		if (!this.m_initialized)
		{
			this.init();
		}
	}

	/// <summary>
	/// Sets the button up (from Start unless a subclass's Awake did it): registers the click
	/// callbacks and binds the item's named values.
	/// </summary>
	public virtual void init()
	{
		this.m_initialized = true;
		// The button reacts to "ButtonClicked" only through this local registry, so it has to be
		// registered before any early return below.
		this.m_callbacks.register_callback("ButtonClicked", this.button_clicked);
		// The ad callback is registered on the shared registry under a key built from the premium
		// identifier, so two buttons with the same identifier overwrite each other's entry.
		DefaultCallbackRegistry.Instance.register_callback(string.Format("Toast.{0}.WatchAdButtonClicked", this.m_premium_item_identifier), this.watch_ad_button_clicked);
		this.m_show_confirmation = ABVariables.TOAST_GLOBAL_SHOW_CONFIRMATION.Value;

		// if there is no power identifier then there is no need to continue any further
		if (string.IsNullOrEmpty(this.m_premium_item_identifier))
		{
			return;
		}

		this.m_premium_item = BonusItemsManager.Instance.get_item(this.m_premium_item_identifier);
		if (this.m_premium_item is ImpulseSavePremiumItem)
		{
			this.m_show_confirmation = true;
		}
		// The named-value keys follow "Toast.<identifier>.<Field>"; item "Shield" writes
		// "Toast.Shield.Cost", and the toast and confirmation dialog bind to those names.
		this.m_base_cost = NamedValueRegistry.Root.set_int(string.Format("Toast.{0}.BaseCost", this.m_premium_item_identifier), 0);
		this.m_cost = NamedValueRegistry.Root.set_int(string.Format("Toast.{0}.Cost", this.m_premium_item_identifier), 0);
		this.m_item_affordable = NamedValueRegistry.Root.set_bool(string.Format("Toast.{0}.ItemAffordable", this.m_premium_item_identifier), false);
		this.m_text_color = NamedValueRegistry.Root.set_named_value<ComparableColor>(string.Format("Toast.{0}.TextColor", this.m_premium_item_identifier));

		// This fills the named values right after creating them, so the UI does not show the
		// placeholder 0 cost.
		this.update_cost();
	}

	private void OnEnable()
	{
		// Currency updates are only subscribed when a machine is already loaded at enable time; a
		// button enabled earlier does not refresh on currency changes.
		if (MachineProxy.IsMachineLoaded)
		{
			PremiumItem.on_premium_currency_updated_event += update_cost;
		}
	}

	private void OnDestroy()
	{
		DefaultCallbackRegistry.Instance.unregister_callback(string.Format("Toast.{0}.WatchAdButtonClicked", this.m_premium_item_identifier));
		// Removing a handler that was never added does nothing, so this is harmless when OnEnable
		// skipped the subscription.
		PremiumItem.on_premium_currency_updated_event -= update_cost;
	}

	private void on_boost_sale_updated_listener()
	{
		update_cost();
	}

	/**
	 - display the cost of the item based on the currency
	 - color it differently when the player can't afford the item
	 */
	protected void update_cost()
	{
		// if there is no power identifier then there is no need to continue any further
		if (string.IsNullOrEmpty(this.m_premium_item_identifier))
		{
			return;
		}

		PremiumItem item = BonusItemsManager.Instance.get_item(this.m_premium_item_identifier);

		// only continue if we have a valid item
		if (item != null)
		{
			this.m_base_cost.set_value(item.PremiumCurrencyBaseCost);
			this.m_cost.set_value(item.PremiumCurrencyCost);

			// The affordability flag is written first because the text color below reads it back:
			// white when affordable, red otherwise.
			this.m_item_affordable.set_value(item.can_afford());
			this.m_text_color.set_value(this.m_item_affordable.get_value() ? new ComparableColor(Color.white) : new ComparableColor(Color.red));
		}
	}

	/// <summary>
	/// Clicking this button will either open a confirmation dialog or attempt to
	/// purchase the item directly depending on the settings
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="button">Button.</param>
	public virtual void button_clicked(int index, GameObject button)
	{
		// No charge without impulse saved item.
		if (this.m_premium_item is ImpulseSavePremiumItem
			&& ImpulseSavePremiumItem.ItemToSave == null)
		{
			return;
		}

		// call the button registry to indicate the button the button was pressed
		if (this.on_button_pressed_event != null)
		{
			this.on_button_pressed_event(this.Identifier, this.m_show_confirmation);
		}

		// send the static event that this button was pressed
		if (s_on_button_pressed_event != null)
		{
			s_on_button_pressed_event(this.Identifier, this.m_purchase_source);
		}

		// if we need a confirmation dialog then show it now
		if (this.m_show_confirmation
			&& this.m_confirmation_dialog_info.button_resource_id.IsValid)
		{
			// The dialog prefab comes from the item, not from m_confirmation_dialog_info, which
			// only supplies the button and header texts.
			GameObject dialog = DialogManager.Instance.open_from_id(this.m_premium_item.ConfirmationDialogResourceID, this.m_premium_item.DialogDisplayParams);

			if (dialog != null)
			{
				BonusItemConfirmationDialog dialog_base = dialog.GetComponent<BonusItemConfirmationDialog>();

				if (dialog_base != null)
				{
					// set the info based on the name of the button we were supposed to
					// create our confirmation dialog for
					dialog_base.set_info(this.m_confirmation_dialog_info);

					// listen for the events from the dialog to know when our purchase was made
					// from the confirmation dialog
					dialog_base.on_purchase_made_event += bonus_item_purchased_listener;
					dialog_base.on_confirmation_cancelled_event += on_confirmation_cancelled_listener;
					dialog_base.on_watch_ad_event += bonus_item_watch_ad_listener;
				}
			}
		}
		else
		{
			this.handle_purchase_attempt();
		}
	}

	/// <summary>
	/// The default index 6 is cast to IncentVideoPlacement when the shared registry invokes this
	/// without an index.
	/// </summary>
	protected void watch_ad_button_clicked(int index = 6, GameObject button = null)
	{
		if (this.on_button_pressed_event != null)
		{
			this.on_button_pressed_event(this.Identifier, false);
		}

		PremiumItem item = BonusItemsManager.Instance.get_item(this.m_premium_item_identifier);
		if (item != null)
		{
			// The reward is applied through video watching, so no premium currency is removed on
			// this path.
			item.apply_effects_with_video_watching((IncentVideoPlacement)index);

			DialogBase confirmation_dialog = DialogBase.find_dialog_base(this.gameObject);
			if (confirmation_dialog != null)
			{
				DialogManager.Instance.close(confirmation_dialog.gameObject);
			}
		}

		// Each branch looks up the enclosing dialog again, because the first close may already
		// have run.
		if (this.on_watch_ad_event != null)
		{
			this.on_watch_ad_event(this.m_identifier);
			DialogBase confirmation_dialog = DialogBase.find_dialog_base(this.gameObject);
			if (confirmation_dialog != null)
			{
				DialogManager.Instance.close(confirmation_dialog.gameObject);
			}
		}
	}

	/**
	 - Handle the purchase of this power, check to see if it can be purchased and
	 call any intermediate steps needed for purchase (confirmation dialog)
	 */
	private void handle_purchase_attempt()
	{
		// see if we can purchase the power
		if (BonusItemsManager.Instance.can_activate_power(this.m_premium_item_identifier))
		{
			// attempt to purchase the item
			this.purchase_bonus_item (this.m_purchase_source);

			// close out the dialog that this button was in if there was one
			DialogBase dialog_base = DialogBase.find_dialog_base(this.gameObject);
			if (dialog_base != null)
			{
				DialogManager.Instance.close(dialog_base.gameObject);
			}
		}

		// we can't afford it, open the store upsell dialog
		else if (!string.IsNullOrEmpty(this.m_premium_item_identifier))
		{
			// get_item can return null for an item not valid on the current machine, and
			// item.PremiumCurrencyCost would then throw.
			PremiumItem item = BonusItemsManager.Instance.get_item(this.m_premium_item_identifier);
			NotEnoughCurrencyDialogManager.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, this.m_premium_item_identifier, item.PremiumCurrencyCost);
		}
	}

	/**
	Handle purchasing of the actual power and the effects from it being purchased
	 */
	private void purchase_bonus_item(string source)
	{
		// purchase the item...item may exist independent of it being able to afford it due to saving the powerup from being lost
		BonusItemsManager.Instance.purchase_item(this.m_premium_item_identifier, source);

		if (this.on_purchase_made_event != null)
		{
			this.on_purchase_made_event(this.Identifier, source);
		}

		if (s_on_purchase_made_event != null)
		{
			// The reported cost is read after the purchase, so it is the current cost rather than
			// the cost at click time.
			PremiumItem item = BonusItemsManager.Instance.get_item(this.m_premium_item_identifier);
			s_on_purchase_made_event(this.Identifier, source, item.PremiumCurrencyCost);
		}
	}

	/// <summary>
	/// Caught event from the confirmation dialog when the purchase was made from the
	/// confirmation dialog.
	/// </summary>
	/// <param name="button_identifier">Button identifier.</param>
	/// <param name="source">Source.</param>
	private void bonus_item_purchased_listener(string button_identifier, string source)
	{
		if (this.on_purchase_made_event != null)
		{
			this.on_purchase_made_event(this.Identifier, source);
		}

		if (s_on_purchase_made_event != null)
		{
			PremiumItem item = BonusItemsManager.Instance.get_item(this.m_premium_item_identifier);
			s_on_purchase_made_event(this.Identifier, source, item.PremiumCurrencyCost);
		}
	}

	private void bonus_item_watch_ad_listener(string button_name)
	{
		if (this.on_watch_ad_event != null)
		{
			this.on_watch_ad_event(this.Identifier);
		}
	}

	/// <summary>
	/// This lets subclasses that override button_clicked still raise both pressed events.
	/// </summary>
	protected void on_button_pressed(string identifier, bool show_confirmation)
	{
		if (this.on_button_pressed_event != null)
		{
			this.on_button_pressed_event(identifier, show_confirmation);
		}

		if (s_on_button_pressed_event != null)
		{
			s_on_button_pressed_event(this.Identifier, this.m_purchase_source);
		}
	}

	/// <summary>
	/// Caught event from the dialog when the dialog was closed without us
	/// making the purchase.
	/// </summary>
	private void on_confirmation_cancelled_listener(string button_identifier)
	{
		if (this.on_confirmation_cancelled_event != null)
		{
			this.on_confirmation_cancelled_event(Identifier);
		}
	}

	// Required by ICallbackRegistry
	System.Collections.Generic.IEnumerable<string> ICallbackRegistry.get_callbacks()
	{
		return this.m_callbacks.get_callbacks();
	}

	// Required by ICallbackRegistry
	void ICallbackRegistry.register_callback(string name, CallbackRegistryDelegate callback)
	{
		this.m_callbacks.register_callback(name, callback);
	}

	// Required by ICallbackRegistry
	bool ICallbackRegistry.call(string name, int index, GameObject game_object)
	{
		return this.m_callbacks.call(name, index, game_object);
	}
}
