using System;

/// <summary>
/// The debug menu's quick button: one shortcut for whatever is on screen (e.g. skipping the welcome-back dialog).
/// Screens set its label and action while they are shown and clear it when they go; pressing it runs the action.
/// </summary>
public class DebugMenuQuickContextButton : Singleton<DebugMenuQuickContextButton>
{
	private Action m_action = null;

	/// <summary>
	/// The button's text; null while it has no action (the button is hidden).
	/// </summary>
	public string Label { get; private set; }

	/// <summary>
	/// Shows the button with this label, running the action when pressed; replaces an earlier one.
	/// </summary>
	public void set_quick_button_action(string label, Action action)
	{
		Label = label;
		m_action = action;
	}

	/// <summary>
	/// Hides the button.
	/// </summary>
	public void clear_quick_button()
	{
		Label = null;
		m_action = null;
	}

	/// <summary>
	/// Runs the button's action, if it has one.
	/// </summary>
	public void press()
	{
		if (m_action != null)
		{
			m_action();
		}
	}
}
