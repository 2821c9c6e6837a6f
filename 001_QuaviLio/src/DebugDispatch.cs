/**
 * Forwards debug messages to a registered listener.
 */
public class DebugDispatch
{
	/**
	 * Registration callback
	 */
	public delegate void OnRegisterMessage(string msg);
	/// <summary>
	/// A single public delegate: assigning it replaces the listener, and with no listener every
	/// message is dropped.
	/// </summary>
	public static OnRegisterMessage m_register_message_event = null;

	/**
	 * Calls registered forward
	 */
	public static void log(string message)
	{
		if (m_register_message_event != null)
		{
			m_register_message_event(message);
		}
	}

	/**
	 * Formats and reports a warning
	 */
	public static void log_warning(string message)
	{
		if (m_register_message_event != null)
		{
			m_register_message_event("(!)Warning: " + message);
		}
	}

	/**
	 * Formats and reports an error
	 */
	public static void log_error(string message)
	{
		if (m_register_message_event != null)
		{
			m_register_message_event("(!)Error: " + message);
		}
	}
}
