/*
 * Raises the static on_activate_event with the configured event name, three subtypes, source and
 * type, so any subscribers can record it as a metric. Two optional filters run first, in order: a
 * first-session-only check and a one-time check backed by a saved flag. In the editor,
 * validity_checks logs an empty event name and a one-time event that has no save key.
 */
using UnityEngine;

public class ActivatorMetrics : Activator
{
	[SerializeField] private string m_event_name = string.Empty;
	[SerializeField] private bool m_is_first_session_only;
	[SerializeField] private bool m_is_one_time_event;

	[SerializeField] private string m_on_activate_subtype_1 = string.Empty;
	[SerializeField] private string m_on_activate_subtype_2 = string.Empty;
	[SerializeField] private string m_on_activate_subtype_3 = string.Empty;
	[SerializeField] private string m_source = string.Empty;
	[SerializeField] private string m_type = string.Empty;
	[SerializeField] private string m_one_time_save_key = string.Empty;

	public delegate void OnActivateMetricsDelegate(string event_name, string st1, string st2, string st3, string source, string type);
	public static event OnActivateMetricsDelegate on_activate_event;

	protected override void validity_checks()
	{
		if (string.IsNullOrEmpty(m_event_name))
		{
			Debug.LogError("m_event_name is empty!", this);
		}

		if (m_is_one_time_event && string.IsNullOrEmpty(m_one_time_save_key))
		{
			Debug.LogError(string.Format("'{0}': '{1}' marked as a one time event, but m_one_time_save_key is empty!", gameObject.name, m_event_name), this);
		}
	}

	protected override void activate()
	{
		// Only session number 1 passes; a num_sessions_played of 2, for example, returns without
		// raising anything.
		if (m_is_first_session_only && SessionManager.num_sessions_played != 1)
		{
			return;
		}

		if (m_is_one_time_event)
		{
			// A saved true under this key means the event was already sent once.
			bool MetricsOneTimeKey = SaveSystemHelper.load_bool(m_one_time_save_key);
			if (MetricsOneTimeKey) { return; }
		}

		if (on_activate_event != null)
		{
			on_activate_event(m_event_name, m_on_activate_subtype_1, m_on_activate_subtype_2, m_on_activate_subtype_3,
				m_source, m_type);

			// The key is written only when the event was actually raised, so an activation with no
			// subscribers saves nothing and a later activation can still fire.
			if (m_is_one_time_event)
			{
				SaveSystemHelper.save_bool(m_one_time_save_key, true);
			}
		}
	}
}
