using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The automation harness's data menu (a scene object): the harness asks for the game's state by a touch at a
/// fixed point of the screen's left edge, (0, n), as the debug menu's [Automation] entries do, and the answer, a
/// JSON object, goes to the harness's log (Automation.log). Point (0, 0) opens the menu (the answer names the menus),
/// (0, 1) asks for the general status and (0, 2) for the resources; each game fills these menus with its own data.
/// </summary>
public abstract class AutomationDataRequestMenu : MonoBehaviour
{
	private const int OPEN_MENU_INDEX = 0;
	private const int GENERAL_STATUS_MENU_INDEX = 1;
	private const int RESOURCES_MENU_INDEX = 2;

	private static readonly string[] MENU_NAMES = { "Open", "GeneralStatus", "Resources" };

	/// <summary>
	/// The game's general status (settings, shop, connections).
	/// </summary>
	protected virtual Dictionary<string, object> on_general_status_menu()
	{
		return new Dictionary<string, object>();
	}

	/// <summary>
	/// The player's resources.
	/// </summary>
	protected virtual Dictionary<string, object> on_resources_menu()
	{
		return new Dictionary<string, object>();
	}

	private void OnEnable()
	{
		InputManager.OnTouchResultEvent += on_touch_result_listener;
	}

	private void OnDisable()
	{
		InputManager.OnTouchResultEvent -= on_touch_result_listener;
	}

	private void on_touch_result_listener(List<TouchResult> touches)
	{
		foreach (TouchResult touch in touches)
		{
			Vector2 position = touch.ScreenTouchPosition;
			if (touch.Phase != TouchPhase.Began || position.x != 0f || position.y < 0f || position.y >= MENU_NAMES.Length || position.y != Mathf.Floor(position.y))
			{
				continue;
			}
			int menu_index = (int)position.y;
			Automation.log("AutomationDataRequestMenu " + MENU_NAMES[menu_index] + ": " + fetch_menu(menu_index).to_json());
		}
	}

	private Dictionary<string, object> fetch_menu(int menu_index)
	{
		switch (menu_index)
		{
			case GENERAL_STATUS_MENU_INDEX:
				return on_general_status_menu();
			case RESOURCES_MENU_INDEX:
				return on_resources_menu();
			default:
				return new Dictionary<string, object> { { "Menus", new List<object>(MENU_NAMES) } };
		}
	}
}
