using System;

/// <summary>
/// Root of every named value: the name it is registered under, and the events its bindings observe.
/// A binding subscribes to on_changed_event to follow the value, and to on_disconnect_event to let
/// go of it when the value is gone (replaced in its registry, or disconnected by its owner).
/// </summary>
public abstract class NamedValueBase
{
	private string m_name = string.Empty;

	/// <summary>
	/// Raised after the value changed, with the value itself.
	/// </summary>
	public event Action<NamedValueBase> on_changed_event;

	/// <summary>
	/// Raised when the value is gone; listeners unsubscribe and look the name up again.
	/// </summary>
	public event Action<NamedValueBase> on_disconnect_event;

	/// <summary>
	/// The name the value is registered under; starts empty and only subclasses can set it.
	/// </summary>
	public string Name
	{
		get
		{
			return m_name;
		}

		protected set
		{
			m_name = value;
		}
	}

	/// <summary>
	/// Tells every listener that the value is gone, then forgets them all.
	/// </summary>
	public void disconnect()
	{
		if (on_disconnect_event != null)
		{
			on_disconnect_event(this);
		}
		on_changed_event = null;
		on_disconnect_event = null;
	}

	/// <summary>
	/// The held data written as text, for debug displays; empty for a value that does not say.
	/// </summary>
	public virtual string get_data_as_string()
	{
		return string.Empty;
	}

	/// <summary>
	/// Tells the listeners that the value changed.
	/// </summary>
	protected void notify_changed()
	{
		if (on_changed_event != null)
		{
			on_changed_event(this);
		}
	}
}
