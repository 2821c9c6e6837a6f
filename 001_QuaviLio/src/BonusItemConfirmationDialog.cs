using System;
using UnityEngine;

/**
 Info to be filled out for a confirmation dialog for a use of a power.
 This includes the power that is to be used, and a name of the dialog to open and any
 names we need to set using the named value registry
 */
[Serializable]
public class BonusItemConfirmationInfo
{
	/// <summary>
	/// An invalid resource here makes the owning button skip the dialog and purchase directly.
	/// </summary>
	public ResourceID button_resource_id;
	public string header_text;		// The first header of the dialog
	public string secondary_header_text;	// The second header below the first header
}

/**
 A generic bonus item confirmation dialog where we load up a prefab from a button
 and set the cost and introduction text for confirming the purchase
 via the named value registry.
 */
public class BonusItemConfirmationDialog : MonoBehaviour
{
	[SerializeField] private ResourceLoader m_button_loader;								// Button prefab

	// Reference to the actual button we are using for the confirmation
	// dialog we are to use for it.
	private BonusItemButton m_button;

	// named values
	private NamedValueString m_header_text;		// The first header of the dialog
	private NamedValueString m_secondary_header_text;	// The second header below the first header

	// flag set to true when the purchase is made for sending to the cancel event
	// when closed
	private bool m_has_been_purchased = false;

	public event Action<string, string> on_purchase_made_event;
	public event Action<string> on_watch_ad_event;
	public event Action<string> on_confirmation_cancelled_event;

	private void Awake()
	{
		// These header names are registered on the root registry with no per-dialog prefix, so
		// open confirmation dialogs share them.
		this.m_header_text = NamedValueRegistry.Root.set_string("HeaderText", string.Empty);
		this.m_secondary_header_text = NamedValueRegistry.Root.set_string("SecondaryHeaderText", string.Empty);
	}

	/**
	 - Called by the item button that triggered this dialog to display this dialog
	 */
	public void set_info(BonusItemConfirmationInfo info)
	{
		// set the header based on the item out there
		this.set_header(info);

		// set the button based on the knowledge we were provided
		this.set_button(info);
	}

	public void set_header(BonusItemConfirmationInfo info)
	{
		this.m_header_text.set_value(info.header_text);
		this.m_secondary_header_text.set_value(info.secondary_header_text);
	}

	/**
	 - Unload the button we are currently using and spawn in a new button
	 that is using the currently set PremiumItem and ButtonName
	 */
	public void set_button(BonusItemConfirmationInfo info)
	{
		// unload the existing button and remove our listeners
		if (this.m_button != null)
		{
			// Handlers come off the old button before unloading it, so a stale button cannot
			// report purchases to this dialog.
			this.m_button.on_purchase_made_event -= this.bonus_item_purchased_listener;
			this.m_button.on_watch_ad_event -= this.bonus_item_watch_ad_listener;
			if (this.m_button_loader != null)
			{
				this.m_button_loader.unload();
			}
		}

		// Without a loader the dialog uses a button already among its children, and
		// info.button_resource_id is ignored.
		if (this.m_button_loader == null)
		{
			this.m_button = this.gameObject.GetComponentInChildren<BonusItemButton>();
		}
		else
		{
			// The resource id is copied into the loader before load, so the spawned button matches
			// the info passed in.
			this.m_button_loader.ResourceIDNew.copy(info.button_resource_id);
			this.m_button_loader.load();
			this.m_button = this.m_button_loader.GetComponentInChildren<BonusItemButton>();
		}

		// listen for the event so we can catch it to indicate to the
		// power button slide in button that it needed to open this dialog
		// (ourselves) to that it can notify outside of the game library
		// level knowledge that the purchase was made via this confirmation
		// dialog and not directly
		if (this.m_button != null)
		{
			this.m_button.on_purchase_made_event += this.bonus_item_purchased_listener;
			this.m_button.on_watch_ad_event += this.bonus_item_watch_ad_listener;
		}
	}

	/**
	 Caught event from the underlying power button indicating the player
	 purchased the item from this confirmation dialog
	 */
	private void bonus_item_purchased_listener(string button_identifier, string source)
	{
		this.m_has_been_purchased = true;

		if (this.on_purchase_made_event != null)
		{
			this.on_purchase_made_event(button_identifier, source);
		}
	}

	/// <summary>
	/// Caught event from the underlying button indicating the player has opted to watch
	/// an ad instead of purchasing an item.
	/// </summary>
	/// <param name="button_name">Name of button that originated this event. Should be identical
	/// to the Idenifier for this item.</param>
	private void bonus_item_watch_ad_listener(string button_name)
	{
		// Watching an ad counts as completion, so closing the dialog afterwards does not report a
		// cancel.
		this.m_has_been_purchased = true;

		if (this.on_watch_ad_event != null)
		{
			this.on_watch_ad_event (button_name);
		}
	}

	/// <summary>
	/// Called when the dialog is destroyed. Attempts to open the dialog grabs the Instance of the
	/// DialogManager so we need to do it in the OnDestroy instead of OnDisable to avoid possible
	/// instance related crashes from DialogManager.
	/// </summary>
	private void OnDestroy()
	{
		// send off to the button that the player canceled out of the dialog
		// if the purchase/ad watch was not made

		if (!this.m_has_been_purchased && this.on_confirmation_cancelled_event != null)
		{
			this.on_confirmation_cancelled_event(this.m_button.Identifier);
		}
	}
}
