using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Main class for handling the slide in bonus item buttons that may be displayed on the HUD
/// or anywhere else. BonusItemSlideInButtons call this manager to show/hide themselves
/// and to set the named value registry for updating any data that they need to.
/// </summary>
public class BonusItemSlideInButtonsManager : MonoBehaviourSingleton<BonusItemSlideInButtonsManager>
{
	// the amount of time for the button to fully tween
	private const float BUTTON_TWEEN_DURATION = 0.70f;

	private BonusItemSlideInButton[] m_current_available_buttons;	// references to the buttons that are attached
																	// to the HUD and are currently available to show
	private ResourceLoader m_current_loader; // The loader for the slide in button resources
	private NamedValueBool m_is_offer_active; // tracks whether a bonus offer is currently active

	public static event Action<string, bool> on_button_pressed_event;	// name of button, and if the button opens a confirmation dialog or not
	public static event Action<string, string> on_purchase_made_event; // name of button, and a generic purchase source
	public static event Action<string> on_confirmation_cancelled_event; // name of the button so that the game can react accordingly.
	public static event Action<string> on_bonus_button_shown_event;		// name of the button that was shown.
	public static event Action<string> on_bonus_button_dismissed;		// name of the button that was hidden.
	public static event Action<string> on_ad_watch_event;				// name of the button that was clicked on and it watched an ad.

	public BonusItemSlideInButton[] BonusItemSlideInButtons {
		get {
			return m_current_available_buttons;
		}
	}

	/**
	 Unhook from the current buttons that are on the HUD and we are using.
	 Grab references to the new buttons on the hud now that they are spawned in
	 and listen for events
	 */
	public void load_bonus_buttons()
	{
		if (this.m_is_offer_active == null) 
		{
			// The offer flag is created once and kept across reloads, so its current value
			// survives a HUD swap.
			this.m_is_offer_active = NamedValueRegistry.Root.set_bool("BonusTest.IsOfferActive", false);
		}

		// unhook from any existing buttons that we may have
		if (this.m_current_available_buttons != null)
		{
			// Handlers are removed before the button array is replaced, so old HUD buttons stop
			// forwarding to this manager.
			for (int i = 0; i < this.m_current_available_buttons.Length; i++)
			{
				this.m_current_available_buttons[i].on_button_pressed_event -= this.bonus_button_pressed_listener;
				this.m_current_available_buttons[i].on_purchase_made_event -= this.bonus_purchased_listener;
				this.m_current_available_buttons[i].on_confirmation_cancelled_event -= this.confirmation_cancelled_listener;
				this.m_current_available_buttons[i].on_watch_ad_event -= this.bonus_watch_ad_listner;
			}
		}

		// The array is only cleared here when a loader exists; otherwise it is simply overwritten
		// by the lookup below.
		if (this.m_current_loader != null)
		{
			this.m_current_loader.unload();
			this.m_current_available_buttons = null;
		}

		// get references to whatever buttons are currently spawned into the
		// hud and listen for events
		this.m_current_available_buttons = MonoBehaviourSingleton<HUDManager>.Instance.CurrentHUDTop.GetComponentsInChildren<BonusItemSlideInButton>();

		if (this.m_current_available_buttons.is_null_or_empty())
		{
			return;
		}

		for (int i = 0; i < this.m_current_available_buttons.Length; i++)
		{
			this.m_current_available_buttons[i].on_button_pressed_event += this.bonus_button_pressed_listener;
			this.m_current_available_buttons[i].on_purchase_made_event += this.bonus_purchased_listener;
			this.m_current_available_buttons[i].on_confirmation_cancelled_event += this.confirmation_cancelled_listener;
			this.m_current_available_buttons[i].on_watch_ad_event += this.bonus_watch_ad_listner;
		}
	}

