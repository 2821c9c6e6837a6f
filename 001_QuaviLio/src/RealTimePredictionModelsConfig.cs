using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The settings asset that lists the prediction models the game knows (Resources/RealTimePredictionModelsConfig).
/// A model runs only if it is listed here and the A/B variable REAL_TIME_PREDICTION_MODELS_TO_ACTIVATE names it.
/// </summary>
public class RealTimePredictionModelsConfig : ScriptableObject
{
	/// <summary>
	/// One known model, by the identifier its RealTimePredictionModel carries.
	/// </summary>
	[Serializable]
	public class AvailableModel
	{
		[SerializeField] private string m_identifier = string.Empty;

		/// <summary>
		/// The model's identifier.
		/// </summary>
		public string Identifier { get { return m_identifier; } }
	}

	/// <summary>
	/// Where the asset lives under Resources/.
	/// </summary>
	private const string RESOURCE_PATH = "RealTimePredictionModelsConfig";

	private static RealTimePredictionModelsConfig s_instance = null;

	[SerializeField] private List<AvailableModel> m_available_models = new List<AvailableModel>();

	/// <summary>
	/// The asset, loaded on first use; null (and an error logged) if the build lacks it.
	/// </summary>
	public static RealTimePredictionModelsConfig Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = Resources.Load(RESOURCE_PATH, typeof(RealTimePredictionModelsConfig)) as RealTimePredictionModelsConfig;
				if (s_instance == null)
				{
					Debug.LogError("RealTimePredictionModelsConfig: no Resources/" + RESOURCE_PATH + " asset in this build");
				}
			}
			return s_instance;
		}
	}

	/// <summary>
	/// The known models.
	/// </summary>
	public List<AvailableModel> AvailableModels { get { return m_available_models; } }
}
