/*
 * Bindable visibility flag for a dialog shown when the player lacks dozer dollars. Closing it, by
 * button or by the hardware back or menu keys, also hides the resource bar and releases the NGUI
 * input blocker. The shop button only switches screens and hides the dialog, leaving both of those
 * as they were.
 */
using UnityEngine;
using EZData;

public class BonusItemNotEnoughDozerDollarsDialog : MonoBehaviour
{
	private readonly Property<bool> _privateVisibleProperty = new Property<bool>();
	public Property<bool> VisibleProperty { get { return _privateVisibleProperty; } }
	public bool Visible
	{
		get { return VisibleProperty.GetValue(); }
		set { VisibleProperty.SetValue(value); }
	}

	private void Awake()
	{
		Visible = false;
	}

	public void show_dialog()
	{
		Visible = true;
	}

	public void close_dialog()
	{
		Visible = false;
		ResourceBar.Visibility = false;
		NGUIInputBlocker.set_ngui_blocker_status (false);
	}

	public void get_dozer_dollars_button_on_click()
	{
		Menus.set_screen(ScreenType.DozerDollarShop);
		Visible = false;
	}

	public void hardware_back_button_up()
	{
		close_dialog();
	}

	public void hardware_menu_button_up()
	{
		close_dialog();
	}
}
