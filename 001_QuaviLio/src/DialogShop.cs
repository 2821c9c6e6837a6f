/*
 * Keeps at most one shop dialog through static fields. open_shop records the source and opens the
 * shop via DialogManager only when none is tracked. On every call it also raises
 * on_shop_opened_event, disables popups and advances the A/B state to "Shop". close_shop asks
 * DialogManager to close the tracked object. When the hidden dialog's on_disable runs, it raises
 * the closed event and resets the static state so the next open_shop creates a new dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DialogShop : MonoBehaviour,
						  IDialogCallbacks
{
	// PUBLIC/INTERNAL INTERFACE

	public static event Action<ShopDisplaySource> on_shop_dialog_closed_event;
	public static event Action<ShopDisplaySource> on_shop_opened_event;

	public static ShopDisplaySource Source { get; private set; }

	/// <summary>
	/// Stays true from open_shop until on_disable clears the tracked dialog.
	/// </summary>
	public static bool IsVisible { get { return s_current_shop_dialog != null; } }

	public static void open_shop(ShopDisplaySource source)
	{
		// Overwritten even when a shop is already open, so the closed event reports the latest
		// source.
		Source = source;

		if (s_current_shop_dialog == null)
		{
			// No shop dialog is currently open, so we open one now.
			s_dialog_obj = DialogManager.Instance.open_from_loader(Menus.Instance.ShopScreenLoader);
			s_current_shop_dialog = s_dialog_obj.GetComponent<DialogShop>();
		}

		if (on_shop_opened_event != null) { on_shop_opened_event(source); }

		PopupManager.Instance.disable_popups();
		ABTestManager.Instance.advance_to_state("Shop");
	}

	public static void close_shop()
	{
		if (s_dialog_obj != null)
		{
			// close only starts hiding the dialog, and the tracking fields stay set until
			// on_disable.
			DialogManager.Instance.close(s_dialog_obj);
		}
    }

	// LIFECYCLE

	void IDialogCallbacks.on_disable()
	{
		if (on_shop_dialog_closed_event != null) 
		{
			// Raised before Source is reset, so listeners receive the source the shop was opened
			// with.
			on_shop_dialog_closed_event(Source);
		}

		s_current_shop_dialog = null;
		s_dialog_obj = null;
		Source = ShopDisplaySource.Invalid;
	}

	void IDialogCallbacks.on_enable()
	{}

	void IDialogCallbacks.on_shown()
	{}

	void IDialogCallbacks.on_hidden()
	{}

	// INTERNAL

	static GameObject s_dialog_obj;
	static DialogShop s_current_shop_dialog = null;

	void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list)
	{ }
	void IDialogCallbacks.on_create()
	{ }
	void IDialogCallbacks.on_destroy()
	{ }
	void IDialogCallbacks.on_showing()
	{ }
	void IDialogCallbacks.on_covering()
	{ }
	void IDialogCallbacks.on_covered()
	{}
	void IDialogCallbacks.on_uncovering()
	{}
	void IDialogCallbacks.on_uncovered()
	{}
	void IDialogCallbacks.on_hiding()
	{}
}
