using System.Collections.Generic;

/// <summary>
/// One request of an api relay to its server and, once it has come, the server's answer.
/// </summary>
public class NetworkMessage
{
	/// <summary>
	/// The server action asked for, e.g. "claim_entry".
	/// </summary>
	public string Action { get; private set; }

	/// <summary>
	/// The request's fields.
	/// </summary>
	public Dictionary<string, object> Body { get; private set; }

	/// <summary>
	/// The server's answer; null until it has come (and if none came).
	/// </summary>
	public Dictionary<string, object> ResponseData { get; set; }

	/// <summary>
	/// A request for the action with the fields.
	/// </summary>
	public NetworkMessage(string action, Dictionary<string, object> body)
	{
		Action = action;
		Body = body ?? new Dictionary<string, object>();
	}
}
