using System.Collections;
using RenleRia;
using RenleRia.ApiActions.Internal;
using RenleRia.Net;

/// <summary>
/// One request of the api relays (accounts, cloud save, sweepstakes, prediction) to the maker's servers, sent and
/// signed as every RenleRia api request is: the body {"action": fields} goes to the relay's address with the app id,
/// a nonce and the key, and the answer's key is checked. The success listeners get the answer's data (a Hashtable);
/// the failure listeners get the server's error ("err": its code and other fields, a Hashtable) when it answered with
/// one, else the GCErrorCodes of the failed call.
/// </summary>
public class ApiRelayAction : GCBaseApiRequestAction
{
	private const string API_ERROR_KEY = "err";

	private readonly string m_action;
	private readonly object m_fields;

	/// <summary>
	/// A request of the action with its fields (a Hashtable or Dictionary) to the address.
	/// </summary>
	public ApiRelayAction(string url, string action, object fields)
	{
		m_server_url = url;
		m_action = action;
		m_fields = fields ?? new Hashtable();
	}

	/// <summary>
	/// The address of a path on the maker's api server (the development or the live one, as the plug-in's manager
	/// chose it when it started).
	/// </summary>
	public static string api_url(string path)
	{
		// The manager's start (ManagerCoroutines.Awake) picks the server, so the manager is started first.
		_ = Manager.Instance;
		return Manager.ServerBaseUrl + path;
	}

	protected override void prep_action()
	{
		m_body[m_action] = m_fields;
	}

	protected override void sub_callback_failure(object error, GCHttpCall response)
	{
		string text = response == null || response.ResponseData == null ? null : System.Text.Encoding.UTF8.GetString(response.ResponseData);
		Hashtable answer = JSONUtility.decode_json(text) as Hashtable;
		Hashtable server_error = answer == null ? null : answer[API_ERROR_KEY] as Hashtable;
		base.sub_callback_failure(server_error ?? error, response);
	}
}
