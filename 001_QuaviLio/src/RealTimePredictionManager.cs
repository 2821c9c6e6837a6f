using System;
using System.Collections.Generic;

/// <summary>
/// Runs the real-time prediction models (e.g. the churn model): a tracked model is reported, that is its input
/// values (Stats) go to the prediction server through RealTimePredictionApiRelay, when tracking starts and again on
/// every new session. Each result is kept in the model's history, oldest first, and announced with
/// on_model_result_received_event; a failed report is announced with on_model_result_failed_event.
/// </summary>
public class RealTimePredictionManager : Singleton<RealTimePredictionManager>
{
	private RealTimePredictionApiRelay m_relay = null;

	private readonly List<string> m_tracked_model_ids = new List<string>();

	private readonly Dictionary<string, List<Dictionary<string, object>>> m_model_results = new Dictionary<string, List<Dictionary<string, object>>>();

	/// <summary>
	/// Raised with the model's id and its new result.
	/// </summary>
	public static event Action<string, Dictionary<string, object>> on_model_result_received_event;

	/// <summary>
	/// Raised with the model's id and why its report failed.
	/// </summary>
	public static event Action<string, RealTimePredictionApiRelay.ErrorCode> on_model_result_failed_event;

	/// <summary>
	/// Sets up the link to the prediction server and the reports on each new session; only the first call counts.
	/// </summary>
	public void initialize()
	{
		if (m_relay != null)
		{
			return;
		}
		m_relay = new RealTimePredictionApiRelay();
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
	}

	/// <summary>
	/// Starts tracking a model: it is reported now and on every new session. A model is tracked once.
	/// </summary>
	public void start_model_tracking(string model_id)
	{
		if (!m_tracked_model_ids.Contains(model_id))
		{
			m_tracked_model_ids.Add(model_id);
		}
		report_model(model_id);
	}

	/// <summary>
	/// Sends the model's present input values to the prediction server. Before initialize nothing is sent and a
	/// warning is logged.
	/// </summary>
	public void report_model(string model_id)
	{
		if (m_relay == null)
		{
			DebugManager.log(LogLevel.LogWarning, "RealTimePredictionManager: not initialized, cannot report " + model_id);
			return;
		}
		m_relay.request_model_result(model_id, Stats.request_update(), on_model_result_received_listener, on_model_result_failed_listener);
	}

	/// <summary>
	/// The model's results so far, oldest first; empty when it has none.
	/// </summary>
	public Dictionary<string, object>[] get_model_results(string model_id)
	{
		List<Dictionary<string, object>> results;
		if (model_id != null && m_model_results.TryGetValue(model_id, out results))
		{
			return results.ToArray();
		}
		return new Dictionary<string, object>[0];
	}

	private void on_model_result_received_listener(string model_id, Dictionary<string, object> result)
	{
		List<Dictionary<string, object>> results;
		if (!m_model_results.TryGetValue(model_id, out results))
		{
			results = new List<Dictionary<string, object>>();
			m_model_results[model_id] = results;
		}
		results.Add(result);

		if (on_model_result_received_event != null)
		{
			on_model_result_received_event(model_id, result);
		}
	}

	private void on_model_result_failed_listener(string model_id, RealTimePredictionApiRelay.ErrorCode error)
	{
		DebugManager.log(LogLevel.LogWarning, "RealTimePredictionManager: report of " + model_id + " failed: " + error);
		if (on_model_result_failed_event != null)
		{
			on_model_result_failed_event(model_id, error);
		}
	}

	private void on_application_resume_listener(bool is_new_session)
	{
		if (!is_new_session)
		{
			return;
		}
		foreach (string model_id in m_tracked_model_ids.ToArray())
		{
			report_model(model_id);
		}
	}
}
