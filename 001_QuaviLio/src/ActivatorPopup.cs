/*
 * On activation, requests a popup from PopupManager with the configured location, name and queue
 * override, choosing a style for the current machine when one is set.
 */
using UnityEngine;

public class ActivatorPopup : Activator
{
	[SerializeField]private PopupManager.PopupLocations m_spawn_location;
	[SerializeField]private DictionaryMachineNamesString m_machine_popup_style_overrides;
	[SerializeField]private string m_popup_name = string.Empty;
	[SerializeField]private string m_popup_style = string.Empty;
	[SerializeField]private bool m_override_queue = true;

	protected override void validity_checks()
	{
		if (m_popup_name == null)
		{

		}
	}

	protected override void activate()
	{
		string machine_popup_style_override = null;
		// Looks up a style override for the current machine; a missing or empty entry falls back
		// to m_popup_style. For example, with no entry for the machine, the default style is used.
		m_machine_popup_style_overrides.TryGetValue(MachineProxy.CurrentMachine.MachineNameEnum, out machine_popup_style_override);
		if (string.IsNullOrEmpty(machine_popup_style_override))
		{
			machine_popup_style_override = m_popup_style;
		}
		MonoBehaviourSingleton<PopupManager>.Instance.request_popup(m_override_queue, m_spawn_location, m_popup_name, machine_popup_style_override);
	}
}
