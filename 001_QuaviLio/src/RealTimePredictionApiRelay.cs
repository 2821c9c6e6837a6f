using System;
using System.Collections.Generic;

/// <summary>
/// The link to the real-time prediction server, which takes a model's input values and answers with the model's
/// result. That server is not part of this build: every request fails, with NO_CONNECTION while the device is
/// offline and SERVER_UNAVAILABLE otherwise, and nothing is sent.
/// </summary>
public class RealTimePredictionApiRelay
{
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
		ErrorCode error = NetworkStateManager.isConnected ? ErrorCode.SERVER_UNAVAILABLE : ErrorCode.NO_CONNECTION;
		if (on_failure != null)
		{
			on_failure(model_id, error);
		}
	}
}
