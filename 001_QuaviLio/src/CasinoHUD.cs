/*
 * Connects the casino HUD's spin button to the slot-machine mini-game: Awake registers the click
 * callback, and init stores the managers and exposes the slot machine's consumable count as a
 * named value. On click, an empty spin count opens the spin purchase dialog and raises a static
 * event, and otherwise the slot machine is started. Callback and named-value lookups go to private
 * registries.
 */
using System;
using UnityEngine;

/// <summary>This should be placed on the HUD that appears during casino mini-games.
/// It is designed to be placed in a mini-game scene.</summary>
public class CasinoHUD : MonoBehaviour, ICallbackRegistry, INamedValueRegistry
{
	/// <summary>
	/// Set only by init, so init must run before any spin click.
	/// </summary>
	private MiniGameManager m_mini_game_manager;
	private DialogManager m_dialog_manager;

	private	CallbackRegistry	m_callbacks			= new CallbackRegistry();
	private	NamedValueRegistry	m_named_values		= new NamedValueRegistry();

	/// <summary>
	/// Raised after the purchase dialog opens because no spins were left.
	/// </summary>
	public static event Action on_spin_purchase_dialog_shown_event;

	#region Callback Registry interface

	bool ICallbackRegistry.call(string name, int index, GameObject game_object)
	{ return m_callbacks.call(name, index, game_object); }

	void ICallbackRegistry.register_callback(string name, CallbackRegistryDelegate callback)
	{ m_callbacks.register_callback(name, callback); }

	#endregion

	#region Named Value Registry interface

	void INamedValueRegistry.register_value(string name, NamedValue value_in)
	{ m_named_values.register_value(name, value_in); }

	NamedValue INamedValueRegistry.get_named_value(string name)
	{ return m_named_values.get_named_value(name); }

	T INamedValueRegistry.get_named_value<T>(string name)
	{ return m_named_values.get_named_value<T>(name); }

	void INamedValueRegistry.output_debug_info()
	{ m_named_values.output_debug_info(); }
	#endregion

	private void Awake()
	{
		((ICallbackRegistry)this).register_callback("OnSpinButtonClicked", on_spin_button_clicked_listener);
	}
	
	/// <summary>
	/// Without a slot machine, the managers are stored but no ConsumableCount value is registered.
	/// </summary>
	public void init(MiniGameManager mini_game_manager, DialogManager dialog_manager)
	{
		m_mini_game_manager = mini_game_manager;
		m_dialog_manager = dialog_manager;

		MiniGameSlots slots = m_mini_game_manager.get_mini_game_by_name("SlotMachine") as MiniGameSlots;
		if (slots == null)
		{ return; }

		m_named_values.register_value("ConsumableCount", slots.m_consumable_count_svalue);
	}

	private void on_spin_button_clicked_listener(int index, GameObject button)
	{
		// Looked up again on each click rather than cached.
		MiniGameSlots slots = m_mini_game_manager.get_mini_game_by_name("SlotMachine") as MiniGameSlots;
		if (slots == null)
		{ return; }

		// Only exactly zero spins opens the purchase dialog; any other count starts the slot
		// machine.
		if (slots.ConsumableCount == 0)
		{
			m_dialog_manager.open_from_id(ResourceManager.ResourceId.CasinoSpinPurchaseDialog, null);
			if (on_spin_purchase_dialog_shown_event != null)
			{ on_spin_purchase_dialog_shown_event(); }
		}
		else
		{ m_mini_game_manager.activate_mini_game("SlotMachine"); }
	}
}
