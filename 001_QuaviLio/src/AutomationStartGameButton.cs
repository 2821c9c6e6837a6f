using UnityEngine;

public class AutomationStartGameButton : MonoBehaviour
{
	[SerializeField] private bool m_start_game_with_automation_settings;

	void OnClick()
	{
		AutomationSetup automation_setup = MonoBehaviourSingleton<AutomationSetup>.Instance;
		if (automation_setup != null)
		{
			// Just click the start game button.
			if (!m_start_game_with_automation_settings)
			{ automation_setup.clear_all_settings(); }
			
			// We need to use the automation settings.
			InputLogger.AutomatedInputRunning = automation_setup.ForceInput;
		}
		
		Application.LoadLevel("Loading"); 
	}
}
