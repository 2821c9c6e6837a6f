/*
 * Binds an NGUI checkbox to the notifications setting with inverted meaning: a ticked box means
 * notifications are off.
 */
using UnityEngine;

[RequireComponent(typeof(UIToggle))]
public class NotificationsCheckbox : MonoBehaviour
{
	#region delegates
	public static event System.Action<bool> on_notifications_toggled_event;
	#endregion
	
	#region private variables
	private UIToggle m_notification_toggle;
	#endregion
	
	#region Unity functions
	private void Start()
	{
		m_notification_toggle = GetComponent<UIToggle>();
		// The value is set before the onChange listener is added, so this first assignment does
		// not write the setting back.
		m_notification_toggle.value = !NotificationsManager.Instance.NotificationsEnabled;
		
		EventDelegate.Add(m_notification_toggle.onChange, on_checkbox_changed_listener);
	}
	#endregion
	
	#region call back listeners
	private void on_checkbox_changed_listener()
	{
		// The new value is read from UIToggle.current, the toggle that raised the change.
		NotificationsManager.Instance.NotificationsEnabled = !UIToggle.current.value;
		if (on_notifications_toggled_event != null)
		{
			on_notifications_toggled_event(NotificationsManager.Instance.NotificationsEnabled);
		}
	}
	#endregion
}
