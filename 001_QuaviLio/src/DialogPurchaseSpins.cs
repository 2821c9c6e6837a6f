/*
 * Handles the spin purchase dialog: its button callback checks the cost against the player's
 * balance, spends it, grants the button's rewards and closes the dialog. If the balance is too
 * low, a second dialog opens instead. The managers are static and set once through set_handlers
 * for every instance.
 */
using UnityEngine;

/// <summary>This should be attached to a dialog that allows for purchasing more
/// spins in a casino mini-game.</summary>
public class DialogPurchaseSpins : MonoBehaviour, ICallbackRegistry, INamedValueRegistry
{
	private static DialogManager s_dialog_manager = null;
	private static MiniGameManager s_mini_game_manager;
	private static DozerDollarManager s_dozer_dollar_manager;
	
	private	CallbackRegistry	m_callbacks			= new CallbackRegistry();
	private	NamedValueRegistry	m_named_values		= new NamedValueRegistry();

	#region Callback Registry interface

	bool ICallbackRegistry.call(string name, int index, GameObject game_object)
	{ return m_callbacks.call(name, index, game_object); }

	void ICallbackRegistry.register_callback(string name, CallbackRegistryDelegate callback)
	{ m_callbacks.register_callback(name, callback); }

	System.Collections.Generic.IEnumerable<string> ICallbackRegistry.get_callbacks()
	{ return m_callbacks.get_callbacks(); }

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

	/// <summary>
	/// Registered in Awake so the callback exists before the dialog's button can be used.
	/// </summary>
	private void Awake()
	{
		((ICallbackRegistry)this).register_callback("OnPurchaseSpinsClicked", purchase_spins_clicked_listener);
	}

	public static void set_handlers(MiniGameManager mini_game_manager, DialogManager dialog_manager,
			DozerDollarManager dozer_dollar_manager)
	{
		s_mini_game_manager = mini_game_manager;
		s_dialog_manager = dialog_manager;
		s_dozer_dollar_manager = dozer_dollar_manager;
	}
	
	/// <summary>
	/// The registry passes its index argument in as the cost, so each button supplies its own
	/// price.
	/// </summary>
	private void purchase_spins_clicked_listener(int dozer_dollar_cost, GameObject button)
	{
		MiniGameSlots slots = s_mini_game_manager.get_mini_game_by_name("SlotMachine") as MiniGameSlots;
		if (slots == null)
		{ return; }

		// When the balance is too low, nothing is spent or given and this dialog stays open behind
		// the new one.
		if (s_dozer_dollar_manager.can_spend_dozer_dollars(dozer_dollar_cost))
		{
			// Note: Assuming spin manager reward has the spin amount.
			int spins_amount = 0;
			// The spin count comes from the first reward on the button and stays 0 when there is
			// none.
			RewardBase[] rewards = RewardBase.get_all_rewards(button);
			if (rewards != null && rewards.Length > 0)
			{ spins_amount = rewards[0].get_reward_amount(); }

			// Setup metric data.
			string sub_type = string.Format("Slots_{0}Spins", spins_amount);

			// Then spend the dozer dollars.
			s_dozer_dollar_manager.spend_dozer_dollars(dozer_dollar_cost, DozerDollarManager.SpendType.MiniGameConsumable, sub_type);
			// Rewards are given only after the spend call, then the dialog holding the button is
			// closed.
			RewardBase.give_all_rewards(button);

			s_dialog_manager.close_parent_dialog(button);
		}
		else
		{ s_dialog_manager.open_from_id(ResourceManager.ResourceId.CasinoPurchaseNoDozerDollars, null); }
	}
}
