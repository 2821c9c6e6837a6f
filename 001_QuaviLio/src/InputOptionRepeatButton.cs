/*
 * Sets the repeat count for automated replay, either by a fixed step per click or by typing it on
 * a phone-pad keyboard, clamping it to 0–999 and enabling ForceInput on the AutomationSetup
 * singleton whenever the count is positive.
 */
using UnityEngine;

public class InputOptionRepeatButton : MonoBehaviour
{
	private const int MAX_REPETITIONS = 999;
	
	#region Serialized Fields
	[SerializeField] private bool m_keyboard_input = false;
	[SerializeField] private int m_increment = 1;
	#endregion
	
	private void OnClick()
	{
		AutomationSetup instance = MonoBehaviourSingleton<AutomationSetup>.Instance;
		// Keyboard mode opens a keyboard only when none is open; otherwise the click falls through
		// to the step change below.
		if (m_keyboard_input && AutomationSetup.s_keyboard_input == null)
		{
			AutomationSetup.keyboard_input_complete_event += keyboard_input_listener;
			AutomationSetup.s_keyboard_input = TouchScreenKeyboard.Open (AutomationSetup.TimesToRepeat.ToString(),
				TouchScreenKeyboardType.PhonePad);
		}
		else
		{
			if (m_increment != 0)
			{
				AutomationSetup.TimesToRepeat += m_increment;
				// Example: a count of 998 plus a step of 5 gives 1003, which is stored as 999.
				if (AutomationSetup.TimesToRepeat >= MAX_REPETITIONS)
				{
					AutomationSetup.TimesToRepeat = MAX_REPETITIONS;
				}
				else if (AutomationSetup.TimesToRepeat < 0)
				{
					AutomationSetup.TimesToRepeat = 0;
				}
				
				if (instance != null)
				{
					instance.ForceInput = AutomationSetup.TimesToRepeat > 0;
				}
			}
		}
	}
	
	private void keyboard_input_listener (string input)
	{
		int out_data = 0;
		if (int.TryParse (input, out out_data))
		{
			// Negative input leaves the count unchanged but still refreshes ForceInput. Unparsable
			// text changes nothing.
			if (out_data >= MAX_REPETITIONS)
			{
				AutomationSetup.TimesToRepeat = MAX_REPETITIONS;
			}
			else if (out_data >= 0)
			{
				AutomationSetup.TimesToRepeat = out_data;
			}
			
			AutomationSetup instance = MonoBehaviourSingleton<AutomationSetup>.Instance;
			if (instance != null)
			{
				instance.ForceInput = AutomationSetup.TimesToRepeat > 0;
			}
		}	
	}
}
