using System;
using System.Collections;
using System.Collections.Generic;
using CyleBex.Sweepstakes;
using RenleRia.ApiActions.Internal;
using RenleRia.Errors;

/// <summary>
/// Carries SweepstakesManager's requests to the sweepstakes server (SWEEPSTAKES_PATH on the api server, through
/// ApiRelayAction, with the account's session token) and hands back the "data" of the answers, on a later frame.
/// While UnitTestResponseData holds a canned answer (one of SweepstakesUnitTestTables, set by the debug menu or a
/// test), the next request takes it as its answer instead of asking the server, and clears it, so that each canned
/// answer answers one request. Offline a request fails with NO_CONNECTION, and with SERVER_UNAVAILABLE when no
/// answer came.
/// </summary>
public static class SweepstakesApiRelay
{
	private const string SWEEPSTAKES_PATH = "/sweepstakes";
	private const string SESSION_TOKEN_KEY = "session_token";

	/// <summary>
	/// How a request ended.
	/// </summary>
	public enum ErrorCode
	{
		/// <summary>The server answered with data.</summary>
		None = 0,
		/// <summary>The same as None; callers use both names.</summary>
		SUCCESS = None,
		/// <summary>The device is offline.</summary>
		NO_CONNECTION,
		/// <summary>The server could not be reached.</summary>
		SERVER_UNAVAILABLE,
		/// <summary>The server answered with an error ("err").</summary>
		SERVER_ERROR,
		/// <summary>The answer had no "data".</summary>
		MALFORMED_RESPONSE
	}

	/// <summary>
	/// A canned answer for the next request, or null to ask the server. Taken (and cleared) when the next request is
	/// sent.
	/// </summary>
	public static Dictionary<string, object> UnitTestResponseData { get; set; }

	/// <summary>
	/// Raised with the request and its answer when an answer has come, before the requester is told. A listener may
	/// set the canned answer of the request that the requester sends next.
	/// </summary>
	public static event Action<NetworkMessage> on_message_received_event;

	/// <summary>
	/// Sends the request and, on a later frame, calls on_response with how it ended and the answer's "data" (null
	/// unless it ended with None).
	/// </summary>
	public static void send(string action, Dictionary<string, object> body, Action<ErrorCode, Dictionary<string, object>> on_response)
	{
		NetworkMessage message = new NetworkMessage(action, body);
		ErrorCode transport_error = ErrorCode.None;

		if (UnitTestResponseData != null)
		{
			message.ResponseData = UnitTestResponseData;
			UnitTestResponseData = null;
		}
		else if (!NetworkStateManager.isConnected)
		{
			transport_error = ErrorCode.NO_CONNECTION;
		}
		else
		{
			Dictionary<string, object> fields = new Dictionary<string, object>(message.Body);
			fields[SESSION_TOKEN_KEY] = AccountsManager.Instance.SessionToken;
			ApiRelayAction request = new ApiRelayAction(ApiRelayAction.api_url(SWEEPSTAKES_PATH), action, fields);
			request.add_success_listener((GCBaseAction sender, object data) =>
			{
				message.ResponseData = new Dictionary<string, object> { { "data", data } };
				deliver(message, ErrorCode.None, on_response);
			});
			request.add_failure_listener((GCBaseAction sender, object error) =>
			{
				if (error is Hashtable)
				{
					message.ResponseData = new Dictionary<string, object> { { "err", error } };
				}
				bool malformed = error is GCErrorCodes && ((GCErrorCodes)error == GCErrorCodes.MalformedJSON || (GCErrorCodes)error == GCErrorCodes.PossibleForgedResponse);
				deliver(message, malformed ? ErrorCode.MALFORMED_RESPONSE : ErrorCode.SERVER_UNAVAILABLE, on_response);
			});
			request.run_action();
			return;
		}

		GameHelper.wait_to_call(CoroutineManager.Instance, () => deliver(message, transport_error, on_response));
	}

	/// <summary>
	/// Tells the listeners and the requester how the request ended.
	/// </summary>
	private static void deliver(NetworkMessage message, ErrorCode transport_error, Action<ErrorCode, Dictionary<string, object>> on_response)
	{
		if (message.ResponseData == null)
		{
			DebugManager.log(LogLevel.LogWarning, "SweepstakesApiRelay: " + message.Action + " failed: " + transport_error);
			if (on_response != null)
			{
				on_response(transport_error, null);
			}
			return;
		}

		if (on_message_received_event != null)
		{
			on_message_received_event(message);
		}

		ErrorCode error = ErrorCode.None;
		Dictionary<string, object> data = null;
		Dictionary<string, object> server_error = SweepstakesJson.get_map(message.ResponseData, "err");

		if (server_error != null)
		{
			error = ErrorCode.SERVER_ERROR;
			DebugManager.log(LogLevel.LogWarning, "SweepstakesApiRelay: " + message.Action + " answered error " +
				SweepstakesJson.get_string(server_error, "code") + ": " + SweepstakesJson.get_string(server_error, "message"));
		}
		else
		{
			data = SweepstakesJson.get_map(message.ResponseData, "data");
			if (data == null)
			{
				error = ErrorCode.MALFORMED_RESPONSE;
				DebugManager.log(LogLevel.LogWarning, "SweepstakesApiRelay: " + message.Action + " answered no data");
			}
		}

		if (on_response != null)
		{
			on_response(error, data);
		}
	}
}
