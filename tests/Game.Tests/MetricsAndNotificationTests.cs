/*
 * Feeds Metrics and the real-time prediction manager the way the game does, and observes the
 * results through the log, the global event data and the failure event. Log level and network
 * reachability are changed for one test each and always restored, in finally and again in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Metrics as the game feeds it (CoinDozerMetricsHandler), and the prediction report failing without its server.
/// </summary>
public class MetricsAndNotificationTests : EngineTestBase
{
	/// <summary>
	/// The offline test already restores reachability in finally; resetting it again here covers a
	/// test that fails before reaching that block.
	/// </summary>
	public override void Dispose()
	{
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		base.Dispose();
	}

	[Fact]
	public void a_remove_ads_press_reaches_metrics_with_its_source_and_the_progression_snapshot()
	{
		List<string> logged = new List<string>();
		Application.LogCallback listener = (message, stack, type) => logged.Add(message);
		Application.logMessageReceived += listener;
		LogLevel level = DebugManager.LogLevel;
		try
		{
			// The debug build's level, as Main sets it.
			DebugManager.LogLevel = LogLevel.DEBUG;
			Metrics.initialize("player-1", true);
			// Metrics.initialize must come first, since the handler feeds the Metrics instance it
			// creates.
			new GameObject("Metrics").AddComponent<CoinDozerMetricsHandler>().init();

			// What RemoveAdsBanner does when the player taps it.
			CoinDozerMetricsHandler.track_remove_ads_event("Pressed", "RemoveAdsBanner");
		}
		finally
		{
			DebugManager.LogLevel = level;
			Application.logMessageReceived -= listener;
		}

		// The last matching line is used, so earlier metrics lines with the same prefix do not
		// matter.
		string tracked = logged.Last(m => m.StartsWith("Metrics: RemoveAds/Pressed/", StringComparison.Ordinal));
		Assert.Contains("\"Source\":\"RemoveAdsBanner\"", tracked);
		Assert.Contains("\"ProgressionSnapshot\":", tracked);
		Assert.Contains("SessionsPlayed", tracked);
		// SessionsPlayed is also kept in Metrics' global event data, so it goes out with every
		// event and not only this one.
		Assert.Contains("\"SessionsPlayed\"", Metrics.Instance.GlobalEventDataJsonString);
	}

	[Fact]
	public void a_model_report_while_offline_fails_and_keeps_no_result()
	{
		List<RealTimePredictionApiRelay.ErrorCode> failures = new List<RealTimePredictionApiRelay.ErrorCode>();
		Action<string, RealTimePredictionApiRelay.ErrorCode> listener = (model_id, error) => failures.Add(error);
		RealTimePredictionManager.on_model_result_failed_event += listener;
		try
		{
			// Initialized while still online; only the model tracking call below runs offline.
			Singleton<RealTimePredictionManager>.Instance.initialize();
			Application.internetReachability = NetworkReachability.NotReachable;

			// What ChurnModel does once it is enabled.
			Singleton<RealTimePredictionManager>.Instance.start_model_tracking("Churn");
		}
		finally
		{
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			RealTimePredictionManager.on_model_result_failed_event -= listener;
		}

		// Exactly one failure, with NO_CONNECTION, and no other error code.
		Assert.Equal(new[] { RealTimePredictionApiRelay.ErrorCode.NO_CONNECTION }, failures);
		Assert.Empty(Singleton<RealTimePredictionManager>.Instance.get_model_results("Churn"));
	}
}
