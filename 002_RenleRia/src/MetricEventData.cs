using System.Collections.Generic;

/// <summary>
/// One analytics event as the game hands it to Metrics: its name, up to two subtypes that group it
/// (e.g. "Performance" and "LeanPlum") and its custom string data.
/// </summary>
public class MetricEventData
{
	/// <summary>
	/// An event with one subtype, e.g. ("Plugins", "Performance", {"Type": ..., "Count": ...}).
	/// </summary>
	public MetricEventData(string event_name, string subtype1, Dictionary<string, string> data) : this(event_name, subtype1, string.Empty, data)
	{
	}

	/// <summary>
	/// An event with two subtypes, e.g. ("SetGUID", "CyleBex", "UserIDs", {"Type": ..., "Value": ...}).
	/// The data is kept by reference (may be null); Metrics copies it when the event is tracked.
	/// </summary>
	public MetricEventData(string event_name, string subtype1, string subtype2, Dictionary<string, string> data)
	{
		EventName = event_name ?? string.Empty;
		Subtype1 = subtype1 ?? string.Empty;
		Subtype2 = subtype2 ?? string.Empty;
		Data = data;
	}

	/// <summary>
	/// The event's name.
	/// </summary>
	public string EventName { get; private set; }

	/// <summary>
	/// The first subtype (the event's group); empty when none.
	/// </summary>
	public string Subtype1 { get; private set; }

	/// <summary>
	/// The second subtype (where in the group it comes from); empty when none.
	/// </summary>
	public string Subtype2 { get; private set; }

	/// <summary>
	/// The event's custom data; null when it has none.
	/// </summary>
	public Dictionary<string, string> Data { get; private set; }
}
