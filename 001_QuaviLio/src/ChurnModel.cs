/*==============================================================================
Name            : ChurnModel.cs
Description     : This is a basic implementation of RealTimePredictionModel and
                  is used to calculate the likelihood of a player leaving the game.
Inputs          : N/A
Outputs         : N/A
Usage           : N/A
Assumptions     : N/A
References      : N/A
==============================================================================*/

using System;
using System.Collections.Generic;

/// <summary>
/// Raises a static event when the newest churn prediction rises too far above the previous one,
/// using the result history kept by RealTimePredictionManager.
/// </summary>
public class ChurnModel : RealTimePredictionModel
{
	/*
	 * SETUP
	 */
	public ChurnModel() : base()
	{
	}

	public override void init()
	{
		base.init();

		// Tracking for this model's Identifier starts only if IsEnabled is true once the base
		// initialisation has run.
		if (IsEnabled) {
			Singleton<RealTimePredictionManager>.Instance.start_model_tracking (this.Identifier);
		}
	}

	/*
	 * PUBLIC METHODS
	 */

	public static Action<string, float, float> on_churn_threshold_met = null;

	protected override void on_model_result_received_listener (string model_id, Dictionary<string, object> data)
	{
		// The data argument is ignored; the comparison uses the manager's stored results for
		// model_id instead.
		Dictionary<string, object> [] results = Singleton<RealTimePredictionManager>.Instance.get_model_results(model_id);

		// At least two results are needed; with zero or one nothing happens.
		if( results.Length > 1 ) {
		
			Dictionary<string, object> previous_result = results[results.Length - 2];
			Dictionary<string, object> last_result = results[results.Length - 1];

			string previous_str = null;
			string last_str = null;

			// Each loop keeps only the value of the last entry it enumerates, so an empty result
			// dictionary leaves the string null.
			foreach (KeyValuePair<string,object> keyValuePair in previous_result) {
				previous_str = (string)keyValuePair.Value.ToString ();
			}
			foreach (KeyValuePair<string,object> keyValuePair in last_result) {
				last_str = (string)keyValuePair.Value.ToString ();
			}

			if( !previous_str.is_null_or_white_space() && !last_str.is_null_or_white_space() ) {

				float previous_result_float = 0;
				float last_result_float = 0;
			
				// If either value does not parse as a float, no event is raised.
				if( !float.TryParse (previous_str, out previous_result_float) || !float.TryParse (last_str, out last_result_float) ) {
					return;
				}
			
				float threshold = ABVariables.REAL_TIME_PREDICTION_CHURN_THRESHOLD_TRIGGER.Value;

				// The difference must be strictly greater: previous 0.2, last 0.5 and threshold
				// 0.25 gives 0.3, which fires.
				if (last_result_float - previous_result_float > threshold) {
					if (on_churn_threshold_met != null)
						on_churn_threshold_met (model_id, previous_result_float, last_result_float);
				}
			}
		}
	}


	/// <summary>
	/// Failed results are ignored.
	/// </summary>
	protected override void on_model_result_failed_listener(string model_id, RealTimePredictionApiRelay.ErrorCode error)
	{
	}
}
