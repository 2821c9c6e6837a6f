/*
 * Mirrors the common, uncommon and rare counts from the KompuGacha singleton into root named
 * values, plus a reward amount and a CanTradeIn flag, so UI bound to those names can show them.
 * Awake registers the trade_in callback by name, and the dialog system reaches it through
 * ICallbackRegistry.call, which forwards to the private CallbackRegistry. The values are refreshed
 * whenever the dialog is enabled and again right after each trade-in, so they show the counts left
 * after the trade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TreasureManagerDialog : MonoBehaviour, IDialogCallbacks, ICallbackRegistry
{
	/// <summary>
	/// Handles to the registered named values; each is null until the first update_named_values
	/// call creates it, and after that it is only updated in place.
	/// </summary>
	private NamedValueInt m_common_count_value;
	private NamedValueInt m_uncommon_count_value;
	private NamedValueInt m_rare_count_value;
	private NamedValueInt m_premium_reward_value;
	private NamedValueBool m_can_trade_in_value;

	private CallbackRegistry m_callback_registry = new CallbackRegistry();

	#region MonoBehaviour functions

	void Awake()
	{
		((ICallbackRegistry)this).register_callback("trade_in", trade_in);
	} // Awake()

	#endregion //MonoBehaviour functions

	/// <summary>
	/// On the first call each value is registered in the root registry; later calls reuse the
	/// stored handle. The reward value is set once and never refreshed afterwards. CanTradeIn needs
	/// all three counts above zero: counts 3, 0, 1 give false.
	/// </summary>
	private void update_named_values()
	{
		int common_count = MonoBehaviourSingleton<KompuGacha>.Instance.CommonCount;
		int uncommon_count = MonoBehaviourSingleton<KompuGacha>.Instance.UncommonCount;
		int rare_count = MonoBehaviourSingleton<KompuGacha>.Instance.RareCount;

		if (m_common_count_value == null)
		{
			m_common_count_value = NamedValueRegistry.Root.set_int("CommonCount", common_count);
		}
		else
		{
			m_common_count_value.set_value(common_count);
		}

		if (m_uncommon_count_value == null)
		{
			m_uncommon_count_value = NamedValueRegistry.Root.set_int("UncommonCount", uncommon_count);
		}
		else
		{
			m_uncommon_count_value.set_value(uncommon_count);
		}

		if (m_rare_count_value == null)
		{
			m_rare_count_value = NamedValueRegistry.Root.set_int("RareCount", rare_count);
		}
		else
		{
			m_rare_count_value.set_value(rare_count);
		}

		if (m_premium_reward_value == null)
		{
			m_premium_reward_value = NamedValueRegistry.Root.set_int("DozerDollarReward", ABVariables.TAPJOY_DOZER_DOLLAR_REWARD_AMOUNT.Value);
		}

		if (m_can_trade_in_value == null)
		{
			m_can_trade_in_value = NamedValueRegistry.Root.set_bool("CanTradeIn", common_count > 0 && uncommon_count > 0 && rare_count > 0);
		}
		else
		{
			m_can_trade_in_value.set_value(common_count > 0 && uncommon_count > 0 && rare_count > 0);
		}
	}

	/// <summary>
	/// Signature matches CallbackRegistryDelegate; index and game_object are ignored. Refreshing
	/// after trade_in lets the dialog show the new counts without being re-enabled.
	/// </summary>
	private void trade_in(int index, GameObject game_object)
	{
		MonoBehaviourSingleton<KompuGacha>.Instance.trade_in();
		update_named_values();
	}

	#region ICallbackRegistry implementation
	bool ICallbackRegistry.call(string name, int index, GameObject game_object)
	{
		return m_callback_registry.call(name, index, game_object);
	}

	IEnumerable<string> ICallbackRegistry.get_callbacks()
	{
		return m_callback_registry.get_callbacks();
	}

	void ICallbackRegistry.register_callback(string name, CallbackRegistryDelegate callback)
	{
		m_callback_registry.register_callback(name, callback);
	}
	#endregion

	#region IDialogCallbacks methods

	void IDialogCallbacks.on_enable()
	{
		update_named_values();
	} // on_enable()

	void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list) {} // on_parameters()
	void IDialogCallbacks.on_create() {} // on_create()
	void IDialogCallbacks.on_destroy() {} // on_destroy()
	void IDialogCallbacks.on_disable() {} // on_disable()
	void IDialogCallbacks.on_showing() {} // on_showing()
	void IDialogCallbacks.on_shown() {} // on_shown()
	void IDialogCallbacks.on_covering() {} // on_covering()
	void IDialogCallbacks.on_covered() {} // on_covered()
	void IDialogCallbacks.on_uncovering() {} // on_uncovering()
	void IDialogCallbacks.on_uncovered() {} // on_uncovered()
	void IDialogCallbacks.on_hiding() {} // on_hiding()
	void IDialogCallbacks.on_hidden() {} // on_hidden()

	#endregion // IDialogCallbacks methods
}
