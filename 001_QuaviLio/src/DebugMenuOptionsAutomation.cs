/*
 * Adds an [Automation] debug menu entry whose sub-menu simulates a touch beginning at (0,0) for
 * "Open Automation" or at (0,2) for "Dump Resources", then opens that sub-menu.
 */
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine;

[DebugMenuMainFunctionClass]
public static class DebugMenuOptionsAutomation
{

	[DebugMenuMainFunction("[Automation]", 12)]
	private static void debug_menu_items()
	{

		DebugMenuFunction automation_function = new DebugMenuFunction(debug_menu_items);


		automation_function
			.insert("Open Automation", () =>
			{
				InputManager.simulate_touch(new Vector2(0f,0f), TouchPhase.Began);
			});
		automation_function
			.insert("Dump Resources", () =>
			{
				InputManager.simulate_touch(new Vector2(0f,2f), TouchPhase.Began);
			});
		DebugMenuDisplay.Instance.open_sub_menu(automation_function);
	}
	
}
