using System;
using System.Collections;
using System.Collections.Generic;
using RenleRia.ApiActions.Internal;

/// <summary>
/// The link to the real-time prediction server (PREDICTION_PATH on the maker's api server, through ApiRelayAction),
/// which takes a model's input values and answers with the model's result. A request fails with NO_CONNECTION while
/// the device is offline (nothing is sent) and with SERVER_UNAVAILABLE when no result came.
/// </summary>
public class RealTimePredictionApiRelay
{
	private const string PREDICTION_PATH = "/prediction";
	private const string ACTION_MODEL_RESULT = "model_result";
	private const string MODEL_ID_KEY = "model_id";
	private const string INPUT_VALUES_KEY = "input_values";
	private const string RESULT_KEY = "result";

	/// <summary>
	/// How a request ended.
	/// </summary>
	public enum ErrorCode
	{
		None = 0,
		SUCCESS,
		NO_CONNECTION,
		SERVER_UNAVAILABLE,
	}

	/// <summary>
	/// Asks for the result of a model from its input values; exactly one of the callbacks is called, with the
	/// model's id.
	/// </summary>
	public void request_model_result(string model_id, Dictionary<int, object> input_values, Action<string, Dictionary<string, object>> on_success, Action<string, ErrorCode> on_failure)
	{
		if (!NetworkStateManager.isConnected)
		{
			fail(on_failure, model_id, ErrorCode.NO_CONNECTION);
			return;
		}

		Hashtable inputs = new Hashtable();
		if (input_values != null)
		{
			foreach (KeyValuePair<int, object> input in input_values)
			{
				inputs[input.Key.ToString()] = input.Value;
			}
		}
		Hashtable fields = new Hashtable();
		fields[MODEL_ID_KEY] = model_id;
		fields[INPUT_VALUES_KEY] = inputs;

		ApiRelayAction request = new ApiRelayAction(ApiRelayAction.api_url(PREDICTION_PATH), ACTION_MODEL_RESULT, fields);
		request.add_success_listener((GCBaseAction sender, object data) =>
		{
			Hashtable result = data is Hashtable ? ((Hashtable)data)[RESULT_KEY] as Hashtable : null;
			if (result == null)
			{
				fail(on_failure, model_id, ErrorCode.SERVER_UNAVAILABLE);
				return;
			}
			Dictionary<string, object> values = new Dictionary<string, object>();
			foreach (DictionaryEntry value in result)
			{
				values[value.Key.ToString()] = value.Value;
			}
			if (on_success != null)
			{
				on_success(model_id, values);
			}
		});
		request.add_failure_listener((GCBaseAction sender, object error) =>
		{
			fail(on_failure, model_id, ErrorCode.SERVER_UNAVAILABLE);
		});
		request.run_action();
	}

	private static void fail(Action<string, ErrorCode> on_failure, string model_id, ErrorCode error)
	{
		if (on_failure != null)
		{
			on_failure(model_id, error);
		}
	}
}
