/*
 * On click, asks the automation singleton to show the serialized panel index.
 */
using UnityEngine;

public class AutomationChangePanelButton : MonoBehaviour
{
	[SerializeField] private int m_panel_index;

	void OnClick()
	{
		AutomationSetup automation_setup = MonoBehaviourSingleton<AutomationSetup>.Instance;
		if (automation_setup != null)
		{ automation_setup.change_panel(m_panel_index); }
	}
}
