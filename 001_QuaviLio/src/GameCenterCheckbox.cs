/*
 * Keeps a UICheckbox in step with the Game Center enabled setting and writes user changes back to
 * GameCenterScript.
 */
using UnityEngine;

/// <summary>Used to handle setting game center enabled state.</summary>
[RequireComponent(typeof(UICheckbox))]
public class GameCenterCheckbox : MonoBehaviour
{
	private UICheckbox m_game_center_checkbox;

	void Start()
	{
		m_game_center_checkbox = GetComponent<UICheckbox>();
		// Sets the state before subscribing, so this initial sync is not sent back as a change.
		m_game_center_checkbox.isChecked = GameCenterScript.GameCenterEnabled;

		m_game_center_checkbox.onStateChange += on_game_center_checkbox_changed_listener;
	}

	private void on_game_center_checkbox_changed_listener(bool check_box_state)
	{ MonoBehaviourSingleton<GameCenterScript>.Instance.set_game_center_enabled_state(check_box_state); }
}