	/**
	 Returns a specific button by name
	 */
	public BonusItemSlideInButton get_button_by_name(string bonus_item_button_name)
	{
		// if the name is empty then there is no need to continue any further
		if (string.IsNullOrEmpty(bonus_item_button_name))
		{
			return null;
		}

		// can only continue if we have valid buttons
		if (this.m_current_available_buttons.is_null_or_empty())
		{
			return null;
		}

		// find the name of the bonus item by the name provided
		for (int i = 0; i < this.m_current_available_buttons.Length; i++)
		{
			if (this.m_current_available_buttons[i] == null)
			{
				continue;
			}

			if (this.m_current_available_buttons[i].Identifier == bonus_item_button_name)
			{
				return this.m_current_available_buttons[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Returns all available bonus buttons that correlate to the BonusToastPlacement provided.
	/// </summary>
	/// <returns>The buttons with placement.</returns>
	/// <param name="toast_placement">Toast placement.</param>
	public List<BonusItemSlideInButton> get_buttons_with_placement(BonusToastPlacement toast_placement)
	{
		List<BonusItemSlideInButton> buttons = new List<BonusItemSlideInButton>();

		// Callers get null rather than an empty list when no buttons are loaded, but an empty list
		// when none match.
		if (this.m_current_available_buttons.is_null_or_empty())
		{
			return null;
		}

		for (int i = 0; i < this.m_current_available_buttons.Length; i++)
		{
			BonusItemSlideInButton current_button = this.m_current_available_buttons[i];
			if (current_button != null && current_button.ToastPlacement == toast_placement)
			{
				buttons.Add(current_button);
			}
		}

		return buttons;
	}

	/// <summary>
	/// Main call from the BonusTestTimer when it is ready to spawn in a new
	/// slide in power toast
	/// </summary>
	/// <param name="button_name">Button name.</param>
	public void show_bonus_button(string button_name, PremiumItem premium_item)
	{
		// The offer is marked active even when no button has this name, so it stays active until a
		// hide clears it.
		this.m_is_offer_active.set_value(true);

		BonusItemSlideInButton button = this.get_button_by_name(button_name);
		if (button == null)
		{
			return;
		}

		button.display(premium_item);

		// The shown event depends on Active because display returns early without a toast prefab.
		if (on_bonus_button_shown_event != null && button.Active)
		{
			on_bonus_button_shown_event(button.Identifier);
		}
	}

	/**
	 Tell the toast to be hidden without any effects
	 */
	public void hide_bonus_button_immediate(string button_name)
	{
		// The button is hidden once for each timer, so every timer schedules its own delayed clear
		// of the offer flag.
		BonusTestTimer[] all_Timers = MachineProxy.CurrentMachine.BonusTestTimers;
		for (int i = 0; i < all_Timers.Length; ++i) {
			hide_bonus_button_immediate (all_Timers [i], button_name);
		}
	}

	/**
	 Tell the toast to be hidden without any effects
	 */
	public void hide_bonus_button_immediate(BonusTestTimer timer, string button_name)
	{
		BonusItemSlideInButton button = this.get_button_by_name(button_name);
		if (button != null)
		{
			button.hide_immediate();

			if (on_bonus_button_dismissed != null && !button.Active)
			{
				on_bonus_button_dismissed(button_name);
			}
		}

		// wait and then indicate that the bonus item is done
		GameHelper.wait_to_call(this, 
								()=> {
								    if (timer.ActiveTestId == null || timer.ActiveTestId == button_name) {
										this.m_is_offer_active.set_value(false);
									}
								}, BUTTON_TWEEN_DURATION);
	}

	// hide all the bonus item buttons immediate
	[System.Diagnostics.Conditional("DEBUG")]
	public void hide_all_bonus_buttons_immediate()
	{
		if (this.m_current_available_buttons.is_null_or_empty())
		{
			return;
		}

		for (int i = 0; i < this.m_current_available_buttons.Length; i++)
		{
			if (this.m_current_available_buttons[i] == null ||
				!this.m_current_available_buttons[i].Active)
			{
				continue;
			}

			this.m_current_available_buttons[i].hide_immediate();

			if (on_bonus_button_dismissed != null)
			{
				on_bonus_button_dismissed(this.m_current_available_buttons[i].Identifier);
			}
		}
	}

	/// <summary>
	/// Caught event from the button indicating the button was clicked on and triggered
	/// its effects.
	/// </summary>
	/// <param name="button_name">Button name.</param>
	/// <param name="confirmation_opened">If set to <c>true</c> confirmation opened.</param>
	private void bonus_button_pressed_listener(string button_name, bool confirmation_opened)
	{
		if (on_button_pressed_event != null)
		{
			on_button_pressed_event(button_name, confirmation_opened);
		}
	}

	/// <summary>
	/// Caught event from the button when the player purchased to item from
	/// the confirmation dialog instead of directly via the button.
	/// </summary>
	/// <param name="button_name">Button name.</param>
	/// <param name="source">Source.</param>
	private void bonus_purchased_listener(string button_name, string source)
	{
		if (on_purchase_made_event != null)
		{
			on_purchase_made_event(button_name, source);
		}
	}

	private void bonus_watch_ad_listner(string button_name)
	{
		if (on_ad_watch_event != null)
		{
			on_ad_watch_event(button_name);
		}
	}

	/// <summary>
	/// Caught event from the button when the player canceled out of the confirmation dialog
	/// that was opened.
	/// </summary>
	/// <param name="button_name">Button name that was called when the dialog was opened.</param>
	private void confirmation_cancelled_listener(string button_name)
	{
		if (on_confirmation_cancelled_event != null)
		{
			on_confirmation_cancelled_event(button_name);
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		MonoBehaviourSingleton<BonusItemSlideInButtonsManager>.Instance = this;
	}
}
